/*
 * Entry point that passes the raw arguments to CommandLineController.ProcessArguments.
 */
namespace ProcessUsersCommandLine
{
    class Program
    {
        static void Main(string[] args)
        {
            CommandLineController.ProcessArguments(args);
        }
    }
}
