/*
 * Supplies the MAPI versions of the mail-scan pieces: a fresh session config, its editor, and
 * three kinds of scan session built from the provider's Desc and ProviderManager.
 */
using System;
using TELLERA.Components.Synchronization;

namespace TELLERA.Components.Synchronization.MailScan.Exchange
{
	public class MapiMailScanProvider : MailScanProviderBase<MapiMailScanSessionConfig>
	{
		public override MapiMailScanSessionConfig CreateSessionConfig()
		{
			return new MapiMailScanSessionConfig();
		}

		public override MailScanSessionConfigEditor CreateSessionConfigEditor(IProviderManager providerManager, MailScanSessionConfigEditorMode mode, MapiMailScanSessionConfig config)
		{
			return new MapiMailScanSessionConfigEditor(providerManager, mode, config);
		}
			
		public override IMailScanSession<MailScanItem> StartMailScan(MapiMailScanSessionConfig config)
		{
			return new MapiMailScanSession(Desc, config, ProviderManager);
		}

		public override IMailScanSession<StubbedMessageItem> StartMarkedStubbedIdScan(MapiMailScanSessionConfig config)
		{
			// The stub scans overwrite these three settings on the caller's config object itself,
			// so that instance keeps them if it is later passed to StartMailScan.
			config.StartTimeUtc = DateTime.MaxValue;
			config.MaxIterations = 0;
			config.IncludeDeletedItemsFolder = true;
			return new MarkedIdsScanSession(Desc, config, ProviderManager);
		}

		public override IMailScanSession<StubbableMessageItem> StartStubbedMessageScan(
			MapiMailScanSessionConfig config)
		{
			// These are the same overrides as in the marked-ID scan.
			config.StartTimeUtc = DateTime.MaxValue;
			config.MaxIterations = 0;
			config.IncludeDeletedItemsFolder = true;
			return new StubbedMessagesScanSession(Desc, config, ProviderManager);
		}
	}
}
