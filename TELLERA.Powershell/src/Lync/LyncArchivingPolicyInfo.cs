/*
 * Carries an archiving policy's identity and description as public fields, plus two flags for
 * internal and external archiving.
 */
using TELLERA.Powershell;

namespace TELLERA.Powershell.Lync
{
    public class LyncArchivingPolicyInfo : BaseCmdletResult
    {
        public string Identity;
        public string Description;
        public bool ArchiveInternal;
        public bool ArchiveExternal;
    }
}
