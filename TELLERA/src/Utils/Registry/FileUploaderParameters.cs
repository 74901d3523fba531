/*
 * Holds registry-tagged upload settings: timeout, retry count, pause between retries, per-CPU
 * parallel upload count, a parallel switch and a source directory. Each numeric setter follows one
 * pattern. A value below the minimum stores the minimum and one above the maximum stores the
 * maximum, each with a warning. An in-range value is stored with a debug line.
 * FolderSyncUploaderParameters derives from this class and inherits these settings and their
 * defaults.
 */
namespace TELLERA.Utils.Registry
{
    using log4net;

    using TELLERA.Utils.Registry.Serialization;

    public class FileUploaderParameters
    {
        #region registry parameters
        /// <summary>
        /// Clamp bounds per setting: parallel uploads 1..8 per CPU, retries 1..32, timeout 3..30
        /// and retry sleep 0..30.
        /// </summary>
        private const int MAX_NUM_PARALLEL_UPLOAD_PER_CPU = 8;
        private const int MIN_NUM_PARALLEL_UPLOAD_PER_CPU = 1;
        private const int MAX_NUM_UPLOAD_RETRY = 32;
        private const int MIN_NUM_UPLOAD_RETRY = 1;
        private const int MAX_UPLOAD_TIMEOUT = 30;
        private const int MIN_UPLOAD_TIMEOUT = 3;
        private const int MAX_RETRY_SLEEP = 30;
        private const int MIN_RETRY_SLEEP = 0;

        [RegistryElement("UploadTimeOut")]
        public int UploadTimeOut
        {
            get
            {
                return _uploadTimeOut;
            }
            set
            {
                // Example: assigning 2 stores 3 with a warning, 45 stores 30 with a warning, and
                // 10 is stored with a debug line.
                if (value < MIN_UPLOAD_TIMEOUT)
                {
                    _uploadTimeOut = MIN_UPLOAD_TIMEOUT;
                    _logger.Warn("UploadTimeOut is set to minimum of " + MIN_UPLOAD_TIMEOUT.ToString());
                }
                else if (value > MAX_UPLOAD_TIMEOUT)
                {
                    _uploadTimeOut = MAX_UPLOAD_TIMEOUT;
                    _logger.Warn("UploadTimeOut is set to maximum of " + MAX_UPLOAD_TIMEOUT.ToString());
                }
                else
                {
                    _uploadTimeOut = value;
                    _logger.Debug("UploadTimeOut is set to " + _uploadTimeOut.ToString());
                }
            }
        }

        [RegistryElement("NumUploadRetry")]
        public int NumUploadRetry
        {
            get
            {
                return _numUploadRetry;
            }
            set
            {
                // A stored retry count is never below 1; 0 or a negative value becomes 1, and 100
                // becomes 32.
                if (value < MIN_NUM_UPLOAD_RETRY)
                {
                    _numUploadRetry = MIN_NUM_UPLOAD_RETRY;
                    _logger.Warn("NumUploadRetry is set to minimum of " + MIN_NUM_UPLOAD_RETRY.ToString());
                }
                else if (value > MAX_NUM_UPLOAD_RETRY)
                {
                    _numUploadRetry = MAX_NUM_UPLOAD_RETRY;
                    _logger.Warn("NumUploadRetry is set to maximum of " + MAX_NUM_UPLOAD_RETRY.ToString());
                }
                else
                {
                    _numUploadRetry = value;
                    _logger.Debug("NumUploadRetry is set to " + _numUploadRetry.ToString());
                }
            }
        }

        [RegistryElement("EnableParallelUpload")]
        public bool EnableParallelUpload
        {
            get
            {
                return _enableParallelUpload;
            }
            set
            {
                // Stored without bounds; it defaults to false because the backing field has no
                // initializer.
                _enableParallelUpload = value;
            }
        }

        [RegistryElement("NumParallelUploadPerCPU")]
        public int NumParallelUploadPerCPU
        {
            get
            {
                return _numParallelUploadPerCPU;
            }
            set
            {
                // Same clamp as the transform count: 0 becomes 1 and 9 becomes 8.
                if (value < MIN_NUM_PARALLEL_UPLOAD_PER_CPU)
                {
                    _numParallelUploadPerCPU = MIN_NUM_PARALLEL_UPLOAD_PER_CPU;
                    _logger.Warn("NumParallelUploadPerCPU is set to minimum of " + MIN_NUM_PARALLEL_UPLOAD_PER_CPU.ToString());
                }
                else if (value > MAX_NUM_PARALLEL_UPLOAD_PER_CPU)
                {
                    _numParallelUploadPerCPU = MAX_NUM_PARALLEL_UPLOAD_PER_CPU;
                    _logger.Warn("NumParallelUploadPerCPU is set to maximum of " + MAX_NUM_PARALLEL_UPLOAD_PER_CPU.ToString());
                }
                else
                {
                    _numParallelUploadPerCPU = value;
                    _logger.Debug("NumParallelUploadPerCPU is set to " + _numParallelUploadPerCPU.ToString());
                }
            }
        }

        [RegistryElement("RetrySleep")]
        public int RetrySleep
        {
            get
            {
                return _retrySleep;
            }
            set
            {
                // The minimum is 0, so no pause is a permitted value; only negatives are raised to
                // 0.
                if (value < MIN_RETRY_SLEEP)
                {
                    _retrySleep = MIN_RETRY_SLEEP;
                    _logger.Warn("RetrySleep is set to minimum of " + MIN_RETRY_SLEEP.ToString());
                }
                else if (value > MAX_RETRY_SLEEP)
                {
                    _retrySleep = MAX_RETRY_SLEEP;
                    _logger.Warn("RetrySleep is set to maximum of " + MAX_RETRY_SLEEP.ToString());
                }
                else
                {
                    _retrySleep = value;
                    _logger.Debug("RetrySleep is set to " + _retrySleep.ToString());
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no validation; it stays null unless assigned.
        /// </summary>
        [RegistryElement("SourceDirectory")]
        public string SourceDirectory { get; set; }
        #endregion
        #region member variables
        /// <summary>
        /// Defaults, each inside its setter's range: 2 uploads per CPU, 3 retries, a timeout of 15
        /// and a sleep of 3. They bypass the setters, so nothing is logged for them.
        /// </summary>
        private int _numParallelUploadPerCPU = 2;
        private int _numUploadRetry = 3;
        private int _uploadTimeOut = 15;
        private int _retrySleep = 3;
        private bool _enableParallelUpload;

        /// <summary>
        /// Private to this class; the derived class declares its own logger.
        /// </summary>
        private static readonly ILog _logger = LogManager.GetLogger(typeof(FileUploaderParameters));
        #endregion
    }
}
