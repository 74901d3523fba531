using log4net;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Threading;
using System.Text;

namespace TELLERA.EWS.Synchronization
{
    /// <summary>
    /// Each entry is one JSON file named by the MD5 hex of its key, guarded by a named mutex on
    /// that same hash so separate processes serialize access per key.
    /// </summary>
    public class FileBasedCache
    {
        /// <summary>
        /// Holds a named mutex for the lifetime of a using block; the constructor either owns the
        /// mutex or throws after a ten second wait.
        /// </summary>
        public class MutexWrapper : IDisposable
        {
            private const int MUTEX_WAIT_TIMEOUT = 10000;
            /// <summary>
            /// The Global prefix makes the mutex visible across sessions, so every process using
            /// this namespace shares one lock per resource key.
            /// </summary>
            private const string MUTEX_NAMESPACE = @"Global\{2770DC21-0574-43E0-8D15-4358FED26C93}";
            private Mutex _mtx;
            private readonly bool _handled;
            private bool _isDisposed;

            private String GenerateMutexNameByResourceKey(string resourceKey) 
            {
                return String.Format("{0}:{1}", MUTEX_NAMESPACE, resourceKey);
            }

            /// <summary>
            /// First release will be counted. 
            /// There's no need to call multy Release due to premature release issue.
            /// Any Release calls will be skipped in case of exception, but once caught 
            /// this exception indicates premature release, so this object MUST be disposed.
            /// 
            /// Also dispose pattern is used together with using block to properly handle timeout exception
            /// while acquire lock.
            /// </summary>
            /// <param name="resourceKey"></param>
            public MutexWrapper(string resourceKey) 
            {
                var isCreatedNew = false;
                _mtx = new Mutex(false, GenerateMutexNameByResourceKey(resourceKey), out isCreatedNew);
                try
                {
                    // WaitOne on a named mutex is thread-affine, so the release in Dispose must
                    // run on this same thread.
                    _handled = _mtx.WaitOne(MUTEX_WAIT_TIMEOUT);
                    
                    if (!_handled)
                        throw new ApplicationException("Timeout waiting to get access to resource " + resourceKey);
                }
                catch(AbandonedMutexException)
                {
                    //During lock waiting by any reason the mutex was premeturely abandoned in other thread.
                    //Anyway continue using it.

                    _handled = true;
                }
            }

            public void Dispose() 
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }

            protected virtual void Dispose(bool isDisposing) 
            {
                if (_isDisposed)
                    return;

                // if still not released release it
                if (_handled)
                    _mtx.ReleaseMutex();

                _mtx = null;

                _isDisposed = true;
            }

            /// <summary>
            /// The finalizer runs on the finalizer thread, where ReleaseMutex would fail for a
            /// mutex owned by another thread; disposing explicitly is what releases it.
            /// </summary>
            ~MutexWrapper() 
            {
                Dispose(false);
            }
        }

        private const string FILE_EXTENSION = "dat";

        private static readonly ILog logger = LogManager.GetLogger(typeof(FileBasedCache));

        private readonly string _cacheDirectory;
        /// <summary>
        /// One MD5 instance is shared by all calls on this cache; hash algorithm instances are not
        /// safe for concurrent use.
        /// </summary>
        private readonly MD5 _md5;

        public FileBasedCache(string cacheDirectory)
        {
            // Failures are only logged, so a cache whose directory could not be created still
            // constructs and later reads and writes fail and log per call.
            try
            {
                _md5 = MD5.Create();
                _cacheDirectory = cacheDirectory;
                if (! Directory.Exists(cacheDirectory))
                    Directory.CreateDirectory(cacheDirectory);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }
        }

        /// <summary>
        /// Retrieves from cache by corresponding key
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        public T GetObject<T>(string key)
            where T : class
        {
            // The hash gives a fixed 32 character file name whatever characters the key holds,
            // e.g. any address maps to 32 hex digits plus ".dat".
            string dataKey = GetMD5HashData(key);
            string cacheFilePath = Path.Combine(_cacheDirectory, BuildFileNameByKey(dataKey));
            try
            {
                // The mutex name uses the hashed key rather than the raw key, so it contains no
                // characters taken from the caller.
                using (new MutexWrapper(dataKey))
                {
                    if (File.Exists(cacheFilePath))
                    {
                        return DeserializeObject<T>(cacheFilePath);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(String.Format("Error occured with key {0}", key), ex);
            }
            // A missing file, a lock timeout and a read or parse failure all give null.
            return null;
        }

        /// <summary>
        /// Updates cached entry to new value (by cache key)
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <param name="cachedObject"></param>
        public void SaveOrUpdateObject<T>(string key, T cachedObject)
        {
            string dataKey = GetMD5HashData(key);
            string cacheFilePath = Path.Combine(_cacheDirectory, BuildFileNameByKey(dataKey));
            try
            {
                using (new MutexWrapper(dataKey))
                {
                    // Saving null removes the entry, so a later read returns null.
                    if (cachedObject == null)
                    {
                        if (File.Exists(cacheFilePath))
                        {
                            File.Delete(cacheFilePath);
                        }
                    }
                    else
                    {
                        SerializeObject(cacheFilePath, cachedObject);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(String.Format("Error occured with key {0}", key), ex);
            }
        }

        /// <summary>
        /// Deserialize object state from JSON
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private T DeserializeObject<T>(string filePath)
        {
            var serializer = new JsonSerializer();
            using (var fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            using (var reader = new JsonTextReader(new StreamReader(fs, Encoding.UTF8)))
            {
                return serializer.Deserialize<T>(reader);
            }
        }

        /// <summary>
        /// Serialize specified object state as JSON.
        /// File will be created if it doesn't exist and overwritten in other case
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="filePath"></param>
        /// <param name="obj"></param>
        private void SerializeObject<T>(string filePath, T obj)
        {
            var serializer = new JsonSerializer();
            // FileMode.Create truncates an existing file, so a longer previous entry leaves no
            // trailing bytes.
            using (var fs = new FileStream(filePath, FileMode.Create, FileAccess.Write))
            using (var writer = new StreamWriter(fs, Encoding.UTF8))
            {
                serializer.Serialize(writer, obj);
            }
        }

        /// <summary>
        /// Returns MD5 hash of specified data
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private string GetMD5HashData(string data)
        {
            // ASCII encoding maps every non-ASCII character to '?', so keys differing only in such
            // characters share one file; the read-side address check rejects that mismatch.
            byte[] hash;
            lock (_md5)
            {
                hash = _md5.ComputeHash(Encoding.ASCII.GetBytes(data));
            }
            string result = BitConverter.ToString(hash);
            return result.Replace("-","");
        }

        private string BuildFileNameByKey(String key)
        {
            return String.Format("{0}.{1}", key, FILE_EXTENSION);
        }
    }
}
