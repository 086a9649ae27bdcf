/*
 * Finds the field named by obj.ToString(), which for a single enum value is that member's field,
 * and returns its first attribute of type T converted with Convert.ChangeType. When there is no
 * such field, no such attribute or any exception, the method returns default(T) without logging.
 */
using System;
using System.Reflection;

namespace SyreBex.Utils.Helpers
{
    public class AttributesHelper<T>
    {
        public static T GetCommonType(Object obj)
        {
            T result;
            result = default(T);
            try
            {
                Type type = obj.GetType();
                Type t = typeof(T);
                // A null obj throws inside the try and yields default(T). A combined flags value
                // prints as "A, B", which names no field, so it also yields default(T).
                FieldInfo field = type.GetField(obj.ToString());
                if (field != null)
                {
                    object[] attributesType = field.GetCustomAttributes(t, false);
                    if (attributesType != null && attributesType.Length > 0)
                    {
                        result = (T)Convert.ChangeType(attributesType[0], t);
                    }
                }
            }
            catch (System.Threading.ThreadAbortException)
            {
                //不需要对这个异常日志记录，会引起死循环
            }
            catch (Exception)
            {
                //此处使用LogHelper会引起死循环
            }
            return result;
        }
    }
}
