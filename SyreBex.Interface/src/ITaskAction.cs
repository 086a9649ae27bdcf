/*
 * Generic task contract: it holds a task of type T through SetTask and GetTask, starts, pauses and
 * resumes it, and raises OnRemoveTask with itself, a TaskStatus and a TaskException.
 */
using System;
using SyreBex.Common.Enum;

namespace SyreBex.Interface
{
    public interface ITaskAction<T>
    {
        bool IsCheckedSpace { get; set; }
        bool IsSuccessed { get; set; }

        event Action<ITaskAction<T>, TaskStatus, TaskException> OnRemoveTask;

        void SetTask(T task);

        T GetTask();

        void Start();

        void Pause(bool isAllPause, bool isPauseToWait);

        void Resume(bool isAllResume);
    }
}
