/*
 * Registry entry pairing a command's name and description with the processor type to create.
 */
using System;


namespace ProcessUsersCommandLine
{
    public class CommandInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public Type CommandProcessorType { get; set; }
    }
}
