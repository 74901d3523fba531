/*
 * Console entry point that prints a banner line, then passes the unchanged arguments to
 * TELLERA.Customer.Capabilities.ExecuteCommand.
 */
using System;


namespace CommandLineCustomerCapabilities
{
    class Capabilities
    {
        [STAThread]
        static void Main(string[] args)
        {
            Console.WriteLine("CommandLineCustomerCapabilities");
            TELLERA.Customer.Capabilities.ExecuteCommand( args );
        }
    }
}
