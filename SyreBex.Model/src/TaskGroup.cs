/*
 * A task-group model on top of BaseModel. It holds a start time, exposed as the DateTime property,
 * and an integer task ID. Both setters only assign their field.
 */
using System;

namespace SyreBex.Model
{
    public class TaskGroup : BaseModel
    {
        //用时间做排序依据
        private DateTime startTime;
        //放结果的文件夹ID,这个是任务执行前就知道的
        private int taskId;
        #region Property

        public DateTime DateTime
        {
            get { return startTime; }
            set { startTime = value; }
        }

        public int TaskId
        {
            get { return taskId; }
            set { taskId = value; }
        }

        #endregion
    }
}
