using System;
using System.Collections.Generic;
using System.IO;
using TELLERA.Components.Serialization;
using TELLERA.Components.Utils;
using TELLERA.Utils.Collections;
using log4net;

namespace TELLERA.Harvester.HarvesterCore
{
    /// <summary>
    /// Holds the on-disk layout for tasks: each task is a "&lt;id&gt;.taskdesc.xml" description
    /// file with an optional "&lt;id&gt;.taskstatus.xml" status file beside it in the same
    /// directory.
    /// </summary>
    public class ApplicationData
    {
        /// <summary>
        /// The path where each task is saved.
        /// </summary>
        private static readonly string HARVESTER_PATH =
            string.Format("{0} {1}\\Harvester", Brander.GetBrandCompanyName(), Brander.GetBrandProductName());

        private const string DESC_FILE_TYPE = ".taskdesc.xml";
        private const string DESC_FILE_SEARCH_PATTERN = "*.taskdesc.xml";
        private const string STATUS_FILE_TYPE = ".taskstatus.xml";

        private readonly string m_settingsPath;
        private static ApplicationData s_instance = null;
        private readonly ILog m_logger;

        #region Constructors

        private ApplicationData()
        {
            m_settingsPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                HARVESTER_PATH);
            m_logger = LogManager.GetLogger(GetType());
        }

        #endregion

        #region Public members
        /// <summary>
        /// Gets an instance of the current ApplicationData class.
        /// This method allows ApplicationData to be used as a Singleton.
        /// </summary>
        /// <returns>Current instance of ApplicationData.</returns>
        public static ApplicationData GetInstance()
        {
            // Lazy creation with no lock, so two threads calling this at the same time for the
            // first time can each build a separate instance.
            if (s_instance == null)
            {
                s_instance = new ApplicationData();
            }
            return s_instance;
        }

        /// <summary>
        /// The location where task settings are saved.
        /// </summary>
        public string SettingsPath
        {
            get
            {
                return m_settingsPath;
            }
        }
        #endregion

        #region Private members

        /// <summary>
        /// Files that cannot be read, that deserialize to null, or whose name does not match the
        /// task ID are skipped and never end the enumeration. Loading is deferred, so nothing is
        /// read until the caller iterates.
        /// </summary>
        private IEnumerable<Task> LoadTasks(IEnumerable<FileInfo> files)
        {
            ComponentSerializer makeDeserializer = new ComponentSerializer(typeof(TaskDesc));
            foreach (FileInfo file in files)
            {
                Task task = null;
                try
                {
                    Task loadedTask = null;
                    using (Stream inputStream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
                    {
                        TaskDesc desc = (TaskDesc)makeDeserializer.Deserialize(inputStream);
                        if (desc == null)
                        {
                            continue;
                        }

                        // The file name must equal the task ID ignoring case, e.g.
                        // "Abc.taskdesc.xml" matches ID "abc"; this keeps SaveTaskEntry and
                        // DeleteTask, which build the path from the ID, pointing at the same file.
                        string descId = desc.ID.ToLower();
                        // Replace removes every occurrence of the suffix, not just the trailing
                        // one.
                        string fileName = Path.GetFileName(file.FullName).Replace(DESC_FILE_TYPE, "").ToLower();
                        if (!descId.Equals(fileName))
                        {
                            m_logger.Error("The taskstatus file name does not match the specified task id. TaskId: " + desc.ID + "  File: " + file.FullName);
                            continue;
                        }

                        loadedTask = new Task(desc);
                    }

                    // The status is read after the description stream is closed, so the
                    // description file is no longer held open while its status file is opened.
                    if (loadedTask != null)
                    {
                        loadedTask.TaskDirectory = file.DirectoryName;

                        // The status file is found by swapping the suffix in the full path, so it
                        // must sit in the same directory as the description file.
                        string statusFile = file.FullName.Replace(DESC_FILE_TYPE, STATUS_FILE_TYPE);

                        TaskStatus status = LoadTaskStatus(statusFile);
                        loadedTask.Status = status;

                        task = loadedTask;

                        m_logger.Info("Loaded task " + task.Desc.ID);
                    }
                    
                }
                catch (Exception exTask)
                {
                    // A failing status file also lands here and drops the whole task, because
                    // LoadTaskStatus lets read and deserialization exceptions escape.
                    m_logger.Warn("Can't load task file " + file.Name, exTask);
                }

                if (task != null)
                {
                    yield return task;
                }
            }
        }
        #endregion

        /// <summary>
        /// Reads the task status from the specified path.
        /// </summary>
        /// <param name="statusFilePath">The status file path.</param>
        /// <returns>The loaded status, or a new status if none could be read.</returns>
        public TaskStatus LoadTaskStatus(string statusFilePath)
        {
            // Never returns null: a missing file or a null deserialization yields a fresh
            // TaskStatus. Errors while reading or deserializing are not caught here.
            ComponentSerializer makeDeserializer = new ComponentSerializer(typeof(PersistableStatus));

            TaskStatus status = null;
            if (File.Exists(statusFilePath))
            {
                using (Stream inputStream = new FileStream(statusFilePath, FileMode.Open, FileAccess.Read))
                {
                    PersistableStatus taskStatus = (PersistableStatus)makeDeserializer.Deserialize(inputStream);
                    if (taskStatus != null)
                    {
                        status = taskStatus.GetStatusObject();
                    }
                }
            }

            if (status == null)
            {
                status = new TaskStatus();
            }
            return status;
        }

      
        /// <summary>
        /// Loads tasks from the tasks directory.
        /// </summary>
        /// <returns>A collection of tasks.</returns>
        public IEnumerable<Task> LoadTasksFromDirectory()
        {
            if (!Directory.Exists(m_settingsPath))
            {
                // A missing settings directory means there are no tasks, and it is not created
                // here.
                return new Task[0];
            }

            // For each XML file, create a task.
            DirectoryInfo directory = new DirectoryInfo(m_settingsPath);
            return LoadTasks(directory.GetFiles(DESC_FILE_SEARCH_PATTERN));
        }

        /// <summary>
        /// Loads tasks from task files. Depends on file naming convention.
        /// </summary>
        /// <returns>A collection of tasks.</returns>
        public IEnumerable<Task> LoadTaskFiles(IEnumerable<string> taskFileList)
        {
            // For each XML file, create a task.
            List<FileInfo> files = new List<FileInfo>();
            // Names are taken as they are, and relative paths resolve against the current working
            // directory.
            taskFileList.ForEach(fileName => files.Add(new FileInfo(fileName)));
            return LoadTasks(files);
        }

        /// <summary>
        /// Saves the task status.
        /// </summary>
        /// <param name="id">The task id.</param>
        /// <param name="status">The status.</param>
        /// <param name="directory">The target directory.</param>
        /// <returns>The task status file path.</returns>
        public string SaveTaskStatus(string id, PersistableStatus status, string directory)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            if (status == null)
            {
                throw new ArgumentNullException("status");
            }
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }
            return SaveTaskData(id, STATUS_FILE_TYPE, status, directory);
        }

        /// <summary>
        /// Saves a task file.
        /// </summary>
        /// <param name="desc">The task entry.</param>
        /// <param name="directory">The target directory.</param>
        public void SaveTaskEntry(TaskDesc desc, string directory)
        {
            if (desc == null)
            {
                throw new ArgumentNullException("desc");
            }
            if (directory == null)
            {
                throw new ArgumentNullException("directory");
            }
            SaveTaskData(desc.ID, DESC_FILE_TYPE, desc, directory);
        }

        /// <summary>
        /// Saves the specified taskfile.
        /// </summary>
        /// <typeparam name="TData">The type of the task data member.</typeparam>
        /// <param name="id">The id.</param>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="data">The data.</param>
        /// <param name="directory">The target directory.</param>
        /// <returns>The task data file path.</returns>
        private string SaveTaskData<TData>(string id, string fileType, TData data, string directory)
            where TData : class
        {
            // This creates only the shared settings path, not the directory passed in, so saving
            // to any other missing directory fails when the file is opened.
            EnsureSettingsPath();

            string dataFile = Path.Combine(directory, id + fileType);
            string tempFile = Path.Combine(directory, id + fileType.Replace(".xml", ".tmp"));
            try
            {
                // The data is written to a temporary file first and only then put in place of
                // the existing file, so a failed save leaves the previous contents intact.
                using (Stream file = File.Open(tempFile, FileMode.Create, FileAccess.Write))
                {
                    ComponentSerializer serializer = new ComponentSerializer(typeof(TData));
                    serializer.Serialize(file, data);
                }
                if (File.Exists(dataFile))
                {
                    File.Replace(tempFile, dataFile, null);
                }
                else
                {
                    File.Move(tempFile, dataFile);
                }
                return dataFile;
            }
            catch (Exception)
            {
                // If an error occurs in serializing, delete the file so
                // that an incomplete file doesn't remain.
                CleanupFileError(tempFile);
                throw;
            }
        }

        /// <summary>
        /// This only looks in the shared settings path; tasks whose files were saved to or loaded
        /// from another directory are not removed here.
        /// </summary>
        public void DeleteTask(string taskId)
        {
            string file = Path.Combine(m_settingsPath, taskId + DESC_FILE_TYPE);
            if (File.Exists(file))
            {
                File.Delete(file);
            }
            string statusFile = Path.Combine(m_settingsPath, taskId + STATUS_FILE_TYPE);
            if (File.Exists(statusFile))
            {
                File.Delete(statusFile);
            }
        }

        /// <summary>
        /// Deletes the file, including a partly written file with a nonzero length.
        /// </summary>
        private void CleanupFileError(string path)
        {
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Ensures the existence of the task settings path.
        /// </summary>
        private void EnsureSettingsPath()
        {
            if (!Directory.Exists(m_settingsPath))
            {
                Directory.CreateDirectory(m_settingsPath);
            }
        }
   }
}
