/*
 * Turns an enum value into the text of its DescriptionAttribute. If the member has no such
 * attribute, it falls back to the value's own name.
 */
using System;
using System.ComponentModel;

namespace DoPatch.Tools
{
    public static class EnumExtenstions
    {
        public static string GetDescription(Enum enumObject)
        {
            DescriptionAttribute[] attrs = (DescriptionAttribute[])enumObject.GetType().GetField(enumObject.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attrs.Length == 0)
            {
                return enumObject.ToString();
            }
            return attrs[0].Description;
        }
    }
}
