using Microsoft.Exchange.WebServices.Data;
using TELLERA.Components.Utils;

namespace TELLERA.EWS
{
    /// <summary>
    /// Process-wide connection settings kept in static fields, so a change affects every later
    /// connection. Setters do no locking.
    /// </summary>
    public static class EwsGlobalSettings
    {
        /// <summary>
        /// Set once, during type initialisation, from the branded product name.
        /// </summary>
        private static string _userAgent = Brander.GetBrandFullProductName();
        private static bool _enableSslDetailLogging = true;
        private static bool _allowAutodiscoverRedirect = true;
        private static bool _enableScpLookUp = true;
        /// <summary>
        /// Given in milliseconds, so 100000 is 100 seconds. No range check is applied.
        /// </summary>
        private static int _timeOut = 100000;

        /// <summary>
        /// Indicates whether client use Exchange autodiscovery URL retrieved from Active Directory for connection.
        /// </summary>
        public static bool EnableScpLookup
        {
            get
            {
                return _enableScpLookUp;
            }
            set
            {
                _enableScpLookUp = value;
            }
        }

        /// <summary>
        /// Gets or sets User-Agent header that will be send on this request.
        /// </summary>
        public static string UserAgent
        {
            get
            {
                return _userAgent;
            }
            set
            {
                _userAgent = value;
            }
        }

        /// <summary>
        /// Indicates whether client allow redirection response from autodiscovery result.
        /// If set to true, client will follow autodiscovery redirection response automatically.
        /// </summary>
        public static bool AllowAutodiscoverRedirect
        {
            get
            {
                return _allowAutodiscoverRedirect;
            }
            set
            {
                _allowAutodiscoverRedirect = value;
            }
        }

        /// <summary>
        /// Indicates whether detail log is killed when Exchange Server returns the SSL certificate error
        /// </summary>
        public static bool EnableSslDetailLogging
        {
            get
            {
                return _enableSslDetailLogging;
            }
            set
            {
                _enableSslDetailLogging = value;
            }
        }

		/// <summary>
		/// 设置是否忽略证书验证, 忽略为TRUE, 反之为FALSE
		/// </summary>
		public static bool OverrideCertValidation { get; set; }

		/// <summary>
		/// 设置调试模式
		/// </summary>
		public static bool TraceEnabled { get; set; }

		/// <summary>
		/// 调试模式参数
		/// </summary>
		public static TraceFlags TraceFlags { get; set; }

		/// <summary>
		/// 连接超时
		/// </summary>
		public static int TimeOut
		{
			get { return _timeOut; }
			set { _timeOut = value; }
		}
    }
}
