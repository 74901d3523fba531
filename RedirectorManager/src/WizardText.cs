using System;

namespace RedirectorManager
{
	/// <summary>
	/// The texts of the wizard pages, looked up by action, page and item. {0} in a text is the
	/// action's name, {1} what the action does to a server.
	/// </summary>
	public class WizardText
	{
		private static readonly WizardText instance = new WizardText();

		private static readonly string[] actionNames = { "Install", "Uninstall", "Repair", "Upgrade", "Logging" };
		private static readonly string[] actionVerbs =
		{
			"install the Redirector Sink on", "uninstall the Redirector Sink from", "repair the Redirector Sink on",
			"upgrade the Redirector Sink on", "switch the Redirector Sink logging on or off on"
		};

		// One row per PAGE; item 0 of each row is the wizard's title.
		private static readonly string[][] pages =
		{
			new[] { "Redirector Sink {0} Wizard", "Welcome to the Redirector Sink {0} Wizard",
				"This wizard will {1} the Exchange servers you choose.\r\n\r\nClick Next to continue." },
			new[] { "Redirector Sink {0} Wizard", "Choose the servers", "Choose the servers to {1}.",
				"Available servers:", "Selected servers:" },
			new[] { "Redirector Sink {0} Wizard", "Restart services", "Choose whether the Exchange services are restarted.",
				"The Exchange services must be restarted before the Redirector Sink change takes effect.",
				"Check Restart Services to restart them on each server now; otherwise restart them later yourself." },
			new[] { "Redirector Sink {0} Wizard", "Confirm the restart", "The Exchange services will be restarted.",
				"Mail delivery on each chosen server stops while its services restart.",
				"Click Next to continue, or Back to change this choice." },
			new[] { "Redirector Sink {0} Wizard", "Confirm the actions", "This shows exactly what the wizard is going to do.",
				"The wizard will do the following:", "{0} on ", "Restart Services on " },
			new[] { "Redirector Sink {0} Wizard", "{0} in progress", "Please wait while the wizard works.",
				"The wizard is going to {1} the chosen servers." },
			new[] { "Redirector Sink {0} Wizard", "{0} complete", "The wizard has finished.",
				"What was done:", "Finish" }
		};

		public static WizardText getInstance()
		{
			return instance;
		}

		public string getText(int action, int page, int item)
		{
			// Pages built without an action (-1) show the texts without its name.
			string name = action >= 0 ? actionNames[action] : "";
			string verb = action >= 0 ? actionVerbs[action] : "change";
			return String.Format(pages[page][item], name, verb);
		}
	}
}
