/*
 * Sends each push message as one HTTP POST to the server URL the message carries, and maps the
 * outcome onto the push result codes. The push metadata goes into request headers, and the body
 * repeats those headers after an "HTTP/1.0 200 OK" line. Stop may run on another thread: it sets a
 * flag under the object lock and aborts whatever request is in flight. SendBesPush registers its
 * request under the same lock, so a stop either aborts that request or is seen before the request
 * is used. A 503 maps to BES_QUEUE_OVERFLOW, and any other non-OK status or exception maps to
 * FAILED.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Collections.Generic;

using log4net;

using TELLERA.Components.IO;
using TELLERA.Components.Utils;

namespace SinkMessaging
{
    public class BesMessageServerTarget : IBesMessageServerTarget
    {
        /// <summary>
        /// Upper bound on the characters read from an error response body for logging.
        /// </summary>
        private const int MAX_RESPONSE_CHARS = 1000000;

        private static readonly log4net.ILog s_logger = log4net.LogManager.GetLogger(typeof(BesMessageServer));

        private readonly IBesMessageServerConfig m_config;

        private HttpWebRequest m_currentRequest;
        /// <summary>
        /// Once Stop sets this it is never cleared, so every later SendBesPush on this instance
        /// returns FAILED.
        /// </summary>
        private bool m_requestStop;

        public BesMessageServerTarget(IBesMessageServerConfig config)
        {
            if (config == null) {
                throw new NullReferenceException("Config is required.");
            }
            m_config = config;
        }

        // Well, now stop the request if we're already running.
        public void Stop()
        {
            HttpWebRequest req = null;
            lock (this) {
                if (m_requestStop) {
                    return;
                }

                m_requestStop = true;
                // The request is taken and cleared under the lock but aborted outside it. Abort
                // makes a blocked GetRequestStream or GetResponse in the sending thread throw a
                // WebException with no response, which SendBesPush reports as FAILED.
                req = m_currentRequest;
                m_currentRequest = null;
            }

            if (req != null) {
                req.Abort();
            }
        }

        // Posts a push message to the BES server named in the message.
        // Errors are propagated to the caller through the return code.
        // A 503 Service Unavailable is reported as a queue overflow.
        //
        // Uncaught exceptions are interpreted as FAILED.
        public BesSupport.eSendBesPushResult SendBesPush(RimPushMessage rpm)
        {
            HttpWebRequest       req     = null;
            HttpWebResponse      resp    = null;
            Stream               reqStrm = null;
            Stream               respStrm = null;

            try {
                req = (HttpWebRequest) HttpWebRequest.Create(rpm.BesServer);

                // Checking the flag and registering m_currentRequest in one locked step means a
                // Stop running between creation and registration cannot miss this request.
                lock (this) {
                    if (m_requestStop) {
                        req.Abort();
                        return BesSupport.eSendBesPushResult.FAILED;
                    }
                    m_currentRequest = req;
                }

                // The timeout covers both GetRequestStream and GetResponse.
                req.Timeout = m_config.GetConnectionTimeoutMs();

                // mds message headers
                WebHeaderCollection headers = req.Headers;
                req.Method = "POST";

                headers.Set("Cache-Control", "no-cache");
                headers.Set("push-message", rpm.Message.ToString());
                // Local time, formatted by the current culture.
                headers.Set("push-time",    DateTime.Now.ToString());
                headers.Set("user-pin",     rpm.UserPin);

                IDictionary<string,string> extra = rpm.ExtractPushData();
                // Set replaces any existing value, so extra push data with a standard name
                // overrides the header set above.
                foreach (string s in extra.Keys) {
                    headers.Set(s, extra[s]);
                }

                // All headers must be set before this call, because the header collection cannot
                // be changed once the request stream has been obtained.
                reqStrm = req.GetRequestStream();

                // Copy the request headers into the body.
                WebHeaderCollection respStatusHeaders = req.Headers;;
                StringBuilder builder = new StringBuilder(128);
                // For headers Cache-Control: no-cache and user-pin: 1234, the body reads "HTTP/1.0
                // 200 OK\nCache-Control: no-cache\nuser-pin: 1234\n\n", with LF line endings only.
                builder.Append("HTTP/1.0 200 OK\n");
                foreach (string s in respStatusHeaders.AllKeys) {
                    builder.Append(s);
                    builder.Append(": ");
                    builder.Append(respStatusHeaders.Get(s));
                    builder.Append('\n');
                }
                builder.Append('\n'); // Blank line ends the header block.

                byte[] bytes = Encoding.UTF8.GetBytes(builder.ToString());
                reqStrm.Write(bytes, 0, bytes.Length);
                // Closing the stream completes the body before GetResponse is called.
                reqStrm.Close();
                reqStrm = null;

                // This is where the request gets sent, and where exceptions
                // may occur if MDS is not available.
                resp = (HttpWebResponse) req.GetResponse();

                HttpStatusCode code = resp.StatusCode;

                respStrm = resp.GetResponseStream();

                // HttpWebRequest throws WebException for error statuses, so this branch mainly
                // sees other success codes such as 202, and those count as FAILED.
                if (code != HttpStatusCode.OK) {
                    string respContent = StreamUtils.ReadLimitedAscii(respStrm, MAX_RESPONSE_CHARS);
                    s_logger.Warn("2-Push response status: " + (int)code);
                    s_logger.Warn("Push response: [" + respContent + ']');
                    return ((code == HttpStatusCode.ServiceUnavailable)
                            ? BesSupport.eSendBesPushResult.BES_QUEUE_OVERFLOW
                            : BesSupport.eSendBesPushResult.FAILED);
                } else {
                    s_logger.Debug("MDS accepted push request.");
                    return BesSupport.eSendBesPushResult.OK;
                }

            } catch (WebException we) {

                // A 503 should be treated as a queue-backup-and-come-back-later,
                // not a failure.
                resp = we.Response as HttpWebResponse;
                // An HTTP error status arrives as a WebException that carries the response. A
                // timeout, an abort or a connection failure has no response and takes the else
                // branch.
                if (resp != null) {
                    HttpStatusCode code = resp.StatusCode;
                    s_logger.Warn("Push response status:  " + (int)code);

                    // If we don't read the content, then KeepAlive won't work.
                    respStrm = resp.GetResponseStream();
                    // Logs at most MAX_RESPONSE_CHARS of the server's error text.
                    string respContent = StreamUtils.ReadLimitedAscii(resp.GetResponseStream(), MAX_RESPONSE_CHARS);
                    s_logger.Warn("Push response: [" + respContent + ']');

                    // A 503 returns BES_QUEUE_OVERFLOW, which BesMessageServer keeps queued and
                    // retries after a quiet time. A 400 or 500 returns FAILED, and the message is
                    // dropped.
                    return ((code == HttpStatusCode.ServiceUnavailable)
                        ? BesSupport.eSendBesPushResult.BES_QUEUE_OVERFLOW
                        : BesSupport.eSendBesPushResult.FAILED);
                } else {
                    s_logger.Warn("Exception attempting to generate push message to " + rpm.BesServer, we);
                }

            } catch (Exception e) {
                s_logger.Warn("Exception attempting a push message to " + rpm.BesServer, e);
            } finally {
                // The finally block runs on every path, including the returns inside try and the
                // catch blocks.
                Http.SafeClose(reqStrm);
                Http.SafeClose(respStrm);
                Http.SafeClose(resp);

                lock (this) {
                    // Clearing the registered request means a later Stop will not abort a request
                    // that has already finished.
                    m_currentRequest = null;
                }
            }

            // Reached only after an exception that carries no HTTP response.
            return BesSupport.eSendBesPushResult.FAILED;
        }
    }
}
