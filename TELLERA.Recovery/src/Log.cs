/*
 * Writes an HTML import log that later runs extend. Open either starts a new file from the branded
 * template, or reopens an existing file and positions the writer before its closing tags. It then
 * writes an anchored session header. Each mailbox is recorded as StartMailboxStatus, any
 * LogMailboxMessage calls, then EndMailboxStatus. Close writes a closing div plus the closing body
 * and html tags again. LogFileName must be set before Open.
 */
using System;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Web;
using TELLERA.Components.Utils;

namespace TELLERA.Recovery
{
	public class Log : IDisposable
	{
		const string _divClose = "</div>";
		const string _logClose = "  </body></html>";

		public Log()
		{
			RecoveryArchiveName = null;
		}

		public string LogFileName { get; set; }
		public string RecoveryArchiveName { private get; set; }

		/// <summary>
		/// Example: after Open on "import.html", this returns "import.html#" followed by the
		/// session's file-time number. Before any Open it returns just the file name.
		/// </summary>
		public string LastSessionUrl
		{
			get
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				builder.Append(LogFileName);
				if (!string.IsNullOrEmpty(_lastSessionRef))
				{
					builder.AppendFormat("#{0}", _lastSessionRef);
				}
				return builder.ToString();

			}
		}

		private StreamWriter _output;
		private bool _hasMessages;
		private int _userStyleNum = 1;
		private string _lastSessionRef = string.Empty;
		/// <summary>
		/// The template comes from the embedded LogTemplate resources under the key "template", and
		/// branding may replace it.
		/// </summary>
		private readonly ResourceManager _resources = new ResourceManager("TELLERA.Recovery.Resources.LogTemplate", Assembly.GetAssembly(typeof(Log)));
		private bool _isDisposed = false;

		private void InitLogFile()
		{
			string _template = _resources.GetString("template");
			Brander brander = Brander.getInstance();

			_template = brander.getBrandedText("BrandingText", "RecoveryWizard.Log.templateString", _template);

			_output.WriteLine(_template);
			if (RecoveryArchiveName != null)
				_output.WriteLine("<div>Recovery archive: {0}</div>", RecoveryArchiveName);
		}

		public void Open()
		{
			// OpenOrCreate keeps existing content. FileShare.Read lets other processes read the
			// log while it is being written.
			_output = new StreamWriter(File.Open(LogFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.Read));
			// A file at least as long as the closing-tag string counts as an earlier log, and
			// writing resumes that many characters before its end. A shorter or empty file is
			// written from the start with the template.
			if (_output.BaseStream.Length >= _logClose.Length)
			{
				_output.BaseStream.Seek(_logClose.Length * -1, SeekOrigin.End);
			}
			else
			{
				_output.BaseStream.Seek(0, SeekOrigin.Begin);
				InitLogFile();
			}

			// The file-time stamp doubles as the anchor name, giving each session its own link
			// target.
			_lastSessionRef = DateTime.Now.ToFileTime().ToString();
			_output.WriteLine("<div class=\"sessionHeader\"><a name=\"{1}\">Mailbox import started {0}</a></div>", DateTime.Now, _lastSessionRef);
		}

		public void StartMailboxStatus(string name, string id)
		{
			_output.WriteLine("<div class=\"user{0}\">", _userStyleNum);
			// Alternates the style class between user1 and user2 (1 → 2 → 1) for consecutive
			// mailboxes.
			_userStyleNum = 3 - _userStyleNum;
			_output.WriteLine("<div><strong>{1}</strong> ({0})", HttpUtility.HtmlEncode(name), HttpUtility.HtmlEncode(id));
			_hasMessages = false;
		}

		public void LogMailboxMessage(string message)
		{
			_hasMessages = true;
			_output.WriteLine("<div class=\"message\">{0}</div>", HttpUtility.HtmlEncode(message));
		}

		public void EndMailboxStatus(bool isOk, string statusText)
		{
			// If detail messages were written, the status goes in its own div; otherwise a span
			// keeps it on the name line.
			string statusTag = _hasMessages ? "div" : "span";
			_output.WriteLine("<{0} class=\"status{1}\">{2}</{0}>", statusTag, isOk ? "Ok" : "Failed", HttpUtility.HtmlEncode(statusText));
			// The two closing divs match the name div and the outer user div opened in
			// StartMailboxStatus.
			_output.WriteLine(_divClose);
			_output.WriteLine(_divClose);
		}

		public void FlushMailboxStatus()
		{
			_output.Flush();
		}

		public void Close()
		{
			_output.WriteLine(_divClose);
			_output.WriteLine(_logClose);
			_output.Close();
			_output = null;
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

			if (isDisposing)
			{
				// Dispose managed resources.
				if (_output != null)
				{
					// Disposing only closes the stream and writes no closing tags; Close is what
					// finishes the HTML.
					_output.Close();
					_output = null;
				}
			}

			_isDisposed = true;
		}

		~Log()
		{
			Dispose(false);
		}
	}
}
