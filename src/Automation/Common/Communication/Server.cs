#define TRACE
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using Automation.Common;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace Automation.Common.Communication
{
    /// <summary>
    /// Named pipe server exchanging messages with a connected client.
    /// </summary>
    [LicenseProvider(typeof(global::Licensing.LicenseKeyProvider))]
    public partial class Server
    {
        #region Member variable
        public event OnMessageReceivedHandler OnMessageReceived;

        public event OnClientConnectedHandler OnClientConnected;

        //Thread to to read and write data
        private Thread receiveThread;
        private Thread listenerThread;

        //To determine start receive thread execution
        static bool isConnected = false;
        static bool isClientConnected = false;

        //List of connected clients
        static List<Client> clients;
        #endregion

        #region Properties
        public string PipeName
        {
            get
            {
                return EnvironmentVariables.ServerNamedPipeName;
            }
        }

        public bool IsConnected
        {
            get { return Server.isConnected; }
        }

        public bool IsClientConnected
        {
            get { return Server.isClientConnected; }
            set { Server.isClientConnected = value; }
        }

        #endregion

        #region Constructor
        static Server()
        {
            LicenseManager.Validate(typeof(Server));
        }

        /// <summary>
        /// Each new Server replaces the static client list that all instances share.
        /// </summary>
        public Server()
        {
            clients = new List<Client>();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Runs ListenForClient once, which accepts a single connection. Always returns an empty
        /// string.
        /// </summary>
        public string Start()
        {
            Server.isConnected = true;
            receiveThread = new Thread(new ThreadStart(ListenForClient));
            receiveThread.Start();

            return "";  
        }

        //Stop is different than Close
        public void Stop()
        {
            //Try to stop any thread that is running
            if (!GlobalConstants.DebugMode)
            {
                Server.isConnected = false;
                Server.isClientConnected = false;
                if (receiveThread != null)
                {
                    if (!receiveThread.ThreadState.Equals(ThreadState.Stopped)
                        && !receiveThread.ThreadState.Equals(ThreadState.Aborted)
                        && !receiveThread.ThreadState.Equals(ThreadState.Unstarted))
                    {
                        receiveThread.Abort();
                    }
                }

                if (listenerThread != null)
                {
                    if (!listenerThread.ThreadState.Equals(ThreadState.Stopped)
                        && !listenerThread.ThreadState.Equals(ThreadState.Aborted)
                        && !listenerThread.ThreadState.Equals(ThreadState.Unstarted))
                    {
                        //Write a dummy message to the pipe handles are not going dead lock while closing them
                        WriteDummyMessage();
                        // Gives the reader time to take the dummy write before the handle under it
                        // is closed. This relies on clients holding at least one entry.
                        Thread.Sleep(300);
                        clients[0].stream.SafeFileHandle.Close();
                    }
                }

                if (clients.Count > 0)
                {
                    // Walks backwards under the lock that ListenForMessages takes to remove its
                    // client, so no entry leaves the list during the walk.
                    lock (clients)
                    {
                        for (int i = clients.Count - 1; i >= 0; i--)
                        {
                            clients[i].Close();
                        }
                    }
                }
            }
        }

        private void WriteDummyMessage()
        {
            if (!GlobalConstants.DebugMode)
            {
                // 4096 zero bytes fill exactly one read chunk and contain no byte 2.
                byte[] byteData = new byte[4096];
                for (int j = 0; j < 4096; j++)
                    byteData[j] = 0;

                if (clients.Count > 0)
                    if (clients[0].stream != null) //Server already disposed
                        if (clients[0].stream.CanWrite)
                            clients[0].stream.Write(byteData, 0, byteData.Length);
            }
        }

        #endregion

        #region Private methods
        private void ListenForClient()
        {
            if (!GlobalConstants.DebugMode)
            {
                // 0x3 opens the pipe duplex and 0x40000000 makes it overlapped. The client's
                // FileStream below is opened with isAsync true to match.
                SafeFileHandle handle = global::NativeFileMethods.NativeFileMethods.CreateNamedPipe(
                    PipeName, // The unique pipe name.
                    0x00000002 | 0x00000001 | 0x40000000, // The pipe is duplex and overlapped.

                    0 | // Byte-read mode.
                    0, // Blocking mode is on.

                    255, // Max server instances.
                    4096, // Output buffer size.
                    4096, // Input buffer size.
                    0, // Time-out interval.
                    IntPtr.Zero // Pipe security attributes.
                );

                // If the pipe handle is okay, wait for the client's connection.
                if (!handle.IsInvalid)
                {
                    // The pipe is overlapped, so the connect is given an overlapped structure and
                    // its event is waited on. A client that connected before this call gives
                    // ERROR_PIPE_CONNECTED (535), which also counts as connected.
                    int result = 0;
                    ManualResetEvent connectedEvent = new ManualResetEvent(false);
                    NativeOverlapped overlapped = new NativeOverlapped();
                    overlapped.EventHandle = connectedEvent.SafeWaitHandle.DangerousGetHandle();
                    IntPtr overlappedPointer = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NativeOverlapped)));
                    try
                    {
                        Marshal.StructureToPtr(overlapped, overlappedPointer, false);
                        result = global::NativeFileMethods.NativeFileMethods.ConnectNamedPipe(handle, overlappedPointer);
                        int error = Marshal.GetLastWin32Error();
                        int transferred;
                        if (result == 0 && error == 997 && connectedEvent.WaitOne()) // ERROR_IO_PENDING
                            result = global::NativeFileMethods.NativeFileMethods.GetOverlappedResult(handle, overlappedPointer, out transferred, false) ? 1 : 0;
                        else if (result == 0 && error == 535)
                            result = 1;
                    }
                    finally
                    {
                        // With no client, or when Stop ended the wait, the pipe is closed here,
                        // which also cancels a pending connect before its structure is freed.
                        if (result == 0 || Server.isConnected != true)
                            handle.Close();
                        Marshal.FreeHGlobal(overlappedPointer);
                        connectedEvent.Close();
                    }

                    //Check this to not throw an exception while the dummy message is sent
                    if (Server.isConnected != true)
                        return;

                    if (result != 0) //If client connected
                    {
                        Client c = new Client();
                        c.handle = handle;
                        // The stream is created before the client is listed and flagged connected,
                        // so SendMessage always finds it.
                        c.stream = new FileStream(handle, FileAccess.ReadWrite, 4096, true);

                        //Add active clients
                        lock (clients)
                        {
                            clients.Add(c);
                        }


                        //Raise event
                        if (OnClientConnected != null)
                            OnClientConnected();

                        Server.isClientConnected = true;
                        this.listenerThread = new Thread(new ParameterizedThreadStart(this.ListenForMessages));
                        this.listenerThread.Start(c);

                    }
                }
                else
                    Console.Write("Invalid server handle");
            }
        }

        private void ListenForMessages(Object client)
        {
            if (!GlobalConstants.DebugMode)
            {
                Client c = (Client)client;
                List<Byte> overall = new List<Byte>();

                while (true)
                {
                    if ((Server.isConnected == true) && (isClientConnected == true))
                    {
                    }
                    else
                    {
                        break;
                    }

                    byte[] byteData = new byte[4096];
                    int bytesRead = 0;

                    try
                    {
                        //C# does not send 0-length messages. In this case, although you are 
                        //calling Read, the method never returns and the thread is blocked.


                        overall.Clear();
                        // Reads 4096-byte chunks until the last byte read is 2, the end-of-message
                        // marker, so one message may span several reads. A read of 0 bytes makes
                        // the index -1; the exception goes to the catch, which ends the loop.
                        do
                        {
                            //This function will block until client is connected
                            bytesRead = c.stream.Read(byteData, 0, 4096);
                            // Zeroes the unused tail so bytes left over from an earlier, longer
                            // read are not taken as new data.
                            for (int i = bytesRead; i < 4096; i++)
                                byteData[i] = 0;

                            if (!bytesRead.Equals(4096))
                            {
                                //If a message is smalled than 4kB, then delete 0 to the end
                                for (int i = 0; i < bytesRead; i++)
                                    overall.Add(byteData[i]);
                            }
                            else
                                overall.AddRange(byteData);
                        } while (!byteData[bytesRead - 1].Equals((Byte)2));
                    }
                    catch
                    {
                        break;
                    }

                    //If message received 
                    if (bytesRead != 0)
                    {
                        //Raise event
                        if (OnMessageReceived != null)
                        {
                            // Checked again because Stop may have cleared the flags while this
                            // thread was blocked in Read.
                            if ((Server.isClientConnected == true) && (isConnected == true))
                            {
                                if (overall.Count > 0)
                                {
                                    int startIndex = 0;
                                    bool processed = false;

                                    try
                                    {
                                        // Splits the buffer at every byte 2, each piece including
                                        // its marker. For 10 bytes with markers at index 4 and 9,
                                        // the pieces are [0..4] and [5..9], each 5 bytes long.
                                        for (int i = 0; i < overall.Count; i++)
                                        {
                                            if (overall[i] == 2)
                                            {
                                                Message message = new Message();
                                                message = message.Deserialize(overall.GetRange(startIndex, i + 1 - startIndex).ToArray());
                                                startIndex = i + 1;
                                                if (message != null)
                                                {
                                                    processed = true;
                                                    OnMessageReceived(message);
                                                }
                                            }
                                        }
                                    }
                                    catch
                                    {
                                        // Only when no piece has been delivered yet is the whole
                                        // buffer tried as one message. This avoids raising an
                                        // event again for messages already handed on.
                                        if (!processed)
                                        {
                                            Message message = new Message();
                                            message = message.Deserialize(overall.ToArray());
                                            if (message != null)
                                            {
                                                processed = true;
                                                OnMessageReceived(message);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Closes the stream before the handle it wraps, then drops the client under the
                // same lock used by SendMessage. Stop's Close may clear the handle meanwhile, so it
                // is read once.
                if (c != null)
                {
                    SafeFileHandle handle = c.handle;
                    if (c.stream != null)
                        c.stream.Close();
                    if (handle != null)
                        handle.Close();

                    //Related to clients object
                    lock (clients)
                    {
                        //Remove client from list
                        clients.Remove(c);
                    }
                }
            }        
        }
        #endregion

        #region Public methods
        public void SendMessage(Message message)
        {
            if (!GlobalConstants.DebugMode)
            {

                if ((Server.isConnected == true) && (isClientConnected == true))
                {
                    byte[] byteData;
            
                    // The lock stays held during the writes, so a client cannot be removed while a
                    // message is being sent.
                    lock (clients)
                    {
                        byteData = message.Serialize();
                        if (byteData != null)
                        {
                            //Loop for all clients (normally one)
                            foreach (Client c in clients)
                            {
                                if (Server.isConnected == true)
                                {
                                    c.stream.Write(byteData, 0, byteData.Length);
                                    c.stream.Flush();
                                }
                            }
                        }
                    }
                }
            }        
        }
        #endregion

        #region Client
        [LicenseProvider(typeof(global::Licensing.LicenseKeyProvider))]
        public class Client
        {
            public SafeFileHandle handle;
            public FileStream stream;

            static Client()
            {
                LicenseManager.Validate(typeof(Client));
            }

            public void Close()
            {
                try
                {
                    // Disconnects before closing, so the client end sees the pipe break rather
                    // than staying attached to a closed handle.
                    global::NativeFileMethods.NativeFileMethods.DisconnectNamedPipe(handle);
                    if (stream != null)
                        stream.Close();
                    if (!handle.IsClosed)
                        global::NativeFileMethods.NativeFileMethods.CloseHandle(handle);
                    handle = null;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            }
        }
        #endregion
    }
}
