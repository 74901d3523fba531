namespace TELLERA.CapturePolicySearch
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using log4net;
    using TELLERA.Powershell;
    using TELLERA.Powershell.Exchange;

    /// <summary>
    /// Reads the Exchange servers and journal rules of the organisation through Exchange PowerShell
    /// and writes the users they journal to a CapturePolicy data file.
    /// </summary>
    public class ExchangeCapturePolicySearch : CapturePolicySearch
    {
        private readonly ILog m_logger = LogManager.GetLogger(typeof(ExchangeCapturePolicySearch));

        public ExchangeEnvironment Environment { get; private set; }

        public EnvelopeJournalingData JournalingData { get; private set; }

        public override void SearchAllUsers()
        {
            var executor = new CmdletExecutor();
            JournalingData = new EnvelopeJournalingData();
            using (RunspacePool pool = ExchangeRunspacePoolCreator.CreateRunspacePoolUsingKerberos(System.Environment.MachineName))
            {
                pool.Open();
                ExchangeVersions versions = ExchangeVersions.None;
                foreach (dynamic server in executor.ExecuteCmdlet(pool, "Get-ExchangeServer"))
                {
                    versions |= ToExchangeVersion(MajorVersion((string)Convert.ToString(server.AdminDisplayVersion)));
                }
                Environment = ToEnvironment(versions);
                m_logger.Info("Exchange environment: " + Environment);
                WorkCanceler.ThrowIfCancellationRequested("CapturePolicy search cancelled after reading the Exchange servers.");

                if (Environment != ExchangeEnvironment.Exchange2003Only)
                {
                    foreach (dynamic rule in executor.ExecuteCmdlet(pool, "Get-JournalRule"))
                    {
                        JournalRuleScope scope;
                        Enum.TryParse((string)Convert.ToString(rule.Scope), true, out scope);
                        var journalRule = new ExchangeJournalRule
                        {
                            Name = Convert.ToString(rule.Name),
                            Recipient = Convert.ToString(rule.Recipient),
                            Enabled = Convert.ToBoolean(rule.Enabled),
                            Scope = scope,
                            JournalRuleExchangeVersion = MajorVersion((string)Convert.ToString(rule.ExchangeVersion)) < 14
                                ? JournalRuleExchangeVersion.Exchange2007or2010 : JournalRuleExchangeVersion.Exchange2010or2013,
                        };
                        if (journalRule.Enabled && JournalingData.AddJournalRule(journalRule) && !journalRule.EnabledForAllUsers)
                        {
                            CapturePolicySet.Add(journalRule.Recipient.Trim().ToLowerInvariant());
                        }
                    }
                }
                JournalingData.ResolveJournalRulesWithEnabledForAllUsers(Environment, versions);
            }
        }

        public override bool WriteUsersToFile()
        {
            Directory.CreateDirectory(Parameters.OutputDirectory);
            string stamp = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff");
            string temp = Path.Combine(Parameters.OutputDirectory, string.Format(CAPTURE_POLICY_DATA_FILENAME_TEMP, stamp));
            using (var writer = new StreamWriter(temp))
            {
                writer.WriteLine("Environment=" + Environment);
                writer.WriteLine("EnvelopeJournalingForAllUsers=" + (JournalingData.IsEnvelopeJournalingEnabledForAllUsers ? "true" : "false"));
                foreach (string address in CapturePolicySet)
                {
                    writer.WriteLine(address);
                }
            }
            string file = Path.Combine(Parameters.OutputDirectory, string.Format(CAPTURE_POLICY_DATA_FILENAME, stamp));
            File.Move(temp, file);
            m_logger.Info("Wrote CapturePolicy data file: " + file);
            return true;
        }

        /// <summary>
        /// The major version of "Version 15.1 (Build 2507.6)" or "0.1 (8.0.535.0)": the first number
        /// after "(" when there is one, else the first number.
        /// </summary>
        private static int MajorVersion(string version)
        {
            string text = version ?? string.Empty;
            int open = text.IndexOf('(');
            text = open >= 0 && !text.StartsWith("Version", StringComparison.OrdinalIgnoreCase) ? text.Substring(open + 1) : text;
            string digits = new string(text.SkipWhile(c => !char.IsDigit(c)).TakeWhile(char.IsDigit).ToArray());
            return digits.Length == 0 ? 0 : int.Parse(digits);
        }

        private static ExchangeVersions ToExchangeVersion(int major)
        {
            return major >= 15 ? ExchangeVersions.Exchange2013 : major == 14 ? ExchangeVersions.Exchange2010
                : major == 8 ? ExchangeVersions.Exchange2007 : major == 6 ? ExchangeVersions.Exchange2003 : ExchangeVersions.None;
        }

        private static ExchangeEnvironment ToEnvironment(ExchangeVersions versions)
        {
            if (ExchangeVersionInEnvironment.IsEnvironmentExchangeMixedWithExchange2003(versions))
                return ExchangeEnvironment.MixedExchangeEnvironmentWithExchange2003;
            if (ExchangeVersionInEnvironment.IsEnvironmentExchangeMixedWithExchange2007AndAboveOnly(versions))
                return ExchangeEnvironment.MixedExchangeEnvironmentWithExchange2007AndAboveOnly;
            if (ExchangeVersionInEnvironment.IsEnvironmentExchangeMixedWithExchange2010AndAboveOnly(versions))
                return ExchangeEnvironment.MixedExchangeEnvironmentWithExchange2010AndAboveOnly;
            if (versions == ExchangeVersions.Exchange2003)
                return ExchangeEnvironment.Exchange2003Only;
            if (versions == ExchangeVersions.Exchange2007)
                return ExchangeEnvironment.Exchange2007Only;
            return versions == ExchangeVersions.Exchange2010 ? ExchangeEnvironment.Exchange2010Only : ExchangeEnvironment.Exchange2013Only;
        }
    }
}
