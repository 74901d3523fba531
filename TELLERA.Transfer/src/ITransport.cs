using System;

using TELLERA.Components.Replication;
namespace TELLERA.Transfer
{
    /// <summary>
    /// Transport interface to communicate with the Datacenter Server
    /// </summary>
    public interface ITransport : IDisposable
    {
        void Init(TransferParameters parameters);
        void Connect();
        void Disconnect();
        void Send(ReplicationFileSet rfs);
        bool IsConnected { get; }
    }
}
