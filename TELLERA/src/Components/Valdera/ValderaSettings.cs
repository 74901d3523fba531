using System;
using System.Collections.Generic;
using TELLERA.Components.Config;
using log4net;

namespace TELLERA.Components.Valdera
{
    /// <summary>
    /// This class holds the settings of the Valdera component:
    /// the service name, port and registration key.
    /// </summary>
    public class ValderaSettings
    {
        private const string NAME = "name";
        private const string PORT = "port";
        private const string REG_KEY = "registrationKey";
        private string m_name;
        private int m_port;
        private string m_regKey;
        private readonly ILog m_logger = LogManager.GetLogger(typeof(ValderaSettings));

        public ValderaSettings()
        {
        }

        public ValderaSettings(string name, int port, string regKey)
        {
            m_name = name;
            m_port = port;
            m_regKey = regKey;
        }



        /// <summary>
        /// Loads the name, port and registration key of the VALDERA
        /// component from the configuration.
        /// </summary>
        public void Load()
        {
            try
            {
                // All three values come from the VALDERA_COMPONENT section. Any failure, such as a
                // missing value or a non-numeric port, is logged and rethrown as a plain Exception
                // that carries the original as its inner exception.
                var values = ConfigManager.Instance.GetValues("VALDERA_COMPONENT", new List<string>() { NAME, PORT, REG_KEY });

                // Fields are assigned one at a time, so a failure partway leaves the earlier
                // fields already updated.
                m_name = (string)values[NAME];
                m_port = Convert.ToInt32(values[PORT]);
                m_regKey = (string)values[REG_KEY];
            }
            catch (Exception e)
            {
                m_logger.Error("TELLERA's Registry is not set up correctly", e);
                throw new Exception("TELLERA's Registry is not set up correctly.  Please uninstall and reinstall TELLERA.", e);
            }
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public int Port
        {
            get { return m_port; }
            set { m_port = value; }
        }

        public string RegistrationKey
        {
            get { return m_regKey; }
            set { m_regKey = value; }
        }
    }
}
