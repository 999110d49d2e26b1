// Stand-in for OpenNETCF's ConnectionManager: the phone's data connection. This machine reaches the
// network through its own network stack, so there is no link to dial and the connection is up.
using System;

namespace OpenNETCF.Net
{
    public enum ConnectionStatus
    {
        Disconnected,
        Connected
    }

    public enum ConnectionMode
    {
        Synchronous,
        Asynchronous
    }

    public class ConnectionManager
    {
        private ConnectionStatus status = ConnectionStatus.Connected;

#pragma warning disable 67
        // Never raised: with no link to dial, a connect cannot fail here.
        public event EventHandler ConnectionFailed;
#pragma warning restore 67
        public event EventHandler ConnectionStateChanged;

        public ConnectionStatus Status
        {
            get { return status; }
        }

        public void Connect(bool exclusive, ConnectionMode mode)
        {
            setStatus(ConnectionStatus.Connected);
        }

        public void RequestDisconnect()
        {
            setStatus(ConnectionStatus.Disconnected);
        }

        private void setStatus(ConnectionStatus value)
        {
            if (status == value)
                return;
            status = value;
            Console.WriteLine("ConnectionManager: " + status);
            EventHandler handler = ConnectionStateChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
