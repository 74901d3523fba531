/*
 * Defines an interface that exposes arguments as a name-to-value dictionary of parameters.
 */
namespace TELLERA.Powershell
{
    using System.Collections.Generic;

    public interface IPowershellArgs
    {
        IDictionary<string, object> GetParameters();
    }
}
