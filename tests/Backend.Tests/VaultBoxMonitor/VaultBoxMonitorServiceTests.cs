using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Threading;
using System.Xml.Linq;
using Backend.Tests.HarvesterCore;
using TELLERA.Components.Config;
using TELLERA.Components.Logging;
using TELLERA.Components.Replication;
using TELLERA.Components.Serialization;
using TELLERA.Harvester.HarvesterCore;
using TELLERA.Harvester.HarvesterCore.Client;
using TELLERA.VaultBoxMonitor.Service;
using Xunit;

namespace Backend.Tests.VaultBoxMonitor
{
    public class VaultBoxMonitorServiceTests
    {
        private static VaultBoxMonitorService s_service;
        private static string s_stubbingTask;

        [Fact]
        public void ServiceReportsEachMonitorsStatusToTheDatacenterUntilStopped()
        {
            using (HarvesterInstall harvester = new HarvesterInstall())
            using (DatacenterStandIn datacenter = new DatacenterStandIn("<Datacenter><Customer id='1' name='Example' /></Datacenter>"))
            using (Process server = harvester.Start("HarvesterCommand", ""))
            {
                server.StandardOutput.ReadLine();
                ConfigManager.Instance.SaveObject(ConfigManager.STORE_DRIVER_COMPONENT,
                    new StoreDriverParameters { CompressionDirectory = ProgramRunner.NewFolder() }, typeof(StoreDriverParameters));
                ConfigManager.Instance.SetValue(ConfigManager.TRANSFER_SERVICE_COMPONENT, "DiskMarginMB", 1);
                ConfigManager.Instance.SetValue(ConfigManager.VBMONITOR_COMPONENT, "Sample Period", "5000");
                using (MeasurementTimer heartBeat = new MeasurementTimer("StoreDriverHeartBeat", LoggingComponent.TYPE_HEART_BEAT_STORE_DRIVER, () => null))
                {
                    heartBeat.ForceTimerTick("up");
                }

                // The service runs apart from the tests: its Datacenter clients are its own.
                AppDomain domain = AppDomain.CreateDomain("m1vbmon", null, AppDomain.CurrentDomain.SetupInformation);
                try
                {
                    domain.DoCallBack(ActivateStubbingTask);
                    domain.DoCallBack(() => Call(s_service = new VaultBoxMonitorService(), "OnStart", new object[] { new string[0] }));
                    string log = Path.Combine(datacenter.DataFolder, "log.xml");
                    // The first sample comes a minute after the start, as do the Harvester tasks' checks.
                    XElement status = null;
                    for (int i = 0; i < 120 && (status == null || (string) Entry(status, "Stubbing Task") != "true"); i++)
                    {
                        Thread.Sleep(1000);
                        status = Statuses(log).LastOrDefault();
                    }
                    Assert.Equal("VB-1", (string) status.Attribute("key"));
                    Assert.Equal("true", Entry(status, "Stubbing Task"));
                    Assert.Equal("false", Entry(status, "User Classification Task"));
                    Assert.Equal("true", Entry(status, "Store Driver"));
                    Assert.Equal("true", Entry(status, "Disk Space"));
                    // Mono cannot query Windows services: the transfer service reads as down.
                    Assert.Equal("false", Entry(status, "Transfer Service"));

                    domain.DoCallBack(() => Call(s_service, "OnStop", new object[0]));
                    int sent = Statuses(log).Count();
                    Thread.Sleep(6000);
                    Assert.Equal(sent, Statuses(log).Count());
                }
                finally
                {
                    domain.DoCallBack(DeleteStubbingTask);
                    AppDomain.Unload(domain);
                    server.StandardInput.WriteLine();
                    server.WaitForExit(30000);
                }
            }
        }

        /// <summary>
        /// An active stubbing task (as the console creates it) that has not finished; no user
        /// classification task. (Done apart from the tests' domain, whose registry would keep this
        /// Harvester's address.)
        /// </summary>
        private static void ActivateStubbingTask()
        {
            using (HarvesterClient client = new HarvesterClient())
            {
                Assert.True(client.Initialize());
                s_stubbingTask = Guid.NewGuid().ToString("N");
                Assert.True(client.TaskManager.SaveTask(new TaskDesc(s_stubbingTask, TaskCategory.Stubbing, "Stubbing", new Schedule(),
                    ComponentSerializer.GetTypeProviderTypeName(typeof(StubbingTask)), ComponentSerializer.GetTypeProviderTypeName(typeof(StubbingTaskParameters))) { Parameters = new StubbingTaskParameters() }));
                Assert.True(client.TaskManager.Activate(s_stubbingTask));
            }
        }

        /// <summary>The task file is the machine's (CommonApplicationData): none is left behind.</summary>
        private static void DeleteStubbingTask()
        {
            using (HarvesterClient client = new HarvesterClient())
            {
                if (s_stubbingTask != null && client.Initialize())
                {
                    client.TaskManager.DeleteTask(s_stubbingTask);
                }
            }
        }

        private static void Call(ServiceBase service, string method, object[] args)
        {
            typeof(ServiceBase).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(service, args);
        }

        private static string Entry(XElement status, string name)
        {
            return status.Elements("Entry").Where(e => (string) e.Attribute("name") == name).Select(e => (string) e.Attribute("status")).FirstOrDefault();
        }

        private static XElement[] Statuses(string log)
        {
            try
            {
                return XDocument.Load(log).Root.Elements("Status").ToArray();
            }
            catch (Exception)
            {
                // Not written yet, or being written.
                return new XElement[0];
            }
        }
    }
}
