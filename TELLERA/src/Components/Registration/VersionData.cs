/*
 * Read-only version record filled from a registration service VersionInfo.
 * fromTransportVersionData copies name, description and downloadUrl into the fields and returns
 * the same instance, so creating and filling it can be chained in one expression.
 */
namespace TELLERA.Components.Registration
{
    using ws = TELLERA.Datacenter.Legacy.RegistrationService;
    public class VersionData
    {
        private string m_versionString;
        private string m_description;
        private string m_softwareURL;

        public string versionString { get { return m_versionString; } }
        public string description { get { return m_description; } }
        public string softwareURL { get { return m_softwareURL; } }

        internal VersionData fromTransportVersionData(ws.VersionInfo verData)
        {
            m_versionString = verData.name;
            m_description = verData.description;
            m_softwareURL = verData.downloadUrl;

            return this;
        }
    }
}
