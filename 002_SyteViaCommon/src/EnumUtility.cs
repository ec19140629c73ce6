/*
 * Reads the text of a description attribute on an enum member. The member is found by the value's
 * name through reflection, and an empty string comes back when no member or attribute matches.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace SyteVia.Common
{
    public static class EnumUtility
    {
        public static string EnumGetDescription(Enum enumValue)
        {
            return EnumGetDescription(enumValue, typeof(DescriptionAttribute));
        }

        public static string EnumGetDescription(Enum enumValue, Type attributeType)
        {
            Type type = enumValue.GetType();
            // ToString gives the member name. An undefined number or a combined flags value yields
            // a name that no member has, so the lookup finds nothing.
            MemberInfo[] memInfo = type.GetMember(enumValue.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(attributeType, false);
                if (attrs != null && attrs.Length > 0)
                    return ((DescriptionAttribute) attrs[0]).Description;
            }
            return string.Empty;
        }
    }
}
