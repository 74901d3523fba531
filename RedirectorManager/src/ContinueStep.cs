namespace RedirectorManager
{
	/// <summary>
	/// The pages of the wizard.  These also correspond to the page num 
	/// used to look up the wizard text.
	/// </summary>
	public enum PAGE
	{
		/// <summary>
		/// Each value is also the page key to WizardText.getText, so renumbering changes which
		/// texts a page shows.
		/// </summary>
		WELCOME = 0,
		CHOOSE_SERVERS = 1,
		RESTART_SERVICES = 2,
		RESTART_SERVICES_CONFIRM = 3,
		CONFIRM_ACTIONS = 4,
		PROGRESS = 5,
		SUMMARY = 6
	}

	/// <summary>
	/// List all the actions that are allowed in this wizard.
	/// </summary>
	public enum ACTION
	{
		/// <summary>
		/// Cast to int, the first key to WizardText.getText; pages use -1 when no action was given.
		/// </summary>
		INSTALL = 0,
		UNINSTALL = 1,
		REPAIR = 2,
		UPGRADE = 3,
		SINK_DEBUGGING = 4
	}

	// Delegate that lets us know of actions being processed. 
	public delegate void ActionCallback(GenericProgress action);
}
