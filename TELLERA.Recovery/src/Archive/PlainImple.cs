/*
 * Downloads per-user archives over HTTP into local files for two archive formats, builds the
 * user-archive wrappers that read them, and enumerates mailboxes. Each image class appends a user
 * query parameter to its data URL in the constructor. Its DownloadArchive overrides send an
 * authorized request, stream the body to disk and report the byte count, with -1 meaning failure.
 * The Uri overloads only forward to the string ones. The v6.0 class also owns an RSA private key,
 * exposed through PrivateKey and released on dispose, and adds a retrying, cancellable chunk
 * download. The two enumerators nest, so a site expands through servers and stores to mailboxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

using TELLERA.Components.IO;
using TELLERA.Utils.Collections;
using TELLERA.Components.Synchronization.Directory;

namespace TELLERA.Recovery.Archive
{
    /// <summary>
    /// v2.5 format: plain compressed archives whose response starts with an 8-byte length header,
    /// with no encryption and no chunked download.
    /// </summary>
    public class RemoteArchiveImage25 : RemoteArchiveImage
    {
        public RemoteArchiveImage25(string dataUrl, string workDir):
            base(dataUrl, workDir)
        {
            // The URL is finished here so a user ID list can be appended, e.g. "a/b" becomes
            // "a/b?userIDs=" while "a/b?c=1" becomes "a/b?c=1&userIDs=". This overwrites DataUrl
            // after the base constructor has run.
            DataUrl = dataUrl;

            if( DataUrl.IndexOf('?') >= 0 )
                DataUrl += "&userIDs=";
            else
                DataUrl += "?userIDs=";
        }

        public RemoteArchiveImage25(Uri dataUrl, string workDir):
            this(dataUrl.ToString(), workDir) {}

        public override RSAPrivateKey PrivateKey
        {
           get
           {
              // Every read logs a warning and yields null, so callers must cope with having no key
              // for this format.
              s_logger.Warn( "Archive v2.5 do not support message encryption");
              return null;
           }
        }

        /// <summary>
        /// Returns the size declared in the header on success, 0 when the header says the archive
        /// is empty (no file is created then), and -1 on any failure, after deleting the
        /// destination file.
        /// </summary>
        protected override long DownloadArchive(string url, string destFileName)
        {
            long archiveSize = 0;

            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Timeout = TimeOut;
                request.ReadWriteTimeout = TimeOut;
                // The Authorization value comes from the shared RecoveryContext, so each request
                // carries whatever credentials the context holds at call time.
                request.Headers.Add(HttpRequestHeader.Authorization, RecoveryContext.Instance.GetHttpRequestAuthenticationHeader());
                
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                
                FileStream fileStream = null;
                try
                {
                    // HttpWebRequest already throws WebException for error statuses, so this check
                    // catches other non-200 codes such as 204; both paths end in the outer catch.
                    if (response.StatusCode != HttpStatusCode.OK)
                        throw new ApplicationException(response.StatusDescription);
                        
                    Stream srcStream = response.GetResponseStream();

                    // The first 8 bytes are a big-endian length: each byte shifts the total left
                    // by 8 before being added, so bytes 00 00 00 00 00 00 01 02 give 258.
                    byte[] stream_size = new byte[8];
                    srcStream.Read(stream_size, 0, 8);
                    foreach (byte b in stream_size)
                        archiveSize = (archiveSize << 8) + b;

                    if (archiveSize == 0)
                        return 0;

                    fileStream = File.Open(destFileName, FileMode.Create, FileAccess.Write, FileShare.Read);

                    StreamCopier copier = new StreamCopier();
                    // The bytes copied after the header must equal the declared length; a shorter
                    // or longer body is an error, and the partial file is deleted in the catch.
                    if (copier.Copy(srcStream, fileStream) != archiveSize)
                        throw new ApplicationException("Size mismatch");
                }
                finally
                {
                    // This finally runs before the outer catch, so the file is closed before
                    // File.Delete tries to remove it.
                    if (fileStream != null)
                        fileStream.Close();
                        
                    response.Close();
                }
            }
            catch (Exception e)
            {
                s_logger.Error("Unable to download Archive: " + destFileName, e);

                File.Delete(destFileName);
                return -1;
            }

            return archiveSize;
        }

        /// <summary>
        /// Chunked downloads are not offered in this format; callers get NotImplementedException
        /// rather than a false result.
        /// </summary>
        protected override bool DownloadArchive(string url, string fileName, string chunkId, CancellationToken ct)
        {
            throw new NotImplementedException("RemoteArchiveImage25 does not support download by chunk id");
        }

        /// <summary>
        /// v2.5 archives are only compressed, so both overloads wrap the file in
        /// CompressedUserArchive with this image as owner.
        /// </summary>
        protected override IUserArchive CreateUserArchive(int userId, string fileName)
        {
            return new CompressedUserArchive(userId, fileName, this);
        }

        // CreateUserArchive function overload for v6.0 archives. 
        protected override IUserArchive CreateUserArchive(int userId, string chunkId, string fileName)
        {
            return new CompressedUserArchive(userId, chunkId, fileName, this); 
        }

        // Methods overriden to enable compile time check for invalid parameters
        protected override long DownloadArchive(Uri url, string destFileName)
        {
            return DownloadArchive(url.ToString(), destFileName);
        }

        // Methods overriden to enable compile time check for invalid parameters
        protected override bool DownloadArchive(Uri url, string destFileName, string chunkId, CancellationToken ct)
        {
            return DownloadArchive(url.ToString(), destFileName, chunkId, ct);
        }        
    }

    /// <summary>
    /// v6.0 format: encrypted compressed archives with no length header, chunk downloads with
    /// retries, and an owned RSA private key released on dispose.
    /// </summary>
    public class RemoteArchiveImage60 : RemoteArchiveImage
    {
        private RSAPrivateKey m_privateKey = null;

        private bool m_isDisposed = false;

        public RemoteArchiveImage60(string dataUrl, string workDir) :
            base(dataUrl, workDir)
        {
            // Same suffixing as the v2.5 class but with the singular "userId" parameter, e.g.
            // "a/b" becomes "a/b?userId=".
            SetDataUrl(dataUrl);
            m_privateKey = new RSAPrivateKey();
        }

        public RemoteArchiveImage60(Uri dataUrl, string workDir):
            this(dataUrl.ToString(), workDir) { }

        public RemoteArchiveImage60(string dataUrl, string workDir, int timeout):
            base(dataUrl, workDir)
        {
            SetDataUrl(dataUrl);
            m_privateKey = new RSAPrivateKey();

            // A custom timeout is applied only when above 60 000 ms; e.g. 30 000 is ignored and
            // TimeOut keeps its inherited value, while 120 000 replaces it.
            if (timeout > 60 * 1000)
                TimeOut = timeout;
        }

        public RemoteArchiveImage60(Uri dataUrl, string workDir, int timeout) :
            this(dataUrl.ToString(), workDir, timeout) { }

        public RemoteArchiveImage60(string dataUrl, string workDir, string privateXmlKey):
            base(dataUrl, workDir)
        {
            SetDataUrl(dataUrl);
            // The key is loaded from the XML string given here; the other constructors build it
            // with the parameterless RSAPrivateKey constructor.
            m_privateKey = new RSAPrivateKey(privateXmlKey);
        }

        public RemoteArchiveImage60(Uri dataUrl, string workDir, string privateXmlKey) :
            this(dataUrl.ToString(), workDir, privateXmlKey) 
        { }

        public override RSAPrivateKey PrivateKey
        {
            get { return m_privateKey; }
        }

        private void SetDataUrl(string dataUrl)
        {
            DataUrl = dataUrl;

            if (DataUrl.IndexOf('?') >= 0)
                DataUrl += "&userId=";
            else
                DataUrl += "?userId=";
        }

        /// <summary>
        /// Unlike v2.5 there is no length header: the size is simply the count the copier reports,
        /// and a body of zero bytes counts as a failure, giving -1 and a deleted file.
        /// </summary>
        protected override long DownloadArchive(string url, string destFileName)
        {
            long archiveSize = 0;

            try
            {
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                request.Timeout = TimeOut;
                request.ReadWriteTimeout = TimeOut;
                request.Headers.Add(HttpRequestHeader.Authorization, RecoveryContext.Instance.GetHttpRequestAuthenticationHeader());

                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                
                FileStream fileStream = null;
                
                try
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                        throw new ApplicationException(response.StatusDescription);

                    s_logger.Debug("DownloadArchive: Response Status Code is OK");

                    Stream srcStream = response.GetResponseStream();

                    fileStream = File.Open(destFileName, FileMode.Create, FileAccess.Write, FileShare.Read);

                    StreamCopier copier = new StreamCopier();
                    archiveSize = copier.Copy(srcStream, fileStream);

                    if (archiveSize <= 0)
                        throw new ApplicationException("Invalid stream size");

                    s_logger.Debug("DownloadArchive: Successfully copied the response stream");
                }
                finally
                {
                    if (fileStream != null)
                        fileStream.Close();

                    response.Close();
                }
            }
            catch (Exception e)
            {
                s_logger.Error("Unable to download Archive: " + destFileName, e);

                File.Delete(destFileName);
                return -1;
            }

            return archiveSize;
        }

        /// <summary>
        /// Returns true once an attempt reports more than zero bytes, and false if an old file
        /// cannot be deleted or every attempt fails; cancellation surfaces as
        /// OperationCanceledException.
        /// </summary>
        protected override bool DownloadArchive(string url, string fileName, string chunkId, CancellationToken ct)
        {
            // Delete the file if it already exists.
            if (File.Exists(fileName))
            {
                try
                {
                    s_logger.Debug("The archive chunk id: " + chunkId +  " is already existed on disk. Deleting the file: " 
                                   + Path.GetFileName(fileName));
                    // A leftover file is removed before the first attempt; if that delete throws,
                    // no download is tried at all.
                    File.Delete(fileName);
                }
                catch (Exception e)
                {
                    s_logger.Error("Unable to delete " + fileName
                                 + ". Please make sure that there is no other process holding the file handle to this file.", e);
                    return false;
                }
            }

            // Sanitize URL before logging it
            string sanitizedUrl = TELLERA.Components.Utils.StringUtils.SanitizePasswordInUrl(url);
            s_logger.Debug("Downloading archive chunk id: " + chunkId + " from " + sanitizedUrl);

            long downloadedFileSize = 0;
            int numAttempts = 1;
            // Attempts are counted from 1, so a MaxChunkRetries of 3 allows three downloads; a
            // value of 0 or less skips the loop and the method returns false.
            while (numAttempts <= RecoveryContext.Instance.Options.MaxChunkRetries)
            {
                try
                {
                    // Only cancellation is handled around this call; any other exception from
                    // DownloadAsync leaves the method and ends the retries.
                    downloadedFileSize = DownloadAsync(url, fileName, ct);
                }
                catch (OperationCanceledException)
                {
                    s_logger.Debug("Cancellation was requested for chunk id: " + chunkId + " while waiting for download attempt # " + numAttempts + " to complete.");

                    // Rethrow so that the caller waiting on this task sees the cancellation.
                    throw;
                }

                // A size of 0 or less is a failed attempt and takes the sleep-and-retry path
                // below.
                if (downloadedFileSize > 0)
                    break;

                // Unable to download file. Log the error and give it another try.
                s_logger.Error("Downloaded incorrect number of bytes from URL:  " + sanitizedUrl + " This was download attempt # "
                               + numAttempts + " for chunk id: " + chunkId);

                numAttempts++;

                s_logger.Debug("Task for chunk id: " + chunkId + " is going to sleep for " + RecoveryContext.Instance.Options.RetrySleep
                               + (RecoveryContext.Instance.Options.RetrySleep == 1 ? " minute" : " minutes")); 

               
                // Sleep between downloads so that retries are spread over time instead of
                // failing in quick succession when the archive server cannot be reached.
                // The number of retries is configurable through a registry entry.
                Task sleepTask = Task.Delay(TimeSpan.FromMinutes(RecoveryContext.Instance.Options.RetrySleep));
                
                // Waiting with the token lets a cancel end the sleep at once instead of after the
                // full RetrySleep minutes.
                try
                {
                    sleepTask.Wait(ct);
                }
                catch(OperationCanceledException)
                {
                    s_logger.Debug("Cancellation was requested while sleeping for chunk id: " + chunkId);

                    // Rethrow so that the caller waiting on this task sees the cancellation.
                    throw;
                }
                
                s_logger.Debug("Woke up from the sleep, going to download archive chunk id: " + chunkId + " again");
            }

            // Checked after the loop because the loop can end either through a successful break or
            // by running out of attempts.
            if (downloadedFileSize <= 0)
            {   
                s_logger.Error(string.Format("Unable to download archive chunk id: {0} after {1} attempts. MaxChunkRetries is configured in the registry.",
                               chunkId, RecoveryContext.Instance.Options.MaxChunkRetries));
                return false;
            }

            return true;
        }

        // CreateUserArchive function overload for v4.0 archives. 
        protected override IUserArchive CreateUserArchive(int userId, string fileName)
        {
            // v6.0 archives are encrypted, so both overloads use EncryptedCompressedUserArchive
            // and pass this image, whose PrivateKey getter exposes the key.
            return new EncryptedCompressedUserArchive(userId, fileName, this);
        }

        // CreateUserArchive function overload for v6.0 archives. 
        protected override IUserArchive CreateUserArchive(int userId, string chunkId, string fileName)
        {
            return new EncryptedCompressedUserArchive(userId, chunkId, fileName, this);
        }

        // Dispose and clear all objects owned by RemoteArchiveImage60
        protected override void Dispose(bool isDisposing)
        {
            // The flag makes repeated Dispose calls harmless; the key is disposed only on the
            // explicit path, and the base Dispose runs once, after the flag is set.
            if (m_isDisposed)
                return;

            if (isDisposing)
            {
                m_privateKey.Dispose();
            } 
            
            m_isDisposed = true;
            base.Dispose(isDisposing);
        }

        // Methods overriden to enable compile time check for invalid parameters
        protected override long DownloadArchive(Uri url, string destFileName)
        {
            return DownloadArchive(url.ToString(), destFileName);
        }

        // Methods overriden to enable compile time check for invalid parameters
        protected override bool DownloadArchive(Uri url, string destFileName, string chunkId, CancellationToken ct)
        {
            return DownloadArchive(url.ToString(), destFileName, chunkId, ct);
        }
    }

    /// <summary>
    /// Enumerates the mailboxes of one server, one store at a time.
    /// </summary>
    public class ServerUsersEnumerator : ExpandingEnumerator
    {
        public ServerUsersEnumerator(Server server):
            base(server.stores)
        {}

        /// <summary>
        /// Maps each store from the server's collection to the mailbox list that the shared archive
        /// directory returns for it.
        /// </summary>
        override protected System.Collections.IEnumerator ToEnumerator(object obj)
        {
            Store store = obj as Store;
            return RecoveryContext.Instance.ArchiveDirectory.GetMailboxesOnStore(store).GetEnumerator();
        }
    }
    
    public class SiteUsersEnumerator : ExpandingEnumerator
    {
        public SiteUsersEnumerator(Site site):
            base(site.servers)
        {}

        /// <summary>
        /// Each server expands into a ServerUsersEnumerator, so a site is walked site, then server,
        /// then store, then mailbox.
        /// </summary>
        override protected System.Collections.IEnumerator ToEnumerator(object obj)
        {
            Server server = obj as Server;
            return new ServerUsersEnumerator(server);
        }
    }
}
