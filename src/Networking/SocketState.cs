/*
 * Holds one connection's socket and a 1024-byte receive buffer, allocated anew for each instance.
 */
using System.Net.Sockets;
using Automation.Common;

namespace Networking
{
    class SocketState
    {
        // Client  socket.
        public Socket WorkSocket = null;

        // Receive buffer.
        public byte[] ReceiveBuffer;

        public SocketState()
        {
            ReceiveBuffer = new byte[1024];
        }
    }
}
