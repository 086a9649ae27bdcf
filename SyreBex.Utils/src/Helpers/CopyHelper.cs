/*
 * Creates a new TChild and fills it from a TParent instance by reflection, property by property.
 */
namespace SyreBex.Utils.Helpers
{
    public class CopyHelper
    {
        /// <summary>
        /// 基类转子类自动赋值
        /// </summary>
        /// <typeparam name="TParent"></typeparam>
        /// <typeparam name="TChild"></typeparam>
        /// <param name="parent"></param>
        /// <returns></returns>
        public static TChild AutoCopy<TParent, TChild>(TParent parent)
            where TChild : TParent, new()
        {
            var child = new TChild();
            var ps = typeof(TParent).GetProperties();
            foreach (var p in ps)
            {
                // Only properties found on TParent that have both a getter and a setter are
                // copied; properties that exist only on TChild keep their defaults.
                if (p.CanRead && p.CanWrite)
                {
                    p.SetValue(child, p.GetValue(parent, null), null);
                }
            }
            return child;
        }
        
    }
}
