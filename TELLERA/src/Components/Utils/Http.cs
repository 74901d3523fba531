using System;

namespace TELLERA.Components.Utils
{
    /// <summary>
    /// Helpers for HTTP requests and responses.
    /// </summary>
    public static class Http
    {
        /// <summary>
        /// Closes a request or response stream or a response, if there is one; errors on close are ignored.
        /// </summary>
        public static void SafeClose(IDisposable closable)
        {
            try
            {
                if (closable != null)
                {
                    closable.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
