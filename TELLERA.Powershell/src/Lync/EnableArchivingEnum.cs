/*
 * Lists three archiving levels, None, ImOnly and ImAndWebConf, as an enum.
 */
namespace TELLERA.Powershell.Lync
{
    public enum EnableArchivingEnum
    {
        None,
        ImOnly,
        ImAndWebConf,
    }
}
