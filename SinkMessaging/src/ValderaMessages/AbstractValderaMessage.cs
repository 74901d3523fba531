/*
 * Base for the VALDERA wire messages. createMessage turns a received RawMessage into the typed
 * message whose TYPE constant equals its MessageType. Each subclass turns itself back into a
 * RawMessage through toRawMessage. Every subclass TYPE must be a distinct compile-time constant,
 * because C# rejects duplicate case labels in the switch.
 */
using System;
namespace SinkMessaging.ValderaMessages
{
    public abstract class AbstractValderaMessage
    {
        /// <summary>
        /// An unknown type is written to the console, not the log, and yields null, so callers must
        /// check the result before using it.
        /// </summary>
        public static AbstractValderaMessage createMessage(RawMessage msg)
        {
            // Subclass constructors parse the payload and can throw. ConfigUpdateMessage, for
            // example, throws ArgumentException on a short payload, and the exception propagates
            // out of this method.
            switch(msg.MessageType)
            {
                case ConfigUpdateMessage.TYPE:
                    return new ConfigUpdateMessage(msg);
                case GreetingMessage.TYPE:
                    return new GreetingMessage(msg);
                case LogMessage.TYPE:
                    return new LogMessage(msg);
                case PingRequestMessage.TYPE:
                    return new PingRequestMessage(msg);
                case PingResponseMessage.TYPE:
                    return new PingResponseMessage(msg);
                case RewriteStateDataMessage.TYPE:
                    return new RewriteStateDataMessage(msg);
                case RewriteStateResponseMessage.TYPE:
                    return new RewriteStateResponseMessage(msg);
                case RewriteStateUpdateMessage.TYPE:
                    return new RewriteStateUpdateMessage(msg);
                case SinkInfoMessage.TYPE:
                    return new SinkInfoMessage(msg);
                case ValderaUnconnectedInfoMessage.TYPE:
                    return new ValderaUnconnectedInfoMessage(msg);
                case ReplicationStateDataMessage.TYPE:
                	return new ReplicationStateDataMessage(msg);
                case ReplicationStateUpdateMessage.TYPE:
                	return new ReplicationStateUpdateMessage(msg);
                case ReplicationStateResponseMessage.TYPE:
                	return new ReplicationStateResponseMessage(msg);
                case DiagnosticEmailMessage.TYPE:
                    return new DiagnosticEmailMessage(msg);
                case CustomerIdRequestMessage.TYPE:
                    return new CustomerIdRequestMessage(msg);
                case CustomerIdMessage.TYPE:
                    return new CustomerIdMessage(msg);
                default:
                    Console.WriteLine("AbstractValderaMessage.createMessage(): unrecognized message type {0}.",msg.MessageType);
                    return null;
            }
        }
        protected AbstractValderaMessage()
        {
        }
        public abstract RawMessage toRawMessage();
    }
}
