/*
 * Reflection helpers that read a member name from a lambda and copy a model's public properties
 * into a new instance.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;



namespace SyreBex.Utils.Helpers
{
    public static class PropertyHelper
    {
        public static string GetPropertyName<T>(Expression<Func<T, object>> expr)
        {
            string name = "";
            // With x => x.Age and a value-typed Age, the compiler wraps the member in a Convert
            // node because the lambda returns object. The node is unwrapped here. Other expression
            // shapes give "".
            if (expr.Body is UnaryExpression)
            {
                name = ((MemberExpression)((UnaryExpression)(expr.Body)).Operand).Member.Name;
            }
            else if (expr.Body is MemberExpression)
            {
                name = ((MemberExpression)expr.Body).Member.Name;
            }
            else if (expr.Body is ParameterExpression)
            {
                // The identity lambda x => x returns the name of T itself.
                name = ((ParameterExpression)expr.Body).Type.Name;
            }
            return name;
        }
        /// <summary>
        /// Shallow copy: reference-typed properties share the same objects as the source. Also
        /// called as an extension, model.CloneModel&lt;T&gt;().
        /// </summary>
        public static T CloneModel<T>(this T oldmodel)
        {
            T newmodel = default(T);
            Type type = typeof(T);
            // Properties come from typeof(T), not the runtime type, so a derived object passed as
            // its base type copies only the base properties.
            newmodel = (T)Activator.CreateInstance(type);
            foreach (PropertyInfo pi in type.GetProperties())
            {
                object value = pi.GetValue(oldmodel);
                pi.SetValue(newmodel, value);
            }
            return newmodel;
        }
    }
}
