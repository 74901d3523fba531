/*
 * Defines a scheduled unit of work: the time it is due and the action Timer runs.
 */
using System;

namespace SinkMessaging
{
    public interface ITask
    {
        DateTime getRunAtTime();
        void runTask();
    }
}
