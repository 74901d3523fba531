/*
 * Prints the task's test value to the console, then waits for the user to press Enter before
 * reporting success.
 */
using TELLERA.Harvester;
using System;

namespace TELLERA.Harvester.HarvesterCore
{
    public class TestTask : TaskExecutor
    {
        public TestTask(TaskDesc desc, TaskContext context, ITaskStatus status) : base(desc, context, status) { }
        public override TaskStatus.CompletionStatus Run()
        {
            // The cast throws InvalidCastException when the descriptor's parameters are of any
            // other type.
            TestTaskParameters ps = (TestTaskParameters)Desc.Parameters;
            Console.WriteLine(ps.TestValue);
            Console.WriteLine("Press Enter to Continue");
            Console.ReadLine();
            return TaskStatus.CompletionStatus.Success;
        }
    }
}
