/*
 * Parses the tool's command line, picks one registered mailbox command processor and runs it
 * against all users, one mailbox ID, one primary SMTP address or the addresses listed in a file,
 * returning a process exit code. Processor types are registered in a static table keyed by their
 * lowercased attribute name. ParseArgs fills the instance fields (chosen command, run mode,
 * target, verbose flag) that StartCommandProcessing and ProcessCommandForOneOrMoreUsers then read.
 * The order is fixed: register, parse, then process, since each step relies on what the one before
 * it stored. Rejected arguments give the usage text and -1, and exceptions escaping the run give
 * -2.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using log4net;
using TELLERA.Components.Logging;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using TELLERA.Components;
using TELLERA.Components.Synchronization;

namespace ProcessUsersCommandLine
{
    /// <summary>
    /// Which users the chosen command runs against; Undefined remains when no target argument was
    /// given, and ProcessCommandForOneOrMoreUsers then prints an error and returns the failure
    /// code.
    /// </summary>
    internal enum RunMode
    {
        All,
        BySmtpEmailAddress,
        BySingleMailboxID,
        ByInputFile,
        Undefined
    };

    public class CommandLineController
    {
        private const string PROCESSUSERSCMD_LOGGING_ENTRY = "ProcessUsersCmd";

        /// <summary>
        /// Exit codes: -1 for rejected arguments or a help request, -2 for any exception reaching
        /// ProcessArguments, 0 when processing succeeded and 1 when it failed.
        /// </summary>
        private const int EXIT_CODE_USAGE = -1;
        private const int EXIT_CODE_UNKNOWN_ERROR = -2;
        private const int EXIT_CODE_SUCCESS = 0;
        private const int EXIT_CODE_FAILURE = 1;

        private bool m_verboseOutput;
        /// <summary>
        /// Empty means no positional mailbox ID has been seen yet, which is how ParseArgs rejects a
        /// second one.
        /// </summary>
        private string m_singleMailboxId = string.Empty;
        private string m_primarySMTPEmailAddress = string.Empty;
        private string m_inputFilePath = string.Empty;
        private RunMode m_mode = RunMode.Undefined;

        /// <summary>
        /// Set by ParseArgs once the first argument matches a registered name;
        /// StartCommandProcessing creates the processor from its type.
        /// </summary>
        private CommandInfo _commandInfo;

        /// <summary>
        /// Static table of registered commands keyed by lowercased name; PrintUsage lists its
        /// entries and ParseArgs looks commands up in it.
        /// </summary>
        private static readonly Dictionary<string, CommandInfo> Commands = new Dictionary<string, CommandInfo>();

        /// <summary>
        /// ArgumentException from parsing is printed and followed by the usage text, while any
        /// other exception, including those thrown during processing, is caught by the outer
        /// handler and becomes -2.
        /// </summary>
        public static int ProcessArguments(string[] args)
        {
            Console.WriteLine("ProcessUsersCmd Tool. Version " + TELLERA.Components.VersionStamp.thisVersion);
            Console.WriteLine("Copyright © DalroNex, Inc. All Rights Reserved.");
            Console.WriteLine();

            try
            {
                // Must run before parsing, because ParseArgs accepts only command names already
                // present in the table.
                RegisterCommands();

                CommandLineController controller = new CommandLineController();
                bool argsValid = false;

                try
                {
                    argsValid = controller.ParseArgs(args);
                }
                catch (ArgumentException e)
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine();
                }

                if (argsValid)
                {
                    return controller.StartCommandProcessing();
                }
                else
                {
                    PrintUsage();
                    return EXIT_CODE_USAGE;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Unexpected error: {0}", e);
                return EXIT_CODE_UNKNOWN_ERROR;
            }
        }

        private static void PrintUsage()
        {
            // One line per registered command is built here and spliced into the fixed help text
            // between the command description and the option list.
            StringBuilder commands = new StringBuilder();

            foreach (CommandInfo info in Commands.Values)
            {
                commands.AppendLine(string.Format("    {0}                             - {1}", info.Name, info.Description));
            }

            string usageMessage = string.Concat( "Usage: ProcessUsersCmd.exe {command} [-verbose] and [-all], [-primarySMTPAddress {userEmailAddress}], [-inputfile {path to the file}] or {exchange-mailbox-id} \n\n" +
                                                 "where:\n" +
                                                 "command                                     - command which will be executed for specified mailboxes or mailbox. Can be one of the followings:\n",
		                                         commands,
                                                 "-all                                        - ProcessArguments all users\n" +
                                                 "-primarySMTPAddress {the user smtp address} - User's primary smtp email address to be processed\n" +
                                                 "-inputfile {the path to the input file}     - The path to input file containing list of primary smtp email addresses to be processed\n" +
                                                 "{exchange-mailbox-id}                       - User's MailboxDN to be processed\n" +
                                                 "-verbose                                    - Enable verbose output\n\n" +
                                                 "Example: \n To apply command on all users                       > ProcessUsers {command} -all\n To process all users with verbose flag on           > ProcessUsers {command} -verbose -all \n To process single user by primary smtp address      > ProcessUsers {command} -primarySMTPAddress test_1@lab.com\n To process users based on input text file           > ProcessUsers {command} -verbose -inputfile \"C:\\input.txt\"\n To process single user by mailboxID                 > ProcessUsers {command}  \"/o=first organization/ou=first administrative group/cn=recipients/cn=test_1\"\n");


            Console.WriteLine(usageMessage);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        private static void RegisterCommands()
        {
            RegisterCommand(typeof(Commands.StubMigrateCommandProcessor));
            RegisterCommand(typeof(Commands.UnstubCommandProcessor));
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        private static void RegisterCommand(Type commandType)
        {
            // Only a CommandInfoAttribute declared directly on the type counts (inherit is false);
            // a type without one is skipped and can never be selected.
            CommandInfoAttribute attr = commandType.GetCustomAttributes(typeof(CommandInfoAttribute), false).FirstOrDefault() as CommandInfoAttribute;
            if (attr == null)
            {
                return;
            }

            CommandInfo info = new CommandInfo { Name = attr.Name, Description = attr.Description, CommandProcessorType = commandType};

            // Lowercasing the key lets ParseArgs match case-insensitively, e.g. "StubMigrate"
            // finds "stubmigrate"; two types whose names differ only in case would make Add throw,
            // which surfaces as exit code -2.
            Commands.Add(attr.Name.ToLower(), info);
        }

        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.String.StartsWith(System.String)")]
        private bool ParseArgs(string[] args)
        {
            if (args.Length < 1)
            {
                return false;
            }

            // the first param is the name of the command to execute
            string commandName = args[0].ToLower();

            if (false == Commands.ContainsKey(commandName))
            {
                return false;
            }

            _commandInfo = Commands[commandName];

            for (int i = 1; i < args.Length; ++i)
            {
                // An empty argument is rejected here, which also keeps the args[i][0] check below
                // from going out of range.
                if (args[i].Length == 0)
                {
                    return false;
                }
                else if (args[i][0] == '-')
                {
                    string arg = args[i].Substring(1);

                    // Options are matched as prefixes, so "-v" or "-verb" both set verbose; a lone
                    // "-" leaves an empty string, which every StartsWith accepts, so it also
                    // counts as verbose.
                    if ("verbose".StartsWith(arg, StringComparison.OrdinalIgnoreCase))
                    {
                        m_verboseOutput = true;
                    }
                    else if ("help".StartsWith(arg, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                    else if ("?".StartsWith(arg, StringComparison.OrdinalIgnoreCase))
                    {
                        return false;
                    }
                    else if ("all".Equals(arg, StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine("Are you sure you want to process all users? Y/N");

                        if("y".Equals(Console.ReadLine(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            m_mode = RunMode.All;
                            // Returning here stops the scan, so later arguments are never read: in
                            // "unstub -all -verbose" the -verbose flag is ignored, and only
                            // options placed before the target take effect.
                            return true;
                        }

                        return false;
                    }
                    else if ("primarySMTPAddress".Equals(arg, StringComparison.OrdinalIgnoreCase))
                    {
                        // The next argument is consumed as the value; a missing or whitespace-only
                        // value throws, and like -all this returns at once.
                        string userEmailAddress = i + 1 < args.Length ? args[++i] : string.Empty;
                        m_primarySMTPEmailAddress = userEmailAddress.Trim();

                        if (string.IsNullOrEmpty(m_primarySMTPEmailAddress))
                        {
                            throw new ArgumentException("You must provide the primary SMTP Address of a user mailbox to process.");
                        }

                        m_mode = RunMode.BySmtpEmailAddress;
                        return true;
                    }
                    else if ("inputfile".Equals(arg, StringComparison.OrdinalIgnoreCase))
                    {
                        // The path is taken as given, untrimmed, and must exist when parsing; the
                        // file is not read until processing.
                        m_inputFilePath = i + 1 < args.Length ? args[++i] : string.Empty;

                        if (string.IsNullOrEmpty(m_inputFilePath))
                        {
                            throw new ArgumentException("You must provide the path to the input file.");
                        }

                        if (false == File.Exists(m_inputFilePath))
                        {
                            throw new ArgumentException("Input file = " + m_inputFilePath + " cannot be found. Please check/provide a full file path");
                        }

                        m_mode = RunMode.ByInputFile;
                        return true;
                    }
                    else
                    {
                        throw new ArgumentException("Unknown command line argument: " + arg);
                    }
                }
                else if (string.IsNullOrEmpty(m_singleMailboxId))
                {
                    // Any argument not starting with '-' is taken as a mailbox ID, but unlike the
                    // options the loop continues, so a later -all, -primarySMTPAddress or
                    // -inputfile still overrides the mode.
                    m_singleMailboxId = args[i];

                    if (string.IsNullOrEmpty(m_singleMailboxId))
                    {
                        throw new ArgumentException("You must provide the Mailbox ID of a user mailbox to process.");
                    }

                    m_mode = RunMode.BySingleMailboxID;
                }
                else
                {
                    // A second positional argument is rejected rather than silently replacing the
                    // first.
                    throw new ArgumentException("Only one user's mail at a time can be processed. Two users listed: " + m_singleMailboxId + " and " + args[i]);
                }
            }

            // Reaching here without a target leaves the mode Undefined, e.g. "unstub -verbose"
            // returns true but processing then ends with exit code 1.
            return true;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope")]
        private int StartCommandProcessing()
        {
            InitializeLog4Net.InitializeFromRegistry(PROCESSUSERSCMD_LOGGING_ENTRY);
            InitializeLog4Net.Verbose = m_verboseOutput;

            // The type needs a public parameterless constructor and must implement
            // IMailboxCommandProcessor, otherwise the exception thrown below ends as exit code -2.
            IMailboxCommandProcessor processor = Activator.CreateInstance(_commandInfo.CommandProcessorType) as IMailboxCommandProcessor;
            if (processor == null)
            {
                throw new Exception("Can't instantiate command " + _commandInfo.Name);
            }

            try
            {
                processor.Init();

                return ProcessCommandForOneOrMoreUsers(processor);
            }
            finally
            {
                processor.Dispose();
            }
        }

        /// <summary>
        /// Dispatches on the run mode chosen by ParseArgs and turns the processor's bool result
        /// into exit code 0 or 1.
        /// </summary>
        private int ProcessCommandForOneOrMoreUsers(IMailboxCommandProcessor commandProcessor)
        {
            bool success = false;

            switch (m_mode)
            {
                case RunMode.All:
                    {
                        Console.WriteLine("\r\n--------------------------------------------------");
                        Console.WriteLine("     ProcessArguments all users");
                        Console.WriteLine("--------------------------------------------------\r\n");

                        success = commandProcessor.ProcessAllUsers();
                        break;
                    }
                case RunMode.BySingleMailboxID:
                    {
                        Console.WriteLine("\r\n--------------------------------------------------");
                        Console.WriteLine("     ProcessArguments single user by mailbox ID = " + m_singleMailboxId);
                        Console.WriteLine("--------------------------------------------------\r\n");

                        // The raw mailbox ID is passed through
                        // ExchangeProviderUtils.FormatSystemId before the processor sees it.
                        string userSystemID = ExchangeProviderUtils.FormatSystemId(m_singleMailboxId);
                        success = commandProcessor.ProcessUserBySystemID(userSystemID);
                        break;
                    }
                case RunMode.BySmtpEmailAddress:
                    {
                        Console.WriteLine("\r\n--------------------------------------------------");
                        Console.WriteLine("     ProcessArguments single user by primary smtp address = " + m_primarySMTPEmailAddress);
                        Console.WriteLine("--------------------------------------------------\r\n");

                        success = commandProcessor.ProcessUserBySMTPAddress(m_primarySMTPEmailAddress);
                        break;
                    }
                case RunMode.ByInputFile:
                    {
                        Console.WriteLine("\r\n--------------------------------------------------");
                        Console.WriteLine("     ProcessArguments users by input file = " + m_inputFilePath);
                        Console.WriteLine("--------------------------------------------------\r\n");

                        // Starts true, so a file with no usable lines counts as success.
                        bool allTasksSucceed = true;

                        using (StreamReader inputFile = new StreamReader(m_inputFilePath))
                        {
                            string userEmailAddress = string.Empty;
                            // Each failing address is reported and the loop carries on with the
                            // rest, so one failure doesn't stop the batch but makes the overall
                            // result false.
                            while ((userEmailAddress = inputFile.ReadLine()) != null )
                            {
                                // Only lines containing '@' are processed
                                if (0 <= userEmailAddress.IndexOf('@'))
                                {
                                    if (false == commandProcessor.ProcessUserBySMTPAddress(userEmailAddress.Trim()))
                                    {
                                        Console.WriteLine("Failed to process user with primary smtp email address: " + userEmailAddress.Trim());
                                        allTasksSucceed = false;
                                    }
                                }
                            }
                        }

                        success = allTasksSucceed;
                        break;
                    }
                default:
                    {
                        Console.WriteLine("ERROR: unknown process mode: " + m_mode.ToString() + ", unable to continue with the process operation. Please make sure you select proper option");
                        return EXIT_CODE_FAILURE;
                    }
            }

            // The hint about -Verbose is printed only when verbose output was not already
            // requested.
            if (false == success && false == m_verboseOutput)
            {
                Console.WriteLine("ERROR: There is an error. To find more information, please specify the -Verbose flag when running the process for the mailbox in question.");
            }

            return success ? EXIT_CODE_SUCCESS : EXIT_CODE_FAILURE;
        }
    }
}
