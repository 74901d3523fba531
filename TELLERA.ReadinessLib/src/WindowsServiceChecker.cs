using System;
using System.ServiceProcess;
using Microsoft.Win32;

namespace TELLERA.ReadinessLib
{
    /// <summary>
    /// Looks up one Windows service: whether it is installed and its start mode from its key under
    /// HKLM\SYSTEM\CurrentControlSet\Services, whether it runs from the service controller.
    /// </summary>
    public class WindowsServiceChecker : IDisposable
    {
        private const string SERVICES_KEY = @"SYSTEM\CurrentControlSet\Services\";
        private readonly string _serviceName;
        private readonly ServiceController _controller;

        public WindowsServiceChecker(string serviceName)
        {
            _serviceName = serviceName;
            _controller = new ServiceController(serviceName);
        }

        /// <summary>
        /// Boot, System, Automatic, Manual or Disabled (the key's Start value 0 to 4); empty when
        /// the service is not installed.
        /// </summary>
        public string ServiceStartMode
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SERVICES_KEY + _serviceName))
                {
                    object start = key == null ? null : key.GetValue("Start");
                    return start == null ? string.Empty : ((System.ServiceProcess.ServiceStartMode)Convert.ToInt32(start)).ToString();
                }
            }
        }

        public bool IsServiceFound()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SERVICES_KEY + _serviceName))
            {
                return key != null;
            }
        }

        /// <summary>
        /// False as well when the service controller cannot be asked.
        /// </summary>
        public bool IsServiceRunning()
        {
            try
            {
                return _controller.Status == ServiceControllerStatus.Running;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool IsServiceStartModeAutomatic()
        {
            return ServiceStartMode == System.ServiceProcess.ServiceStartMode.Automatic.ToString();
        }

        public void Dispose()
        {
            _controller.Dispose();
        }
    }
}
