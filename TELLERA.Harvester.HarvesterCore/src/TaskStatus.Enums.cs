/*
 * Status enums for mail scans. MailScanStatus starts at 1, so its default zero value matches no
 * named member, while ScanState and ScanCycle start at 0.
 */
namespace TELLERA.Harvester.HarvesterCore
{
	using TELLERA.Utils;

	#region TaskStatus Enumeration Definitions
	public enum MailScanStatus {
		NotStarted            = 1,
		Processing            = 2,
		CompletedWithErrors   = 3,
		Completed             = 4,
		Failure               = 5
	}

	public enum ScanState {
		Running            = 0,
		Finished           = 1,
		Interrupted        = 2,
		Aborted            = 3,
		ConnectionError    = 4
	}

	public enum ScanCycle {
		Stub        = 0,
		Spin        = 1
	}
	#endregion
}
