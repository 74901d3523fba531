/*
 * Marks a processor type with the command name and description under which it is registered.
 */
using System;


namespace ProcessUsersCommandLine
{
    public class CommandInfoAttribute : Attribute
    {
        public string Name { get; set; }

        public string Description { get; set; }
    }
}
