/*
 * Turns an enum value into display text, using its Description attribute when it has one and the
 * member name otherwise.
 */
using System;

namespace TELLERA.ReadinessLib
{
    public static class CommonUtilities
    {
        public static string GetEnumDescription(Enum value)
        {
            // value.ToString() must name one declared member; an undeclared number or a combined
            // flags value gives a null field here.
            System.Reflection.FieldInfo fi = value.GetType().GetField(value.ToString());

            System.ComponentModel.DescriptionAttribute[] attributes =
                (System.ComponentModel.DescriptionAttribute[])fi.GetCustomAttributes(
                typeof(System.ComponentModel.DescriptionAttribute),
                false);

            if (attributes != null &&
                attributes.Length > 0)
                return attributes[0].Description;
            else
                return value.ToString();
        }
    }
}
