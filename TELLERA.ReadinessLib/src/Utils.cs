/*
 * Declares enums that name .NET Framework and PowerShell versions, with display text for each
 * member in a Description attribute. It also declares the categories that readiness tests can
 * belong to.
 */
using System.Security.Principal;
using System.Management;
using System.Resources;
using Microsoft.Win32;
using TELLERA.Components.Utils;
using NativeMethods = TELLERA.Components.Utils.NativeMethods;
using System.Management.Automation;
using System.DirectoryServices;
using System.ComponentModel;

namespace TELLERA.ReadinessLib
{
    public enum NETFrameworkVersion
    {
        [Description(".NET Framework 2.0")]
        DOTNET20,
        [Description(".NET Framework 3.5")]
        DOTNET35,
        [Description(".NET Framework 4.5")]
        DOTNET45
    }

    public enum PowershellVersion
    {
        [Description("Powershell 3.0")]
        POWERSHELL30,
        [Description("Powershell 4.0")]
        POWERSHELL40
    }

    /// <summary>
    /// All sits beside four single-area values, each of whose names ends in Only.
    /// </summary>
    public enum TestCategory
    {
        All,
        HardwarePrerequisitesOnly,
        SoftwarePrerequisitesOnly,
        CommunicationOnly,
        ClientEnvironmentOnly
    }
}
