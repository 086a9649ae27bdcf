/*
 * Abstract bindable base that gives every derived model an integer Id, zero until set.
 */
using SyreBex.Common.Mvvm;

namespace SyreBex.Model
{
    /// <summary>
    /// 基础模板
    /// </summary>
    public abstract class BaseModel : BindableBase
    { 
        private int _id;

        /// <summary>
        /// 数据库Id
        /// </summary>
        public int Id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
    }
}
