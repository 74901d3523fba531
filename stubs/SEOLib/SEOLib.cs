// Stand-in for SEOLib, the interop assembly of the SMTP server's event-binding COM objects
// (Event.Util, Event.Manager). Only the interfaces that 018 reaches are declared; the objects
// themselves are COM classes made through their ProgIDs, which Mono does not create.
namespace SEOLib
{
    public interface IEventUtil
    {
        string GetIndexedGUID(string guid, int index);
    }

    public interface IEventManager
    {
        IEventSourceTypes SourceTypes { get; }
    }

    public interface IEventSourceTypes
    {
        IEventSourceType Item(ref object id);
    }

    public interface IEventSourceType
    {
        IEventSources Sources { get; }
    }

    public interface IEventSources
    {
        IEventSource Item(ref object id);
    }

    public interface IEventSource
    {
        IEventBindingManager GetBindingManager();
    }

    public interface IEventBindingManager
    {
        IEventBindings Bindings { get; }
    }

    public interface IEventBindings
    {
        object this[string eventType] { get; }
    }
}
