/*
 * Defines the settings every uploader exposes and a base class that fixes the start and stop
 * sequence. Start creates a fresh cancellation source and runs the subclass's directory scan
 * setup, then its watcher setup. It then passes the token to the subclass's upload loop and
 * returns that task. Stop cancels the token if Start has run. Retry, parallelism and timeout
 * values are only stored here, with defaults of 3, 2 per CPU and 15, for subclasses to read.
 */
using System.Threading;
using log4net;
using System.Threading.Tasks;

namespace TELLERA.Uploader.Core
{
    public interface IFileUploader
    {
        string DisplayName { get; set; }
        bool EnableParallelUpload { get; set; }
        int NumParallelUploadPerCPU { get; set; }
        int NumUploadRetry { get; set; }
        int UploadTimeout { get; set; }
        int RetrySleep { get; set; }

        Task Start();

        void Stop();
    }

    public abstract class FileUploader : IFileUploader
    {
        private const string FILE_UPLOADER_DESC = "File Uploader";
        private readonly static ILog _logger = LogManager.GetLogger(typeof(FileUploader));
        /// <summary>
        /// Null until the first Start, which is why Stop checks it; each Start replaces it.
        /// </summary>
        private CancellationTokenSource _cts;

        public abstract void StartDirectoryWatcher();

        public abstract void StartDirectoryScan();

        public abstract Task StartFileUploader(CancellationToken ct);

        public bool EnableParallelUpload { get; set; }
        private string _displayName = FILE_UPLOADER_DESC;

        public int NumParallelUploadPerCPU
        {
            get { return _numParallelUploadPerCPU; }
            set { _numParallelUploadPerCPU = value; }
        }

        public int NumUploadRetry
        {
            get { return _numUploadRetry; }
            set { _numUploadRetry = value; }
        }

        public int RetrySleep { get; set; }
        private int _numUploadRetry = 3;
        private int _numParallelUploadPerCPU = 2;

        public int UploadTimeout
        {
            get { return _uploadTimeoutInMinutes; }
            set { _uploadTimeoutInMinutes = value; }
        }
        private int _uploadTimeoutInMinutes = 15;

        public string SourceDirectory { get; set; }

        public string UploadUrl { get; set; }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }


        public virtual Task Start()
        {
            _logger.Info("Going to start " + DisplayName);
            _cts = new CancellationTokenSource();

            StartDirectoryScan();
            StartDirectoryWatcher();

            // The scan and watcher only feed what the upload loop consumes, so starting the loop
            // after them loses nothing; the task is returned without being awaited.
            var task = this.StartFileUploader(_cts.Token);

            _logger.Info("Completed starting " + DisplayName);

            return task;
        }

        public virtual void Stop()
        {
            _logger.Info("Going to stop " + DisplayName);
            if (_cts != null)
            {
                // This only signals the token; it does not wait for the upload task to end.
                _cts.Cancel();
            }
            _logger.Info("Completed stopping " + DisplayName);
        }
    }
}
