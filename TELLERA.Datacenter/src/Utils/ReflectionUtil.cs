using System;
using System.Reflection;

namespace TELLERA.Datacenter.Utils
{
    /// <summary>
    /// Reads the brand names from the company and product attributes of the assembly that holds
    /// a type.
    /// </summary>
    public static class ReflectionUtil
    {
        public static string GetBrandCompanyNameFromAssemblyOfThisType(Type type)
        {
            var attribute = (AssemblyCompanyAttribute)Attribute.GetCustomAttribute(type.Assembly, typeof(AssemblyCompanyAttribute));
            return attribute == null ? null : attribute.Company;
        }

        public static string GetBrandProductNameFromAssemblyOfThisType(Type type)
        {
            var attribute = (AssemblyProductAttribute)Attribute.GetCustomAttribute(type.Assembly, typeof(AssemblyProductAttribute));
            return attribute == null ? null : attribute.Product;
        }
    }
}
