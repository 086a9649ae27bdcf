/*
 * Extension methods that read strings as numbers, booleans, dates or patterns, and that read,
 * write, copy or compare object properties through reflection. The parsing helpers rest on
 * TryParse, so bad input yields false or a fallback value instead of an exception. The property
 * readers walk a dot-separated path one segment at a time and return null as soon as an object or
 * property is missing. GetPropertyEx and GetPropertyFromDevFieldName both end in the GetProperty
 * path walk, and CopyTo and ValueEquals pair up properties of two types by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace SyreBex.Utils.Extensions
{
    public static class ObjectExtension
    {
        #region  String类型扩展

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsEmpty(this string s)
        {
            // Null is checked first so Trim is never called on it; whitespace-only text such as "
            // " trims to "" and also counts as empty.
            return (s == null || string.IsNullOrEmpty(s.Trim()));
        }

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsInteger(this string s)
        {
            int i = 0;
            // Decimals like "12.5", values past the Int32 range and null all fail, so only whole
            // numbers that fit in an int return true.
            return (int.TryParse(s, out i));
        }

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsPositiveInteger(this string s)
        {
            int i = 0;
            // Zero is neither positive nor negative, so "0" is false here and in
            // IsNegativeInteger.
            return (int.TryParse(s, out i) && i > 0);
        }

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsPositiveInt64(this string s)
        {
            Int64 i = 0;
            // Same rule on 64-bit values, so "3000000000" passes here while IsPositiveInteger
            // rejects it as overflow.
            return (Int64.TryParse(s, out i) && i > 0);
        }

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsNegativeInteger(this string s)
        {
            int i = 0;
            return (int.TryParse(s, out i) && i < 0);
        }

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsNegativeInt64(this string s)
        {
            Int64 i = 0;
            return (Int64.TryParse(s, out i) && i < 0);
        }

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsFloat(this string s)
        {
            float i = 0;
            // Whole-number text such as "5" also parses as a float, so every string IsInteger
            // accepts passes here too.
            return (float.TryParse(s, out i));
        }

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsPositiveNumber(this string s)
        {
            float i = 0;
            // Uses float parsing, so fractions like "0.5" count as positive while "0" does not.
            return (float.TryParse(s, out i) && i > 0);
        }

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsNegativeNumber(this string s)
        {
            float i = 0;
            return (float.TryParse(s, out i) && i < 0);
        }

        /// <summary>
        /// 将字符串转换成整数
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static int ToInt(this string s)
        {
            int def = 0;
            // TryParse writes 0 to the out value on failure, so null, "abc" and overflowing text
            // all return 0, indistinguishable from a real "0"; the other To* helpers below behave
            // the same way.
            int.TryParse(s, out def);
            return def;
        }

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static Int64 ToInt64(this string s)
        {
            Int64 def = 0;
            Int64.TryParse(s, out def);
            return def;
        }

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static double ToDouble(this string s)
        {
            double def = 0;
            double.TryParse(s, out def);
            return def;
        }

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static DateTime ToDateTime(this string s)
        {
            DateTime def = new DateTime(1899, 12, 30);
            // TryParse overwrites the out value with DateTime.MinValue when it fails, so the
            // initial value is lost and the fallback must be assigned again inside the branch.
            if (!DateTime.TryParse(s, out def))
            {
                def = new DateTime(1899, 12, 30);
            }
            return def;
        }

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static float ToFloat(this string s)
        {
            float def = 0;
            float.TryParse(s, out def);
            return def;
        }

        /// <summary>
        /// String类型扩展
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool ToBoolean(this string s)
        {
            bool def = false;
            // Only "true" or "false" in any letter case parse; "1", "yes" or null give false.
            bool.TryParse(s, out def);
            return def;
        }

        //判断字符是否为车牌格式
        //[\u4e00-\u9fa5]为汉字范围
        public static bool IsPlateNumber(this string s)
        {
            // Matches exactly one character in the 一-龥 range followed by exactly six uppercase
            // letters or digits; lowercase letters fail and a null string makes Regex.IsMatch
            // throw.
            string pattern = @"^[一-龥]{1}[A-Z0-9]{6}$";
            return Regex.IsMatch(s, pattern);
        }

        /// <summary>
        /// Returns true only when every character is an uppercase or lowercase letter; digits,
        /// spaces and letters without case, such as Chinese characters, make it false, and null or
        /// empty input is false.
        /// </summary>
        public static bool IsLetter(this string str)
        {
            if (str == null || str.Length == 0)
            {
                return false;
            }
            foreach (char c in str)
            {
                if (!char.IsUpper(c) && !char.IsLower(c))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region 基本类型扩展

        /// <summary>
        /// 基本类型扩展
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static bool AsStrIsNullOrEmpty(this object o)
        {
            // The as-cast gives null for any non-string, so numbers and other objects count as
            // empty just like null.
            return ((o as string) == null || string.IsNullOrEmpty((o as string).Trim()));
        }



        /// <summary>
        /// 基本类型扩展
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public static string AsString(this object o)
        {
            // Only real strings pass through; any other object, however it would format, and null
            // both give an empty string.
            if (o is string)
            {
                return o.ToString();
            }
            else
            {
                return string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// 比较两个实体值是否一致
        /// </summary>
        /// <param name="source1">源实体</param>
        /// <param name="source2">新实体</param>
        /// <returns></returns>
        private static bool ValueEquals(this object source1, object source2)
        {
            // Two nulls are equal, while a single null is not.
            if (source1 == null && source2 == null)
                return true;

            if (source1 == null || source2 == null)
                return false;

            // 类型
            Type source1Type = source1.GetType();
            // 属性
            List<PropertyInfo> source1PropertyInfoList = new List<PropertyInfo>();
            source1PropertyInfoList.AddRange(source1Type.GetProperties());

            Type source2Type = source2.GetType();

            // 属性
            List<PropertyInfo> source2PropertyInfoList = new List<PropertyInfo>();
            source2PropertyInfoList.AddRange(source2Type.GetProperties());

            // Walks source2's public properties and skips any source1 lacks, so properties on only
            // one side never affect the result.
            foreach (PropertyInfo source2PI in source2PropertyInfoList)
            {
                // A pair only counts when both the name and the declared property type match.
                PropertyInfo source1PI = source1PropertyInfoList.Find(item => item.Name == source2PI.Name && item.PropertyType.Equals(source2PI.PropertyType));
                if (source1PI == null)
                    continue;

                // Appending "" turns a null value into "", so a null property equals an empty
                // string, and values are compared by their ToString text.
                string value1 = source2PI.GetValue(source2, null) + "";
                string value2 = source1PI.GetValue(source1, null) + "";
                if (value1 != value2)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 将同名属性值复制到新对象
        /// </summary>
        /// <param name="obj">源对象</param>
        public static T CopyTo<T>(this object obj) where T : new()
        {
            // Builds the target with its parameterless constructor; obj must not be null, since
            // GetType is called on it.
            T newT = new T();
            Type _originalType = obj.GetType();
            Type _targetType = newT.GetType();
            // Properties are paired by name only, so each shared name must be writable on the
            // target and accept the source value's type, or SetValue throws.
            var originalPropertyies =

                _originalType.GetProperties().Select(l => l.Name)

                .Intersect(_targetType.GetProperties().Select(l => l.Name)).ToList();
            originalPropertyies.ForEach(l =>
            {
                var value = _originalType.GetProperty(l).GetValue(obj, null);
                _targetType.GetProperty(l).SetValue(newT, value, null);
            });
            return newT;
        }

        /// <summary>
        /// 动态取值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static object GetProperty(this object obj, string name)
        {
            if (obj != null)
            {
                // "Address.City" splits into ["Address","City"]; each segment is looked up on the
                // runtime type of the previous value.
                var pName = name.Split('.');
                object val = obj;
                for (int i = 0; i < pName.Length; i++)
                {
                    // A null anywhere along the path and a missing property both return null, so
                    // the caller cannot tell them apart from a property whose value is null.
                    if (val == null)
                        return null;
                    var prop = val.GetType().GetProperty(pName[i]);
                    if (prop != null)
                        val = prop.GetValue(val, null);
                    else
                        return null;
                }
                return val;
            }
            return null;
        }

        /// <summary>
        /// 动态取值（扩展）
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static object GetPropertyEx(this object obj, string name)
        {
            if (obj != null)
            {
                // Names without a dot are delegated to GetProperty, which follows the same path
                // walk, so both branches give the same result.
                if (!name.Contains("."))
                {
                    return obj.GetProperty(name);
                }
                else
                {
                    var pName = name.Split('.');
                    object val = obj;
                    for (int i = 0; i < pName.Length; i++)
                    {
                        if (val == null)
                            return null;
                        var prop = val.GetType().GetProperty(pName[i]);
                        if (prop != null)
                            val = prop.GetValue(val, null);
                        else
                            return null;
                    }
                    return val;
                }
            }
            return null;
        }

        /// <summary>
        /// DevExpress表格控件字段名对象属性值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static object GetPropertyFromDevFieldName(this object obj, string name)
        {
            if (obj != null)
            {
                // Every occurrence of the prefix is removed before lookup, e.g.
                // "RowData.Row.Customer.Name" is resolved as the path "Customer.Name".
                var name1 = name.Replace("RowData.Row.", "");
                return obj.GetProperty(name1);
            }
            return null;
        }

        /// <summary>
        /// 动态赋值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <param name="value"></param>
        public static void SetProperty(this object obj, string name, object value)
        {
            if (obj != null)
            {
                // Takes a single property name rather than a path, so a dotted name finds nothing;
                // a missing property or null obj is silently ignored.
                PropertyInfo prop = obj.GetType().GetProperty(name);

                if (prop != null)
                {
                    prop.SetValue(obj, value, null);
                }
            }
        }

        /// <summary>
        /// 动态取值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static object GetProperty(this object obj, string name, BindingFlags bindingAttr)
        {
            if (obj != null)
            {
                var pName = name.Split('.');
                object val = obj;
                for (int i = 0; i < pName.Length; i++)
                {
                    if (val == null)
                        return null;
                    // The same flags apply at every level of the path, so they must include
                    // Instance or Static along with Public or NonPublic, or no property is found.
                    var prop = val.GetType().GetProperty(pName[i], bindingAttr);
                    if (prop != null)
                        val = prop.GetValue(val, null);
                    else
                        return null;
                }
                return val;
            }
            return null;
        }

    }
}
