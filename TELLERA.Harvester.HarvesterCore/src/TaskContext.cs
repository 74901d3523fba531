/*
 * Bundles the task manager and component context handed to a task; StubbingTask reaches the
 * provider manager through Components.
 */
using TELLERA.Components;
using TELLERA.Datacenter.Utils;
using TELLERA.Components.Synchronization.MailScan;
using TELLERA.Harvester.HarvesterCore.MessageMatch;
using System.ServiceModel;

namespace TELLERA.Harvester.HarvesterCore
{
    public class TaskContext
    {
        ITaskManager      m_taskManager;
        ComponentContext  m_context; 
        public TaskContext(ITaskManager tm, ComponentContext cm)
        {
            m_taskManager = tm;
            m_context = cm;
        }

        public ITaskManager TaskManager
        {
            get { return m_taskManager; }
        }

        public ComponentContext Components
        {
            get { return m_context; }
        }
    }
} //TELLERA.Harvester.HarvesterCore
