/*
 * Holds the capture policy search settings with their defaults. Each property carries a
 * RegistryElement name, and the two static methods load or save a whole instance through
 * ConfigManager under one fixed component key. The setters normalise their input: a report file
 * limit that isn't positive falls back to 3, and the output directory loses its trailing
 * backslashes.
 */
using System;
using System.IO;
using TELLERA.Components.Config;
using TELLERA.Components.Utils;
using TELLERA.Utils.Registry.Serialization;

namespace TELLERA.Utils.Registry
{
    [Serializable]
    public class CapturePolicySearchParameters
    {
        const string WORKING_DIR = "CapturePolicy";
        private const int MAX_NUM_REPORT_FILES = 3;
        private bool m_onPremisesJournalingEnabled;

        [RegistryElement("OnPremisesJournalingEnabled")]
        public bool OnPremisesJournalingEnabled
        {
            get { return m_onPremisesJournalingEnabled; }
            set { m_onPremisesJournalingEnabled = value; }
        }

        private string m_exchangeJournalRulesCustomLDAPQuery = String.Empty;

        [RegistryElement("ExchangeJournalRulesCustomLDAPQuery")]
        public string ExchangeJournalRulesCustomLDAPQuery
        {
            get { return m_exchangeJournalRulesCustomLDAPQuery; }
            set { m_exchangeJournalRulesCustomLDAPQuery = value; }
        }

        private int m_maxNumReportFiles = MAX_NUM_REPORT_FILES;

        [RegistryElement("MaxNumReportFiles")]
        public int MaxNumReportFiles
        {
            get { return m_maxNumReportFiles; }
            set
            {
                // Zero or negative input, for example -1, stores the default of 3 instead, so the
                // limit is always at least 1.
                if (value <= 0)
                {
                    m_maxNumReportFiles = MAX_NUM_REPORT_FILES;
                }
                else
                {
                    m_maxNumReportFiles = value;    
                }
            }
        }

        /// <summary>
        /// The default is built for each new instance: the common application data folder, then the
        /// brand folder, then a CapturePolicy subfolder.
        /// </summary>
        private string m_outputDirectory = Path.Combine(
            Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), FileUtils.GetBrandNameFolder()), WORKING_DIR);

        [RegistryElement("OutputDirectory")]
        public string OutputDirectory
        {
            get { return m_outputDirectory; }
            set
            {
                m_outputDirectory = value;
                // Removes every trailing backslash, so D:\Out\\ becomes D:\Out. A null value
                // throws NullReferenceException at this call.
                m_outputDirectory = m_outputDirectory.TrimEnd('\\');
            }
        }

        public static CapturePolicySearchParameters LoadCapturePolicySeacherConfigurationData()
        {
            // Uses the same component key string as the save method below; the two must stay
            // identical.
            return ConfigManager.Instance.LoadObject<CapturePolicySearchParameters>("CAPTURE_POLICY_SEARCH_COMPONENT", typeof(CapturePolicySearchParameters));
        }

        public static CapturePolicySearchParameters SaveCapturePolicySeacherConfigurationData(
            CapturePolicySearchParameters param)
        {
            // Returns the instance it was given, so the call can be used inline.
            ConfigManager.Instance.SaveObject("CAPTURE_POLICY_SEARCH_COMPONENT", param, typeof(CapturePolicySearchParameters));
            return param;
        }
    }
}
