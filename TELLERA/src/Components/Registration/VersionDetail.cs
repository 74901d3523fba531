/*
 * Read-only version record filled from a registration service VersionDetail.
 * fromTransportVersionDetail copies name and url, maps the numeric status onto VersionStatus and
 * returns the same instance for chaining.
 */
namespace TELLERA.Components.Registration
{
    using ws = TELLERA.Datacenter.Legacy.RegistrationService;
    public class VersionDetail
    {
        private string m_versionString;
        private VersionStatus m_status;
        private string m_serviceURL;

        public string versionString { get { return m_versionString; } }
        public VersionStatus status { get { return m_status; } }
        public string serviceURL { get { return m_serviceURL; } }


        internal VersionDetail fromTransportVersionDetail(ws.VersionDetail verDetail)
        {
            m_versionString = verDetail.name;
            m_serviceURL = verDetail.url;
            // 2 maps to Current and 1 to Supported; any other value, such as 0 or 3, falls to
            // OutOfDate.
            switch (verDetail.status)
            {
                case 2:
                    m_status = VersionStatus.Current;
                    break;
                case 1:
                    m_status = VersionStatus.Supported;
                    break;
                default:
                    m_status = VersionStatus.OutOfDate;
                    break;
            }
            return this;
        }
    }
}
