/*
 * Declares callback signatures for a client connecting, disconnecting with an error text, and
 * delivering one raw message.
 */
using System.Net.Sockets;


namespace MessageServer
{
    public delegate bool ClientConnectedEventHandler(MessageClient client);
    public delegate void ClientDisconnectedEventHandler(MessageClient client, string error);
    public delegate void MessageReceivedEventHandler(MessageClient client, SinkMessaging.RawMessage msg);
}
