/*
 * Extension method that returns the text of an enum value's [Description] attribute, or the
 * value's name when the attribute is missing.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Fenrolin.EnumHelperExamples
{
    public static class EnumHelper
    {
        /// <summary>
        /// Gets the description attribute from an Enum
        /// </summary>
        public static string GetDescription(this Enum en)
        {
            Type type = en.GetType();

            // The member is looked up by the value's ToString name. A combined flags value such as
            // "A, B", or an undefined number such as "5", matches no member, so it falls through
            // to the ToString result.
            MemberInfo[] memInfo = type.GetMember(en.ToString());

            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attrs != null && attrs.Length > 0)
                {
                    return ((DescriptionAttribute)attrs[0]).Description;
                }
            }

            return en.ToString();
        }
    }
}
