using System.Management.Automation;
using System.Management.Automation.Runspaces;
using log4net;
using TELLERA.Components.Converters;

namespace TELLERA.Powershell.Lync
{
    using Microsoft.CSharp.RuntimeBinder;

    public partial class LyncPowershellWrapper : CmdletExecutor
    {
    }
}
