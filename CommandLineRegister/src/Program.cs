/*
 * Registers a named host with an address and port through the shared registration service, using
 * five command-line arguments. Main creates an instance and calls parseArgs to fill its fields. It
 * calls go only if parsing succeeded; go sends the stored fields and prints a message chosen by
 * the returned status code. Any exception escaping these steps is printed to the console rather
 * than rethrown.
 */
using System;
using TELLERA.Datacenter;
using TELLERA.Datacenter.Legacy;
using TELLERA.Datacenter.Services.Registration;
using RegistrationService = TELLERA.Datacenter.Legacy.RegistrationService;

/*
 * Program to parse command arguments and use Services manager to register useps object
 * Args: username, password, valderaName, valderaAddr, valderaPort
 */

namespace CommandLineRegister
{
    public class CommandLineRegister
    {
        /// <summary>
        /// Set only by parseArgs and read by go, so calling go without a successful parse sends
        /// null strings and port 0.
        /// </summary>
        private string m_username, m_password, m_name, m_address;
        private int m_port;

        public CommandLineRegister()
        {

        }

        public void go()
        {
            IRegistrationService svc = ServicesManager.GetInstance().Registration;

            RegistrationService.RegisterValderaResp resp = svc.registerValdera(m_username,
                    m_password, m_name, m_address, m_port);

            // The status arrives as an int, so each enum member is cast for comparison; Failure
            // and any unlisted value share the generic error message.
            switch (resp.status)
            {
                case (int) RegistrationService.RegistrationStatusCodes.Success:
                    Console.WriteLine("SUCCESS!");
                    Console.WriteLine("Registration key: {0}", resp.registrationKey);
                    break;
                case (int) RegistrationService.RegistrationStatusCodes.ServerRefusedLogin:
                    Console.WriteLine("Registration failed: could not login.");
                    break;
                case (int) RegistrationService.RegistrationStatusCodes.DuplicateName:
                    Console.WriteLine("There is already a registered VALDERA with that name.");
                    break;
                case (int) RegistrationService.RegistrationStatusCodes.DuplicateAddress:
                    Console.WriteLine("There is already a registered VALDERA with that address & port.");
                    break;
                case (int) RegistrationService.RegistrationStatusCodes.Failure:
                default:
                    Console.WriteLine("Unknown error from backend.  Registration did not succeed.");
                    break;
            }
        }

        public bool parseArgs(string[] args)
        {
            bool success = false;
            //watch out for one based or zero based index

            if (args != null && args.Length == 5)
            {
                m_username = args[0];
                m_password = args[1];
                m_name = args[2];
                m_address = args[3];

                try
                {
                    // A non-numeric or overflowing value such as "80x" throws here. The first four
                    // fields stay assigned, but false is returned, so usage is printed after the
                    // error.
                    m_port = int.Parse(args[4]);
                    success = true;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Couldn't parse value of port argument: '{0}': {1}",
                            args[4], e);
                }
            }

            return success;
        }

        public static void printUsage()
        {
            Console.WriteLine("Usage: CommandLineRegister {username} {password} {valderaName} {valderaAddress} {valderaPort}");
        }

        [STAThread]
        public static void Main(string[] args)
        {
            // Also catches failures thrown by the service lookup or registration call inside go.
            try
            {
                CommandLineRegister pgm = new CommandLineRegister();

                if (!pgm.parseArgs(args))
                {
                    printUsage();
                }
                else
                {
                    pgm.go();
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception in main: {0}", e);
            }
        }
    }
}
