using System;
using System.IO;
using System.Reflection;

namespace Backend.Tests
{
    /// <summary>Starts a program of bin/ the way its user does, through its own Main, and returns what it printed.</summary>
    public static class ProgramRunner
    {
        private static readonly object s_consoleLock = new object();

        public static string RunMain(string assemblyName, params string[] args)
        {
            Assembly program = Assembly.Load(assemblyName);
            MethodInfo main = program.EntryPoint;
            lock (s_consoleLock)
            {
                TextWriter original = Console.Out;
                StringWriter output = new StringWriter();
                Console.SetOut(output);
                try
                {
                    main.Invoke(null, main.GetParameters().Length == 0 ? null : new object[] { args });
                }
                finally
                {
                    Console.SetOut(original);
                }
                return output.ToString();
            }
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "backend-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
