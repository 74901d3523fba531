/*
 * Holds the auth service registration key, read from the AUTH_COMPONENT configuration section and
 * decrypted with DataProtector. Load replaces the key only when a value exists. Otherwise the
 * earlier value stays (null after the parameterless constructor) and a warning is logged.
 */
using log4net;
using TELLERA.Utils;
using TELLERA.Components.Config;
using System;

namespace TELLERA.Components.Authentication
{
    public class AuthenticationSettings
    {
        private readonly ILog m_logger = LogManager.GetLogger(typeof(AuthenticationSettings));
        private string m_regKey;

        public AuthenticationSettings()
        {
        }

        public AuthenticationSettings(string regKey)
        {
            m_regKey = regKey;         
        }

        public string RegistrationKey { get { return m_regKey; } set { m_regKey = value; } }

        public void Load()
        {
            try
            {
                string regKey = ConfigManager.Instance.GetValue<string>("AUTH_COMPONENT", "registrationKey");
                // A failure in either the configuration lookup or the decryption reaches the catch
                // below and is rethrown with reinstall guidance.
                if (regKey != null) m_regKey = DataProtector.Decrypt(regKey);
                else m_logger.Warn("No registration key for auth service");
            }
            catch (Exception e)
            {
                m_logger.Error("TELLERA's Registry is not set up correctly", e);
                throw new Exception("TELLERA's Registry is not set up correctly.  Please uninstall and reinstall TELLERA.", e);
            }
        }
    }
}
