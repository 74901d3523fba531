/*
 * Runs an AuthServer from the console: it starts the server, waits until a line reading "q" is
 * entered, then stops the server and prints any exception StopServer throws.
 */
using TELLERA.AuthController.AuthCore;

namespace TELLERA.AuthController.AuthCommandline
{
    class AuthCommandLine
    {
        [System.STAThread]
        static void Main(string[] args)
        {
            var server = new AuthServer();
            server.StartServer();

            System.Console.WriteLine("Started command-line AuthController.  Press q to quit.");
            string input;
            // The whole line must equal "q" exactly, so "Q" or "q " keeps the server running.
            do
            {
                // wait for quit
                input = System.Console.ReadLine();
            }
            while (input.Equals("q") != true);

            System.Console.WriteLine("Shutting down AuthController...");

            try
            {
                server.StopServer();
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine("Exception in server.StopServer(): {0}", ex);
            }
        }
    }
}
