namespace TELLERA.Recovery.Archive {
  using System;
  using System.Collections.Generic;
  using System.Diagnostics.CodeAnalysis;
  using System.ComponentModel;
  using System.Linq;
  using System.Security.Cryptography;
  using System.IO;
  using System.Net;
  using System.Runtime.InteropServices;
  using System.Threading;
  using System.Threading.Tasks;
  using log4net;
  using log4net.Core;
  using TELLERA.Components.Utils;
  using TELLERA.Components.Config;
  using System.Web;

  /// <summary>
  /// Base class to provide access for archives
  /// available via HTTP or HTTPS
  /// </summary>
  public abstract class RemoteArchiveImage : IArchiveImage, IDisposable {
    /// <summary>
    /// Logging support
    /// </summary>
    protected static readonly ILog s_logger = LogManager.GetLogger(typeof(RemoteArchiveImage));
    /// <summary>
    /// Static, so one sleep service serves every instance; SleepBeforeRetry is virtual, so a
    /// subclass can pause another way.
    /// </summary>
    private static ISleepService _sleepService = new SleepService();

    /// <summary>
    /// URL for the user data to retrieve
    /// </summary>
    private string m_dataUrl;

    /// <summary>
    /// Directory where data is stored
    /// </summary>
    private string m_workDir;

    private bool m_isDisposed;

    /// <summary>
    /// Constructor - sets members from parameters
    /// </summary>
    /// <param name="dataUrl">URL for the user data to retrieve</param>
    /// <param name="workDir">Directory where data is stored</param>
    protected RemoteArchiveImage(string dataUrl, string workDir) {
      // The work directory must already exist; it is never created here, and a missing one fails
      // construction before settings load.
      if(!Directory.Exists(workDir)) {
        throw new ApplicationException(workDir + " doesn't exist");
      }

      m_dataUrl = dataUrl;
      m_workDir = workDir;

      // Until this runs, TimeOut holds the raw default of 15 rather than a millisecond value.
      LoadSettings();
    }

    /// <summary>
    /// Constructor - sets members from parameters
    /// </summary>
    /// <param name="dataUrl">URL for the user data to retrieve</param>
    /// <param name="workDir">Directory where data is stored</param>
    protected RemoteArchiveImage(Uri dataUrl, string workDir) : this(dataUrl.ToString(), workDir) { }

    /// <summary>
    /// Generic private key class for the archive.
    /// </summary>
    public abstract RSAPrivateKey PrivateKey { get; }

    /// <summary>
    /// URL for the user data to retrieve
    /// </summary>
    protected string DataUrl {
      get { return m_dataUrl; }
      set { m_dataUrl = value; }
    }

    /// <summary>
    /// Holds the next chunk for each user
    /// </summary>
    private IDictionary<int, string> m_nextUserChunk = new Dictionary<int, string>();

    /// <summary>
    /// Download archive data
    /// </summary>
    /// <param name="url">URL for the user data to retrieve</param>
    /// <param name="destFileName">Local filename to store data to</param>
    /// <returns>Length of the file downloaded</returns>
    protected abstract long DownloadArchive(string url, string destFileName);

    /// <summary>
    /// Download archive data
    /// </summary>
    /// <param name="url">URL for the user data to retrieve</param>
    /// <param name="destFileName">Local filename to store data to</param>
    /// <returns>Length of the file downloaded</returns>
    protected abstract long DownloadArchive(Uri url, string destFileName);

    /// <summary>
    /// Download archive data, so far this method downloads the archive directly into file and returns boolean value
    /// indiciating a success or a failure.
    /// </summary>
    /// <param name="url">URL for the user data to retrieve</param>
    /// <param name="destFileName">Local filename to store data to</param>
    /// <param name="chunkId">Id of the target chunk to download</param>
    /// <param name="ct">Cancellation token</param>
    /// <returns>true if chunk is downloaded successfully, false otherwise</returns>
    protected abstract bool DownloadArchive(Uri url, string destFileName, string chunkId, CancellationToken ct);

    /// <summary>
    /// Download archive data, so far this method downloads the archive directly into file and returns boolean value
    /// indiciating a success or a failure.
    /// </summary>
    /// <param name="url">URL for the user data to retrieve</param>
    /// <param name="destFileName">Local filename to store data to</param>
    /// <param name="chunkId">Id of the target chunk to download</param>
    /// <param name="ct">Cancellation token</param>
    /// <returns>true if chunk is downloaded successfully, false otherwise</returns>
    protected abstract bool DownloadArchive(string url, string destFileName, string chunkId, CancellationToken ct);

    /// <summary>
    /// Creates the actual user archive from a particular archive file.
    /// </summary>
    /// <param name="userId">Id of the user.</param>
    /// <param name="fileName">File name containing the user archive</param>
    /// <returns>IUserArchive instance</returns>
    protected abstract IUserArchive CreateUserArchive(int userId, string fileName);

    /// <summary>
    /// Creates the actual user archive from a particular archive file.
    /// </summary>
    /// <param name="userId">Id of the user.</param>
    /// <param name="chunkId">Id of the archive chunk</param>
    /// <param name="fileName">File name containing the user archive</param>
    /// <returns>IUserArchive instance</returns>
    protected abstract IUserArchive CreateUserArchive(int userId, string chunkId, string fileName);

    /// <summary>
    /// Timeout Period, by default this is set to 15.
    /// </summary>
    private int m_timeout = DEFAULT_TIMEOUT;
    /// <summary>
    /// This default is in minutes; SetTimeOutFromMinutes converts it before it reaches a request.
    /// </summary>
    private const int DEFAULT_TIMEOUT = 15;

    /// <summary>
    /// Timeout Period
    /// </summary>
    protected int TimeOut {
      get { return m_timeout; }
      set { m_timeout = value; }
    }

    /// <summary>
    /// Returns false instead of throwing, so GetUserArchive can abandon a mailbox whose old file is
    /// still locked.
    /// </summary>
    protected virtual bool DeleteArchiveFile( string fileName ) {
      bool deletedFile = false;
      try {
        s_logger.Debug( "The archive chunk is already existed on disk. Deleting the file: " + Path.GetFileName( fileName ) );
        File.Delete( fileName );
        deletedFile = true;
      } catch( Exception ex ) {
        s_logger.Error( "Unable to delete " + fileName + ". Please make sure that there is no other process holding the file handle to this file.", ex );
      }

      return deletedFile;
    }

    /// <summary>
    /// Return the user archive for the specified mailbox.
    /// </summary>
    /// <param name="mailbox">User mailbox to retrieve archive for</param>
    /// <returns>User archive</returns>
    /// <exception cref="Exception">Exception if there is an error with downloading the archive</exception>
    public IUserArchive GetUserArchive(MailboxDesc mailbox) {
      // The file is the mailbox id inside the work directory; a chunk adds "_" and its id, e.g.
      // mailbox 42 with chunk c7 becomes 42_c7.zip.
      string archiveFileName = Path.Combine(m_workDir, mailbox.Id.ToString());
      // The id is appended as-is, so m_dataUrl must end with the parameter that takes it (compare
      // the "&userId=" removed in DownloadUserArchiveChunksList).
      string tmpDataUrl = m_dataUrl + mailbox.Id;

      // Check if we need to download a new chunk or the first one
      string chunkId = string.Empty;
      // A stored hint means an earlier call found more chunks; with no entry the first chunk is
      // fetched and the URL carries no chunkHint.
      if(m_nextUserChunk.TryGetValue(mailbox.Id, out chunkId)) {
        s_logger.DebugFormat("Downloading chunk '{0}'", chunkId);
        // Encoded so a chunk id with reserved characters stays a single query value.
        tmpDataUrl += "&chunkHint=" + HttpUtility.UrlEncode(chunkId);
        archiveFileName = string.Format("{0}_{1}", archiveFileName, chunkId);
      }

      // ChangeExtension replaces whatever follows the last dot in the name, so a chunk id
      // containing a dot loses its tail; otherwise ".zip" is simply appended.
      archiveFileName = Path.ChangeExtension(archiveFileName, ".zip");

      // Decoded and password-stripped for logging only; requests still use tmpDataUrl.
      string mailboxUrl = StringUtils.SanitizePasswordInUrl(HttpUtility.UrlDecode(tmpDataUrl));

      s_logger.Debug("Downloading archive for " + mailbox + " from " + mailboxUrl);

      // retryCount counts whole download-and-open rounds up to MaxZipRetries; retry becomes true
      // once the archive opens, ending the loop.
      int retryCount = 1;
      bool retry = false;
      IUserArchive userArchive = null;

      while(retry == false && retryCount <= RecoveryContext.Instance.Options.MaxZipRetries) {
        // Check if local archive already exists, if it does, attempt to delete it and work with a new one.
        // If deletion fails, give up.
        if(File.Exists(archiveFileName)) {
          // A leftover file is removed before each round; if it can't be, the mailbox gets null.
          if(!DeleteArchiveFile(archiveFileName)) {
            return null;
          }
        }

        
        
        // New archive from a new chunk and save to a new file, delete the archive file after successful restore.
        long contentSize = 0;

        int retry1Count = 0;
        // The inner loop retries only the transfer, and a size of zero or less counts as failure;
        // the download runs before the bound check, so MaxChunkRetries 3 allows 4 downloads with 3
        // pauses.
        while( (contentSize = DownloadArchive( tmpDataUrl, archiveFileName )) <= 0 && retry1Count < RecoveryContext.Instance.Options.MaxChunkRetries) {

          s_logger.Error("Downloaded incorrect number of bytes from URL:  " + mailboxUrl
            + " This was attempt # " + retry1Count);
          retry1Count++;
          this.SleepBeforeRetry();
        }

        // Spent transfer retries give the caller null, not an exception; only an archive that
        // won't open marks the mailbox failed and throws.
        if(contentSize <= 0) {
          s_logger.Error("Unable to download recovery data for " + mailbox);
          return null;
        }

          // Try to open the archive, if it fails, check if the retry threshold has been hit.  If not, retry again
          try {
            userArchive = CreateUserArchive(mailbox.Id, archiveFileName);
          retry = true;
        } catch(Exception ex) {
          s_logger.Error("Can't open recovery archive for " + mailbox, ex);
          // Removes the unreadable file so the next round downloads afresh; a failed delete is
          // only logged.
          ReleaseUserArchiveFile(archiveFileName);
          // The last allowed round marks the mailbox ImportFailed and throws instead of pausing
          // again.
          if(retryCount < RecoveryContext.Instance.Options.MaxZipRetries) {
            s_logger.Error("This is attempt " + retryCount + " of " + RecoveryContext.Instance.Options.MaxZipRetries);
            s_logger.Error("Sleeping for " + RecoveryContext.Instance.Options.RetrySleep
                        + " minutes before retrying..");
            this.SleepBeforeRetry();
          } else {
            string msg = String.Format("Invalid archive found after {0} "
              + "attempts, failed to open the user archive for {1}", retryCount, mailbox);
            s_logger.Error(msg);
            mailbox.Status.Update(ImportStatus.ImportFailed, msg);
            throw new Exception(msg);
          }
        }

        retryCount++;
      }


      // Determine whether more chunks are available and save off the chunkId for subsequent GetArchive calls
      chunkId = userArchive.NextChunkId();
      // A null next id drops the hint so HasMoreChunks turns false; any other value is stored for
      // the next call to pick up.
      if(chunkId == null) {
        m_nextUserChunk.Remove(mailbox.Id);
      } else {
        m_nextUserChunk[mailbox.Id] = userArchive.NextChunkId();
      }

      return userArchive;
    }

    /// <summary>
    /// Blocks the thread for RetrySleep minutes and does not observe any cancellation token.
    /// </summary>
    protected virtual void SleepBeforeRetry() {
      _sleepService.Sleep(new TimeSpan(0, RecoveryContext.Instance.Options.RetrySleep, 0));
    }

    /// <summary>
    /// Gets the chunk of the archive from the server for a specific mailbox.
    /// </summary>
    /// <param name="mailbox">Mailbox of the user</param>
    /// <param name="chunkId">Id of the archive chunk</param>
    /// <param name="ct">Cancellation token</param>
    /// <returns>User archive chunk</returns>
    public IUserArchive GetUserArchiveChunk(MailboxDesc mailbox, string chunkId, CancellationToken ct) {
      string archiveFileName = Path.Combine(m_workDir, mailbox.Id.ToString());

      try {
        // Unlike GetUserArchive, the chunk id comes from the caller; null or empty requests the
        // first chunk with no chunkHint.
        string tmpDataUrl = m_dataUrl + mailbox.Id.ToString();

        // Check if we need to download a new chunk or the first one
        if(!String.IsNullOrEmpty(chunkId)) {
          s_logger.DebugFormat("Downloading chunk '{0}'", chunkId);
          tmpDataUrl += "&chunkHint=" + HttpUtility.UrlEncode(chunkId);
          archiveFileName = string.Format("{0}_{1}", archiveFileName, chunkId);
        }

        archiveFileName = Path.ChangeExtension(archiveFileName, ".zip");

        string mailboxUrl = StringUtils.SanitizePasswordInUrl(HttpUtility.UrlDecode(tmpDataUrl));

        // Attempt to download and unzip the archive.  If it does not work, try again from the server.
        int retryCount = 1;

        IUserArchive userArchive = null;
        while(retryCount <= RecoveryContext.Instance.Options.MaxZipRetries) {
          // Checked at the top of each round, so a cancel raised during the open attempt stops the
          // loop before another download.
          if(ct.IsCancellationRequested) {
            s_logger.Debug("Cancellation was requested before starting the download attempt for chunk id: " + chunkId);
            ct.ThrowIfCancellationRequested();
          }

          // New archive from a new chunk and save to a new file, delete the archive file after successful restore.
          if(!DownloadArchive(tmpDataUrl, archiveFileName, chunkId, ct)) {
            // A failed transfer is not retried here; only an archive that fails to open leads to
            // another round.
            return null;
          }

          // Try to open the archive, if it fails, check if the retry threshold has been hit.  If not, retry again
          userArchive = null;
          try {
            userArchive = CreateUserArchive(mailbox.Id, chunkId, archiveFileName);

            // An archive that opens but carries the error marker is disposed and treated like an
            // unreadable one, so it is retried too.
            if(userArchive.HasErrors) {
              userArchive.Dispose();
              throw new Exception("Downloaded archive contains errors-marker");
            }

            break;

          } catch(Exception ex) {
            s_logger.Error("Can't open recovery archive chunk id " + chunkId + " for " + mailbox.DisplayName, ex);
            ReleaseUserArchiveFile(archiveFileName);
            if(retryCount < RecoveryContext.Instance.Options.MaxZipRetries) {
              s_logger.Error("This is attempt " + retryCount + " of " + RecoveryContext.Instance.Options.MaxZipRetries + " for chunk id: " + chunkId);
              s_logger.Error("Going to sleep for " + RecoveryContext.Instance.Options.RetrySleep + (RecoveryContext.Instance.Options.RetrySleep == 1 ? " minute" : " minutes")  + " before retrying to re-process the archive chunk again..");
              // Unlike SleepBeforeRetry, this pause waits on the token, so a cancel ends it early
              // with OperationCanceledException, which reaches the cleanup handler below.
              Task sleepTask = Task.Delay( TimeSpan.FromMinutes( RecoveryContext.Instance.Options.RetrySleep ) );
              sleepTask.Wait( ct );
              s_logger.Debug("Woke up from the sleep, going to re-process the archive chunk id: " + chunkId + " again");
            } else {
              string msg = string.Format("Invalid archive found for chunk id {0} after {1} attempts, failing download", chunkId, retryCount);
              s_logger.Error(msg);
              // The outer handler turns this into null, so callers get null both for a failed
              // transfer and for an archive that never opens; the mailbox status is not updated
              // here.
              throw new Exception(msg);
            }
          }
          retryCount++;
        }


        // Determine whether more chunks are available and save off the chunkId for subsequent GetArchive calls
        chunkId = userArchive.NextChunkId();
        if(chunkId == null) {
          m_nextUserChunk.Remove(mailbox.Id);
        } else {
          m_nextUserChunk[mailbox.Id] = userArchive.NextChunkId();
        }

        return userArchive;
      } catch(OperationCanceledException) {
        // Cancellation removes the partial file and rethrows, so callers can tell a cancel from a
        // failure; every other error becomes null.
        string fileName = Path.GetFileName( archiveFileName );
        try {
          s_logger.Debug("Going to delete " + fileName + " after cancellation was requested");
          ReleaseUserArchiveFile(archiveFileName);
        } catch {
          s_logger.Error("Unable to delete " + fileName + " after cancellation was requested");
          // Ignore any exception due to cancellation was requested.
        }

        throw;
      } catch(Exception ex) {
        s_logger.Error("Error when attempting to get archive chunk id: " + chunkId, ex);
        return null;
      }
    }

    /// <summary>
    /// Method to download the user archive chunk metadata(including the superSet folders list) from server
    /// </summary>
    /// <param name="fileName">File name to store the metadata</param>
    /// <param name="ct">Cancellation token</param>
    /// <returns>true if the chunks list is downloaded successfully, false otherwise .</returns>
    public bool DownloadUserArchiveChunksList(string fileName, CancellationToken ct) {

      try {

        // Drops the per-user parameter and switches the endpoint, e.g.
        // "getUserArchive.do?...&userId=" becomes "getUserArchiveMetadata.do?...".
        string tempDataUrl = m_dataUrl.Replace("&userId=", "");
        // update the URL to fetch the archive metadata instead of actual archive chunks
        string chunkMetadataDataUrl = tempDataUrl.Replace("getUserArchive.do", "getUserArchiveMetadata.do");

        var TempUrl = StringUtils.SanitizePasswordInUrl(chunkMetadataDataUrl);
        s_logger.Info("Going to download Archive chunks metadata from: " + TempUrl);

        long contentSize = 0;
        // Cancellation surfaces here as OperationCanceledException and is caught below, so this
        // method reports it as false.
        contentSize = DownloadAsync(chunkMetadataDataUrl, fileName, ct);

        if(contentSize > 0) {
          s_logger.Info("Completed downloading the archive chunks metadata from: " + TempUrl);
          return true;
        } else {
          s_logger.Error("Unable to download archive chunks metadata from: " + TempUrl);
          return false;
        }
      } catch(Exception e) {
        s_logger.Error("Unable to download archive chunks metadata from TELLERA", e);
        return false;
      }
    }

    /// <summary>
    /// Attempts to remove the local user archive, if exists
    /// </summary>
    /// <param name="fileName">User archive</param>
    public void ReleaseUserArchiveFile(string fileName) {
      string file = Path.GetFileName( fileName );
      try {
        s_logger.Debug("About to delete " + file);
        // File.Delete does not throw for a missing file, so this is a no-op when the archive is
        // already gone.
        File.Delete(fileName);
        s_logger.Debug("Successfully delete " + file);
      } catch(IOException ioEx) {
        // The low 16 bits of the HRESULT carry the Win32 error code; 32 means another handle still
        // has the file open.
        int hr = Marshal.GetHRForException(ioEx);
        const int ERROR_SHARING_VIOLATION = 32;
        if((hr & 0xFFFF) == ERROR_SHARING_VIOLATION) {
          s_logger.Error("Unable to delete " + file + " archive due to a sharing violation.");
        } else {
          s_logger.Error("Unable to delete " + file, ioEx);
        }
      } catch(Exception e) {
        s_logger.Error("Unable to delete " + file, e);
      }
    }

    /// <summary>
    /// Tests whether there are more user chunks available for processing.
    /// </summary>
    /// <param name="mailbox">User to test</param>
    /// <returns>True if there are more chunks defined, False otherwise</returns>
    public bool HasMoreChunks(MailboxDesc mailbox) {
      string value = String.Empty;
      m_nextUserChunk.TryGetValue(mailbox.Id, out value);
      // A missing entry, null and empty all mean no further chunks.
      return !String.IsNullOrEmpty(value);
    }

    /// <summary>
    /// Gets the next chunk hint for the specified mailbox.
    /// </summary>
    /// <param name="mailbox">User to get chunk hint for</param>
    /// <returns>Chunk hint or empty if none exists</returns>
    public string GetChunkHint(MailboxDesc mailbox) {
      string value = String.Empty;
      m_nextUserChunk.TryGetValue(mailbox.Id, out value);
      return value;
    }

    /// <summary>
    /// Overwrites any stored hint; the next GetUserArchive call for this mailbox requests that
    /// chunk.
    /// </summary>
    public void SetChunkHint(MailboxDesc mailbox, string chunkHint) {
      m_nextUserChunk[mailbox.Id] = chunkHint;
    }

    protected long DownloadAsync( Uri url, string destFileName, CancellationToken ct ) {
      return DownloadAsync(url.ToString(), destFileName, ct);
    }

    /// <summary>
    /// Runs synchronously and returns the bytes written, or -1 on any error except cancellation,
    /// which is rethrown; the token is checked only after the response arrives and after the whole
    /// copy, not during it.
    /// </summary>
    protected long DownloadAsync(string url, string destFileName, CancellationToken ct) {
      long contentSize = 0;

      string fileName = Path.GetFileName( destFileName );
      try {
        var request = WebRequest.Create( url ) as HttpWebRequest;
        // Both the wait for the response and each read on the stream are bounded by TimeOut, in
        // milliseconds.
        request.Timeout = TimeOut;
        request.ReadWriteTimeout = TimeOut;
        request.Headers.Add( HttpRequestHeader.Authorization, RecoveryContext.Instance.GetHttpRequestAuthenticationHeader() );
        using( var response = request.GetResponse() ) {
          if( ct.IsCancellationRequested ) {
            s_logger.Debug("Cancellation was requested before processing the download response for file: " + fileName);
            ct.ThrowIfCancellationRequested();
          }

          FileStream destStream = null;
          try {
            var httpResponse = (HttpWebResponse)response;
            if( httpResponse.StatusCode != HttpStatusCode.OK ) {
              // Any status other than 200 becomes an error, so the caller sees -1.
              throw new ApplicationException(httpResponse.StatusDescription);
            } else {
              s_logger.Debug("DownloadArchive: Response Status Code is OK when processing " + fileName);
              using( Stream sourceFile = response.GetResponseStream() ) {
                // FileMode.Create truncates a leftover file; FileShare.Read lets other readers
                // open it during the write.
                destStream = File.Open( destFileName, FileMode.Create, FileAccess.Write, FileShare.Read );

                // Explicity copy the stream instead of calling CopyToAsync, since CopyToAsync does not use the passed cancellation token.
                sourceFile.CopyTo( destStream );

                if( ct.IsCancellationRequested ) {
                  s_logger.Debug("Cancellation was requested while copying the stream to disk for file: " + fileName);
                  // The partial file is left in place here; GetUserArchiveChunk's cancellation
                  // handler deletes it.
                  ct.ThrowIfCancellationRequested();
                }

                contentSize = destStream.Length;

                // The downloaded file contains no content, throw an exception.
                if( contentSize <= 0 ) {
                  // An empty body counts as failure, so callers never receive a size of 0.
                  throw new ApplicationException( "Invalid stream size when downloading for file: " + fileName );
                }

                s_logger.Debug("DownloadArchive: Successfully copied the response stream for file: " + fileName);
              }
            }
          } finally {
            if( destStream != null ) {
              destStream.Close();
            }

            response.Close();
          }
        }
      } catch( OperationCanceledException ) {  // Re-throw cancellation exception.
        throw;
      } catch( Exception e ) {
        s_logger.Error("Unable to download file: " + fileName, e);
        contentSize = -1; // To Indicate an error has occurred.
        try {
          // If download fails, attempt to delete file so next attempt does not conflict with an existing file.
          if( File.Exists( destFileName ) ) {
            File.Delete( destFileName );
          }
        } catch(Exception deleteEx) {
          // Ignore any error for attempting to delete file
          s_logger.Debug("Unable to delete destination file: " + fileName, deleteEx);
        }
      }

      return contentSize;
    }

    /// <summary>
    /// Reads application configuration settings and sets the local private members accordingly.
    /// </summary>
    protected void LoadSettings() {
      // Read in TimeOut value, if missing, assign a reasonable default
      try {
        // The configured value is in minutes; a missing or unreadable key falls back to 15.
        this.SetTimeOutFromMinutes( ConfigManager.Instance.GetValue<int>("RECOVERY_COMPONENT", "ArchiveDownloadTimeOut") );
      } catch(Exception) {
        s_logger.Debug("Unable to load the ArchiveDownloadTimeOut, using the default setting");
        this.SetTimeOutFromMinutes(DEFAULT_TIMEOUT);
      }

      // Logged in milliseconds, e.g. 900000 for the default.
      s_logger.Info("ArchiveDownloadTimeOut is " + this.m_timeout);
    }

    protected void SetTimeOutFromMinutes(int timeOutMinutes) {
      // Zero or negative minutes fall back to 15, e.g. -1 gives 900000 ms.
      if( timeOutMinutes <= 0 ) {
        s_logger.Warn("Attempting to set the ArchiveDownloadTimeOut to an invalid value, reverting to default time out. " + timeOutMinutes);
        timeOutMinutes = DEFAULT_TIMEOUT;
      }

      // TimeOut holds milliseconds from here on, e.g. the default 15 minutes gives 900000; the int
      // product wraps for more than 35791 minutes.
      this.TimeOut = timeOutMinutes * 60 * 1000; // Make the timout in minutes
    }

    #region IDisposable Members

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool isDisposing) {
      if(m_isDisposed) {
        return;
      }

      if(isDisposing) {
        // Only the chunk hints are released; the finalizer path just sets the flag.
        m_nextUserChunk.Clear();
      }

      m_isDisposed = true;
    }

    ~RemoteArchiveImage() {
      Dispose(false);
    }

    #endregion
  }
}
