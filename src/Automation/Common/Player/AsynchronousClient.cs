using System;
using System.IO;
using System.Threading;
using System.ComponentModel;
using System.Runtime.InteropServices;

using Automation.Common;
using Automation.Common.Configuration;

using System.Net.Sockets;
using System.Net;
using System.Text;

namespace Automation.Common.Player
{
    /// <summary>
    /// State object for reading client data asynchronously
    /// </summary>
    [LicenseProvider(typeof(global::Licensing.LicenseKeyProvider))]
    public class StateObject
    {
        // Size of receive buffer.
        public const int BufferSize = 256;
        // Client  socket.
        public Socket workSocket = null;
        // Receive buffer.
        public byte[] buffer = null;
        // Received data string.
        public StringBuilder sb = null;
        // Decodes the received bytes as UTF-8 across reads.
        public Decoder decoder = Encoding.UTF8.GetDecoder();

        static StateObject()
        {
            LicenseManager.Validate(typeof(StateObject));
        }

        public StateObject()
        {
            workSocket = null;
            buffer = new byte[BufferSize];
            sb = new StringBuilder();
        }
    }

    [LicenseProvider(typeof(global::Licensing.LicenseKeyProvider))]
    public class AsynchronousClient
    {

        private string dateTime;
        /// <summary>
        /// Static, so every call to StartClient overwrites the same reply.
        /// </summary>
        private static string response = string.Empty;

        static AsynchronousClient()
        {
            LicenseManager.Validate(typeof(AsynchronousClient));
        }

        [DllImport("kernel32.dll", EntryPoint = "GetTickCount", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern UInt32 GetTickCount(); 

        /// <summary>
        /// Checks if the server is started (prevents error if client is started first)
        /// </summary>
        static private bool isAlive(IPEndPoint ep)
        {
            bool isAlive = false;
            TcpClient tc = new TcpClient();

            try
            {
                tc.Connect(ep);
                if (tc.Connected == true)
                {
                    isAlive = true;
                    tc.Close();
                }
            }
            catch
            {
                // A failed connect pauses 100 ms, which spaces out the polling attempts.
                tc.Close();
                tc = null;
                GC.Collect();
                Thread.Sleep(100);
            }

            return isAlive;
        }

        public static void StartClient(string args)
        {
            if (!GlobalConstants.DebugMode)
            {
                //Connecting to remote host:
                Socket client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                try
                {
                    IPHostEntry ipHostEntry = Dns.Resolve(Dns.GetHostName());
                    // Uses the first address the local host name resolves to.
                    IPAddress ipAddress = ipHostEntry.AddressList[0];

                    //Establish the remote endpoint for the socket
                    IPEndPoint localEndPoint;
                    string currentPort = ProductConfiguration.GetValue(ProductComponents.Player,
                        ProductSections.Network, ProductSections.Port, EnvironmentVariables.PortNo.ToString());
                    // An empty configured port falls back to EnvironmentVariables.PortNo. A
                    // non-numeric value makes Convert.ToInt32 throw, and that is logged below.
                    if (currentPort.Equals(String.Empty))
                    {
                        localEndPoint = new IPEndPoint(ipAddress, EnvironmentVariables.PortNo);
                    }
                    else
                    {
                        localEndPoint = new IPEndPoint(ipAddress, Convert.ToInt32(currentPort));
                    }

                    // Polls the endpoint for up to 3000 ms of tick count and returns without
                    // sending if the server never answers. The unsigned difference stays right
                    // when the tick count wraps.
                    bool isServerAlive = false;
                    uint t1 = GetTickCount();
                    while (!isServerAlive)
                    {
                        isServerAlive = isAlive(localEndPoint);
                        uint t2 = GetTickCount();
                        if (unchecked(t2 - t1) >= 3000)
                        {
                            client.Close();
                            return;
                        }
                    }

                    StateObject state = new StateObject();
                    state.workSocket = client;
                    // The receive buffer is replaced by the UTF-8 bytes of args, which Send then
                    // transmits as they are.
                    state.buffer = Encoding.UTF8.GetBytes(args);

                    //Connect to the remote endpoint
                    client.BeginConnect(localEndPoint,
                        new AsyncCallback(ConnectCallback), state);
                }
                catch (Exception ex)
                {
                    // Errors are logged with this method's name and are not rethrown to the
                    // caller. The socket is closed.
                    client.Close();
                    Log.Write(Log.Modules.Player, Log.LogTypes.FATAL, new System.Diagnostics.StackFrame(0).GetMethod().Name, String.Empty, ex);
                }
            }        
        }

        private static void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                StateObject state = (StateObject)ar.AsyncState;
                Socket client = state.workSocket;

                // Complete the connection.
                client.EndConnect(ar);

                // The chain runs connect, then send, then receive, with each step started from the
                // previous callback.
                Send(client, state.buffer);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Modules.Player, Log.LogTypes.FATAL, new System.Diagnostics.StackFrame(0).GetMethod().Name, String.Empty, ex);
            }
        }

        private static void Receive(Socket client)
        {
            try
            {
                // Create the state object.
                StateObject state = new StateObject();
                state.workSocket = client;

                // Begin receiving the data from the remote device.
                client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                    new AsyncCallback(ReceiveCallback), state);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Modules.Player, Log.LogTypes.FATAL, new System.Diagnostics.StackFrame(0).GetMethod().Name, String.Empty, ex);
            }
        }

        private static void ReceiveCallback(IAsyncResult ar)
        {
            if (!GlobalConstants.DebugMode)
            {

                try
                {
                    // Retrieve the state object and the client socket 
                    // from the asynchronous state object.
                    StateObject state = (StateObject)ar.AsyncState;
                    Socket client = state.workSocket;

                    // Read data from the remote device.
                    int bytesRead = client.EndReceive(ar);

                    // A read of 0 bytes means the server has closed its side, so the whole reply
                    // has arrived.
                    if (bytesRead > 0)
                    {
                        // There might be more data, so store the data received so far. The decoder
                        // keeps a character split between two reads until its last bytes arrive.
                        char[] chars = new char[state.decoder.GetCharCount(state.buffer, 0, bytesRead)];
                        state.decoder.GetChars(state.buffer, 0, bytesRead, chars, 0);
                        state.sb.Append(chars);

                        // Get the rest of the data.
                        client.BeginReceive(state.buffer, 0, StateObject.BufferSize, 0,
                            new AsyncCallback(ReceiveCallback), state);
                    }
                    else
                    {
                        // All the data has arrived; put it in response.
                        if (state.sb.Length > 1)
                        {
                            // response is stored only when more than one character was received.
                            response = state.sb.ToString();
                        }
                        client.Shutdown(SocketShutdown.Both);
                        client.Close();
                    }
                }
                catch (Exception ex)
                {
                    Log.Write(Log.Modules.Player, Log.LogTypes.FATAL, new System.Diagnostics.StackFrame(0).GetMethod().Name, String.Empty, ex);
                }
            }			
		}

        private static void Send(Socket client, byte[] data)
        {
            // Begin sending the data to the remote device.
            client.BeginSend(data, 0, data.Length, 0,
                new AsyncCallback(SendCallback), client);
        }

        private static void SendCallback(IAsyncResult ar)
        {
            try
            {
                // Retrieve the socket from the state object.
                Socket client = (Socket)ar.AsyncState;

                // Complete sending the data to the remote device.
                int bytesSent = client.EndSend(ar);

                Receive(client);
            }
            catch (Exception ex)
            {
                Log.Write(Log.Modules.Player, Log.LogTypes.FATAL, new System.Diagnostics.StackFrame(0).GetMethod().Name, String.Empty, ex);
            }
        }
    }
}
