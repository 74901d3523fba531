using System.Management.Automation;
using System.Management.Automation.Runspaces;
using log4net;
using TELLERA.Components.Extensions;
using TELLERA.Components.ExtensionMethodClasses;

namespace TELLERA.Powershell.Lync
{
    using Microsoft.CSharp.RuntimeBinder;

    public partial class LyncPowershellWrapper : CmdletExecutor
    {
    }
}
