/*
 * Reads the DescriptionAttribute text of an enum value, falling back to the member's name.
 */
using System;
using System.ComponentModel;

namespace SyreBex.Utils.Helpers
{
    public class EnumHelper
    {
        /// <summary>
        /// 获取枚举的Description特性的值
        /// </summary>
        /// <param name="enumValue"></param>
        /// <returns></returns>
        public static string GetEnumDescription(System.Enum enumValue)
        {
            string str = enumValue.ToString();
            // The lookup uses the value's name, so it expects a single named member. A combined
            // flags value or an undefined number gives text that matches no field.
            System.Reflection.FieldInfo field = enumValue.GetType().GetField(str);
            object[] objs = field.GetCustomAttributes(typeof(DescriptionAttribute), false);    //获取描述属性
            if (objs == null || objs.Length == 0)    //当描述属性没有时，直接返回名称
                return str;
            DescriptionAttribute descriptionAttribute = (DescriptionAttribute)objs[0];
            return descriptionAttribute.Description;                    //返回枚举值的描述
        }
    }
}
