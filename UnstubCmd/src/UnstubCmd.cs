/*
 * Parses command-line arguments into one unstub mode and passes the work to an Unstubber. Main
 * prints a banner, then ParseArgs fills the instance fields: mode, mailbox ID, SMTP address, input
 * path and the verbose flag. Run reads those fields, so ParseArgs must succeed first. Run sets up
 * logging and wraps RunUnstub in a disposable Unstubber. RunUnstub chooses a branch by mode and
 * turns the boolean outcome into an exit code. Argument errors print usage and return -1, and any
 * other exception returns -2.
 */
namespace UnstubCommandLine
{
    using TELLERA.Components;
    using TELLERA.Components.Logging;
    using TELLERA.Components.Synchronization;
    using TELLERA.Components.Utils;
    using TELLERA.Harvester.UnstubCore;
    using System;
    using System.IO;
    using System.Linq;

    internal class UnstubCmd
    {
        // Exit codes. Must not be used from a library.
        private const int EXIT_CODE_USAGE = -1;
        private const int EXIT_CODE_UNKNOWN_ERROR = -2;
        private const int EXIT_CODE_SUCCESS = 0;
        private const int EXIT_CODE_FAILURE = 1;

        private static readonly string UNSTUB_COMMAND_LOGGING_ENTRY = "UnstubCmd";
        private string m_singleMailboxId = string.Empty;
        private string m_primarySMTPEmailAddress = string.Empty;
        private string m_inputFilePath = string.Empty;
        private bool m_verboseOutput = false;
        /// <summary>
        /// The explicit Undefined initializer matters because Undefined is the last member, so the
        /// enum's default value would be All. If only -verbose is given, ParseArgs returns true but
        /// the mode stays Undefined, and RunUnstub then takes its unknown-mode branch.
        /// </summary>
        private RunMode m_mode = RunMode.Undefined;

        /// <returns> true - Success, false - Failure.</returns>
        private bool ParseArgs(string[] args)
        {
            // With no arguments, Main prints usage and returns the usage exit code.
            if (args.Length == 0)
            {
                return false;
            }

            for (int i = 0; i < args.Length; ++i)
            {
                // Rejecting an empty argument here also keeps the args[i][0] index below from
                // throwing.
                if (args[i].Length == 0)
                {
                    return false;
                }

                if (args[i][0] == '-')
                {
                    // Options are matched by prefix, so abbreviations such as -v or -verb set
                    // verbose and -h selects help. A bare "-" gives an empty option, which every
                    // StartsWith test accepts, so the verbose check, being first, claims it.
                    string option = args[i].Substring(1);
                    if ("verbose".StartsWith(option, StringComparison.OrdinalIgnoreCase))
                    {
                        m_verboseOutput = true;
                    }
                    else if ("help".StartsWith(option, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                    else if ("?".StartsWith(option, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                    else if ("all".Equals(option, StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine("Are you sure you want to unstub all users? Y/N");
                        // Any answer other than y or Y aborts with usage, including null when
                        // standard input has ended.
                        if ("y".Equals(Console.ReadLine(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            m_mode = RunMode.All;
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else if ("primarySMTPAddress".Equals(option, StringComparison.OrdinalIgnoreCase))
                    {
                        // Takes the next argument with ++i so the loop skips it. A missing value
                        // becomes empty and throws. The early return ignores later arguments, and
                        // it replaces a mailbox ID mode set by an earlier bare argument.
                        string rawStringInput = i + 1 < args.Length ? args[++i] : string.Empty;
                        m_primarySMTPEmailAddress = rawStringInput.Trim();
                        if (string.IsNullOrEmpty(m_primarySMTPEmailAddress))
                        {
                            throw new ArgumentException("You must provide the primary SMTP Address of a user mailbox to unstub.");
                        }
                        m_mode = RunMode.BySmtpEmailAddress;
                        return true;
                    }
                    else if ("inputfile".Equals(option, StringComparison.OrdinalIgnoreCase))
                    {
                        // The path is not trimmed, unlike the SMTP address. Its existence is
                        // checked here, but the file is only opened later in RunUnstub.
                        m_inputFilePath = i + 1 < args.Length ? args[++i] : string.Empty;
                        if (string.IsNullOrEmpty(m_inputFilePath))
                        {
                            throw new ArgumentException("You must provide the path to the input file.");
                        }

                        if (!File.Exists(m_inputFilePath))
                        {
                            throw new ArgumentException("Input file = " + m_inputFilePath + " cannot be found. Please check/provide a full file path");
                        }
                        m_mode = RunMode.ByInputFile;
                        return true;
                    }
                    else
                    {
                        // Main catches this ArgumentException, prints the message, then prints
                        // usage.
                        throw new ArgumentException("Unknown command line argument: " + option);
                    }
                }
                else if (string.IsNullOrEmpty(m_singleMailboxId))
                {
                    // record the name only if not already recorded. Users can only have one name
                    m_singleMailboxId = args[i];
                    if (string.IsNullOrEmpty(m_singleMailboxId))
                    {
                        throw new ArgumentException("You must provide the Mailbox ID of a user mailbox to unstub.");
                    }
                    // Parsing continues after a bare ID, so a later -all, -primarySMTPAddress or
                    // -inputfile overrides this mode. A second bare argument throws below.
                    m_mode = RunMode.BySingleMailboxID;
                }
                else
                {
                    throw new ArgumentException("Only one user's mail at a time can be unstubbed. Two users listed: " + m_singleMailboxId + " and " + args[i]);
                }
            }
            return true;
        }

        private static void PrintUsage()
        {
            string usage =
                "Usage: Unstub [-verbose] and [-all], [-primarySMTPAddress {userEmailAddress}], [-inputfile {path to the file}] or {exchange-mailbox-id} \n\n" +
                    "where:\n" +
                    "-all                                        - Unstubbed all users\n" +
                    "-primarySMTPAddress {the user smtp address} - User's primary smtp email address to be unstubbed\n" +
                    "-inputfile {the path to the input file}     - The path to input file containing list of primary smtp email addresses to be unstubbed\n" +
                    "{exchange-mailbox-id}                       - User's MailboxDN to be unstubbed\n" +
                    "-verbose                                    - Enable verbose output\n\n" +
                    "Example: \n" +
                    " To unstub all users                                > Unstub -all\n" +
                    " To unstub all users with verbose flag on           > Unstub -verbose -all \n" +
                    " To unstub single user by primary smtp address      > Unstub -primarySMTPAddress test_1@lab.example\n" +
                    " To unstub users based on input text file           > Unstub -verbose -inputfile \"C:\\input.txt\"\n" +
                    " To unstub single user by mailboxID                 > Unstub  \"/o=first organization/ou=first administrative group/cn=recipients/cn=test_1\"\n";

            Console.WriteLine(usage);
        }

        /// <summary>
        /// Command line to unstub user mailboxes.
        /// </summary>
        /// <param name="args">command-line args, per Main()</param>
        /// <returns> 0 - Success, 1 - Failure and -1 - wrong command line arguments.</returns>
        private static int Main(string[] args)
        {
            // Printed before parsing, so the banner also appears on usage errors.
            Console.WriteLine("Unstub User Tool. Version " + VersionStamp.thisVersion);
            Console.WriteLine(Brander.GetBrandCopyrightAnsi());
            Console.WriteLine();
            try
            {
                // the object that gets things done
                UnstubCmd cmd = new UnstubCmd();

                // grab form command line how we should run
                bool opsOK = false;
                // Only ArgumentException is caught here, so opsOK stays false and usage follows
                // the message. Other exceptions reach the outer catch.
                try
                {
                    opsOK = cmd.ParseArgs(args);
                }
                catch (ArgumentException ae)
                {
                    Console.WriteLine(ae.Message);
                    Console.WriteLine();
                }

                if (opsOK)
                {
                    // do the unstub operation
                    return cmd.Run();
                }
                else
                {
                    // We get here when there are incorrect arguments.  Print the standard usage statment.
                    PrintUsage();
                    return EXIT_CODE_USAGE;
                }
            }
            catch (Exception err)
            {
                // The outer catch also covers exceptions thrown from Run, such as input file read
                // errors, and prints the full exception.
                Console.WriteLine("Unexpected error: {0}", err);
                return EXIT_CODE_UNKNOWN_ERROR;
            }
        }

        /// <returns> 0 - Success, 1 - Failure.</returns>
        private int Run()
        {
            // Initialize logging sub-system from the registry
            InitializeLog4Net.InitializeFromRegistry(UNSTUB_COMMAND_LOGGING_ENTRY);
            // Set after registry initialization so the command-line flag controls verbose output
            // for this run.
            InitializeLog4Net.Verbose = m_verboseOutput;

            // The using block disposes the Unstubber even if RunUnstub throws, and the exit code
            // passes straight through.
            using (Unstubber stubber = new Unstubber())
            {
                return RunUnstub(stubber);
            }
        }

        private int RunUnstub(Unstubber stubber)
        {
            bool unStubbed = false;

            if (m_mode == RunMode.All)
            {
                Console.WriteLine("\r\n--------------------------------------------------");
                Console.WriteLine("     Unstub all users");
                Console.WriteLine("--------------------------------------------------\r\n");

                unStubbed = stubber.UnstubAllUsers();
            }
            else if (m_mode == RunMode.BySingleMailboxID)
            {
                Console.WriteLine("\r\n--------------------------------------------------");
                Console.WriteLine("     Unstub single user by mailbox ID = " + m_singleMailboxId);
                Console.WriteLine("--------------------------------------------------\r\n");
                // The raw mailbox ID is formatted by ExchangeProviderUtils before being passed as
                // a system ID.
                string systemId = ExchangeProviderUtils.FormatSystemId(m_singleMailboxId);
                unStubbed = stubber.UnstubUserBySystemID(systemId);
            }
            else if (m_mode == RunMode.BySmtpEmailAddress)
            {
                Console.WriteLine("\r\n--------------------------------------------------");
                Console.WriteLine("     Unstub single user by primary smtp address = " + m_primarySMTPEmailAddress);
                Console.WriteLine("--------------------------------------------------\r\n");

                unStubbed = stubber.UnstubUserBySMTPAddress(m_primarySMTPEmailAddress);
            }
            else if (m_mode == RunMode.ByInputFile)
            {
                Console.WriteLine("\r\n--------------------------------------------------");
                Console.WriteLine("     Unstub users by input file = " + m_inputFilePath);
                Console.WriteLine("--------------------------------------------------\r\n");

                // Open the input text file containing the user list
                bool allUnStubbed = true;
                // Lines are read one at a time, so processing does not depend on file size.
                using (StreamReader strInput = new StreamReader(m_inputFilePath))
                {
                    string line = string.Empty;
                    // Read all lines from the user list file
                    while ((line = strInput.ReadLine()) != null)
                    {
                        // check if the line contains a possible email address
                        if (line.IndexOf('@') >= 0)
                        {
                            if (!stubber.UnstubUserBySMTPAddress(line.Trim()))
                            {
                                Console.WriteLine("Failed to unstub user with primary smtp email address: " + line.Trim());
                                allUnStubbed = false;
                            }
                        }
                    }
                }
                unStubbed = allUnStubbed;
            }
            else
            {
                Console.WriteLine("ERROR: unknown unstub mode: " + m_mode.ToString() + ", unable to continue with the Unstub operation. Please make sure you select proper option");
                return EXIT_CODE_FAILURE;
            }

            // This hint points to -verbose only when it was not already given, because verbose
            // output carries the details.
            if (!unStubbed && !m_verboseOutput)
            {
                Console.WriteLine("ERROR: There is an error to the unstub process. To find more information, please specify the -Verbose flag when running the unstub for the mailbox in question.");
            }

            if (!unStubbed)
            {
                return EXIT_CODE_FAILURE;
            }

            return EXIT_CODE_SUCCESS;
        }
    }

    /// <summary>
    /// Values follow declaration order starting at 0, so All is the default value, not Undefined.
    /// </summary>
    enum RunMode
    {
        All,
        BySmtpEmailAddress,
        BySingleMailboxID,
        ByInputFile,
        Undefined
    }
}
