/*
 * Holds a web client's name, reported versions and time of last connection as plain settable
 * properties with no validation.
 */
using System;
namespace SinkMessaging
{
    class WebClientInfo
    {
        public WebClientInfo()
        { 
        }
        public int ConfigurationVersion { get; set; }
        public DateTime LastConnected { get; set; }
        public string InstalledVersion { get; set; }
        public int ReplicationVersion { get; set; }
        public int RewriteVersion { get; set; }
        public string RunningVersion { get; set; }
        public string Name { get; set; }
    }
}
