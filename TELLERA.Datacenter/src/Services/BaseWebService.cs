/*
 * Wraps a generated SOAP client proxy and sets its endpoint at construction from the configured
 * base URL plus a relative path. Disposing first moves the proxy to a new connection group and
 * then disposes it, while the finalizer only marks the object as disposed.
 */
using System;
using System.Web.Services.Protocols;

namespace TELLERA.Datacenter.Services
{
    public abstract class BaseWebService<TWebService> : ITelleraWebService, IDisposable where TWebService : SoapHttpClientProtocol
    {
        protected const string DefaultTelleraWebservicesUrl = "https://webservices.example/tellera";
        private bool m_isDisposed;
        protected TWebService WebServiceObject { get; private set; }

        public Uri WebServiceFullURL
        {
            get
            {
                return new Uri(WebServiceObject.Url);
            }
            set
            {
                WebServiceObject.Url = value.ToString();
            }
        }

        protected string WebServiceRelativePath { get; private set; }

        protected BaseWebService(TWebService webserviceObject, string relativePath, IServicesConfiguration config)
        {
            WebServiceObject = webserviceObject;
            WebServiceRelativePath = relativePath;
            WebServiceFullURL = new Uri(config.WebServicesBaseURL.ToString().TrimEnd('/') + relativePath);
        }

        public void Disconnect()
        {
            if (WebServiceObject != null)
            {
                // A new name built from the current ticks puts later requests in a fresh
                // connection group, so they do not reuse earlier pooled connections.
                WebServiceObject.ConnectionGroupName = DateTime.Now.Ticks.ToString();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposing)
        {
            if (m_isDisposed) return;

            // The finalizer passes false, so the managed proxy is left alone on that path.
            if (isDisposing && WebServiceObject != null)
            {
                Disconnect();
                WebServiceObject.Dispose();
            }

            m_isDisposed = true;
        }

        ~BaseWebService()
        {
            Dispose(false);
        }
    }
}
