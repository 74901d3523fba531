using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace TELLERA.Datacenter.Legacy.RecoveryService
{
		[GeneratedCode("System.Web.Services", "4.0.30319.18408")]
	[DebuggerStepThrough]
	[DesignerCategory("code")]
	[WebServiceBinding(Name = "RecoveryArchiveServiceBinding", Namespace = "http://dalronex.com/wsdl/RecoveryService")]
	[SoapInclude(typeof(RecoveryArchive))]
	[SoapInclude(typeof(RecoveryArchive2))]
	public class RecoveryService : SoapHttpClientProtocol
	{
		private SendOrPostCallback listAvailableArchivesOperationCompleted;

		private SendOrPostCallback listAvailableIndexFilesOperationCompleted;

		private SendOrPostCallback listAvailableIndexFiles2OperationCompleted;

		private SendOrPostCallback listAvailableIndexFiles3OperationCompleted;

		private bool useDefaultCredentialsSetExplicitly;

		public new string Url
		{
			get
			{
				return base.Url;
			}
			set
			{
				if (IsLocalFileSystemWebService(base.Url) && !useDefaultCredentialsSetExplicitly && !IsLocalFileSystemWebService(value))
				{
					base.UseDefaultCredentials = false;
				}
				base.Url = value;
			}
		}

		public new bool UseDefaultCredentials
		{
			get
			{
				return base.UseDefaultCredentials;
			}
			set
			{
				base.UseDefaultCredentials = value;
				useDefaultCredentialsSetExplicitly = true;
			}
		}

		public event listAvailableArchivesCompletedEventHandler listAvailableArchivesCompleted;

		public event listAvailableIndexFilesCompletedEventHandler listAvailableIndexFilesCompleted;

		public event listAvailableIndexFiles2CompletedEventHandler listAvailableIndexFiles2Completed;

		public event listAvailableIndexFiles3CompletedEventHandler listAvailableIndexFiles3Completed;

		public RecoveryService()
		{
			Url = TELLERA.Datacenter.Properties.Settings.Default.tellera_datacenter_AuthService_AuthService;
			if (IsLocalFileSystemWebService(Url))
			{
				UseDefaultCredentials = true;
				useDefaultCredentialsSetExplicitly = false;
			}
			else
			{
				useDefaultCredentialsSetExplicitly = true;
			}
		}

		internal RecoveryService(string Url)
		{
			this.Url = Url;
		}

		public virtual void Disconnect()
		{
			base.ConnectionGroupName = DateTime.Now.Ticks.ToString();
		}

		protected override WebRequest GetWebRequest(Uri uri)
		{
			HttpWebRequest obj = (HttpWebRequest)base.GetWebRequest(uri);
			obj.KeepAlive = false;
			if (obj.Proxy != null)
			{
				obj.Proxy.Credentials = CredentialCache.DefaultCredentials;
			}
			obj.Timeout = 1800000;
			return obj;
		}

		[SoapRpcMethod("", RequestNamespace = "http://dalronex.com/wsdl/RecoveryService", ResponseNamespace = "http://dalronex.com/wsdl/RecoveryService")]
		[return: SoapElement("result")]
		public RecoveryArchive[] listAvailableArchives(int int_1)
		{
			object[] array = Invoke("listAvailableArchives", new object[1] { int_1 });
			return (RecoveryArchive[])array[0];
		}

		public void listAvailableArchivesAsync(int int_1)
		{
			listAvailableArchivesAsync(int_1, null);
		}

		public void listAvailableArchivesAsync(int int_1, object userState)
		{
			if (listAvailableArchivesOperationCompleted == null)
			{
				listAvailableArchivesOperationCompleted = OnlistAvailableArchivesOperationCompleted;
			}
			InvokeAsync("listAvailableArchives", new object[1] { int_1 }, listAvailableArchivesOperationCompleted, userState);
		}

		private void OnlistAvailableArchivesOperationCompleted(object arg)
		{
			if (this.listAvailableArchivesCompleted != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.listAvailableArchivesCompleted(this, new listAvailableArchivesCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapRpcMethod("", RequestNamespace = "http://dalronex.com/wsdl/RecoveryService", ResponseNamespace = "http://dalronex.com/wsdl/RecoveryService")]
		[return: SoapElement("result")]
		public RecoveryArchive[] listAvailableIndexFiles(int int_1)
		{
			object[] array = Invoke("listAvailableIndexFiles", new object[1] { int_1 });
			return (RecoveryArchive[])array[0];
		}

		public void listAvailableIndexFilesAsync(int int_1)
		{
			listAvailableIndexFilesAsync(int_1, null);
		}

		public void listAvailableIndexFilesAsync(int int_1, object userState)
		{
			if (listAvailableIndexFilesOperationCompleted == null)
			{
				listAvailableIndexFilesOperationCompleted = OnlistAvailableIndexFilesOperationCompleted;
			}
			InvokeAsync("listAvailableIndexFiles", new object[1] { int_1 }, listAvailableIndexFilesOperationCompleted, userState);
		}

		private void OnlistAvailableIndexFilesOperationCompleted(object arg)
		{
			if (this.listAvailableIndexFilesCompleted != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.listAvailableIndexFilesCompleted(this, new listAvailableIndexFilesCompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapRpcMethod("", RequestNamespace = "http://dalronex.com/wsdl/RecoveryService", ResponseNamespace = "http://dalronex.com/wsdl/RecoveryService")]
		[return: SoapElement("result")]
		public RecoveryArchive[] listAvailableIndexFiles2(string String_1, string String_2, string String_3)
		{
			object[] array = Invoke("listAvailableIndexFiles2", new object[3] { String_1, String_2, String_3 });
			return (RecoveryArchive[])array[0];
		}

		public void listAvailableIndexFiles2Async(string String_1, string String_2, string String_3)
		{
			listAvailableIndexFiles2Async(String_1, String_2, String_3, null);
		}

		public void listAvailableIndexFiles2Async(string String_1, string String_2, string String_3, object userState)
		{
			if (listAvailableIndexFiles2OperationCompleted == null)
			{
				listAvailableIndexFiles2OperationCompleted = OnlistAvailableIndexFiles2OperationCompleted;
			}
			InvokeAsync("listAvailableIndexFiles2", new object[3] { String_1, String_2, String_3 }, listAvailableIndexFiles2OperationCompleted, userState);
		}

		private void OnlistAvailableIndexFiles2OperationCompleted(object arg)
		{
			if (this.listAvailableIndexFiles2Completed != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.listAvailableIndexFiles2Completed(this, new listAvailableIndexFiles2CompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		[SoapRpcMethod("", RequestNamespace = "http://dalronex.com/wsdl/RecoveryService", ResponseNamespace = "http://dalronex.com/wsdl/RecoveryService")]
		[return: SoapElement("result")]
		public RecoveryArchive2[] listAvailableIndexFiles3(string String_1, string String_2, string String_3)
		{
			object[] array = Invoke("listAvailableIndexFiles3", new object[3] { String_1, String_2, String_3 });
			return (RecoveryArchive2[])array[0];
		}

		public void listAvailableIndexFiles3Async(string String_1, string String_2, string String_3)
		{
			listAvailableIndexFiles3Async(String_1, String_2, String_3, null);
		}

		public void listAvailableIndexFiles3Async(string String_1, string String_2, string String_3, object userState)
		{
			if (listAvailableIndexFiles3OperationCompleted == null)
			{
				listAvailableIndexFiles3OperationCompleted = OnlistAvailableIndexFiles3OperationCompleted;
			}
			InvokeAsync("listAvailableIndexFiles3", new object[3] { String_1, String_2, String_3 }, listAvailableIndexFiles3OperationCompleted, userState);
		}

		private void OnlistAvailableIndexFiles3OperationCompleted(object arg)
		{
			if (this.listAvailableIndexFiles3Completed != null)
			{
				InvokeCompletedEventArgs invokeCompletedEventArgs = (InvokeCompletedEventArgs)arg;
				this.listAvailableIndexFiles3Completed(this, new listAvailableIndexFiles3CompletedEventArgs(invokeCompletedEventArgs.Results, invokeCompletedEventArgs.Error, invokeCompletedEventArgs.Cancelled, invokeCompletedEventArgs.UserState));
			}
		}

		public new void CancelAsync(object userState)
		{
			base.CancelAsync(userState);
		}

		private bool IsLocalFileSystemWebService(string url)
		{
			if (url == null || url == string.Empty)
			{
				return false;
			}
			Uri uri = new Uri(url);
			if (uri.Port >= 1024 && string.Compare(uri.Host, "localHost", StringComparison.OrdinalIgnoreCase) == 0)
			{
				return true;
			}
			return false;
		}
	}
}
