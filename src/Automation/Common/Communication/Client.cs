using System;
using System.IO;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Generic;
using System.Text;

namespace Automation.Common.Communication
{
    /// <summary>
    /// This class implements functions that are required for the client <::> server
    /// communication on the local machine
    /// </summary>
    public partial class Client
    {
        private const uint GenericRead = 0x80000000;
        private const uint GenericWrite = 0x40000000;
        private const uint OpenExisting = 3;
        private const uint FileFlagOverlapped = 0x40000000;

        private FileStream pipeStream;
        private SafeFileHandle pipeHandle;
        private Thread readThread;
      
        private bool isConnected;
        public event OnMessageReceivedHandler OnMessageReceived;

        /// <summary>
        /// The IsConnected which indicates if the client is already connected to the server
        /// </summary>
        public bool IsConnected
        {
            get { return isConnected; }
        }

        //Named pipe name
        public string PipeName
        {
            get { return EnvironmentVariables.ServerNamedPipeName; }
        }

        /// <summary>
        /// Connects to the server
        /// </summary>
        /// <returns></returns>
        public string Connect()
        {
            int lastError;
            // Opens the existing server pipe for read and write with overlapped I/O, which the
            // async FileStream below needs.
            pipeHandle = NativeFileMethods.NativeFileMethods.CreateFile(PipeName, GenericRead | GenericWrite, 0, IntPtr.Zero, OpenExisting, FileFlagOverlapped, IntPtr.Zero);

            if (pipeHandle.IsInvalid)
                return "Pipe is cva.";

            lastError = Marshal.GetLastWin32Error();

            // Any nonzero last error after a valid handle is returned as its number, the handle
            // is closed, and the client is not marked connected.
            if (lastError > 0)
            {
                pipeHandle.Close();
                return Convert.ToString(lastError);
            }

            isConnected = true;
            // The stream is created before the read thread starts, so SendMessage can write as
            // soon as Connect returns.
            pipeStream = new FileStream(pipeHandle, FileAccess.ReadWrite, 4096, true);
            readThread = new Thread(new ThreadStart(Read));
            readThread.Start();
            return "";
        }

        //Disconnects from the server
        public void Disconnect()
        {
            isConnected = false;

            if (null != pipeStream)
                pipeStream.Close();

            pipeHandle = null;

            if (null != readThread)
            {
                readThread.Abort();
                readThread = null;
            }
        }

        //Read information from the named Pipe
        public void Read()
        {
            // Disconnect clears the field, so the handle is kept here for the cleanup below.
            SafeFileHandle handle = pipeHandle;
            List<byte> bytesArray = new List<byte>();

            byte[] buffer = new byte[4096];
            System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();

            while (true)
            {
                if (!isConnected)
                    break;

                int count = 0;
                try
                {
                    bytesArray.Clear();
                    // Keeps reading until a chunk ends in byte 2, the message terminator. One read
                    // can hold several messages.
                    do
                    {
                        count = pipeStream.Read(buffer, 0, 4096);

                        // Zeroes the unused tail so that no stale bytes remain in the buffer.
                        for (int i = count; i < 4096; i++)
                            buffer[i] = 0;

                        if (count != 4096)
                        {
                            for (int i = 0; i < count; i++)
                                bytesArray.Add(buffer[i]);
                        }
                        else
                        {
                            bytesArray.AddRange(buffer);
                        }
                    }
                    while (buffer[count - 1] != 2);
                }
                catch
                {
                    break;
                }

                // A read of zero bytes means the server closed the pipe, and the loop ends.
                if (count == 0)
                {
                    break;
                }

                if (OnMessageReceived != null)
                {
                    if (bytesArray.Count > 0)
                    {
                        int start = 0;
                        bool flag = false;
                        try
                        {
                            // Splits the bytes at each terminator. Each message passed to
                            // Deserialize includes its trailing byte 2.
                            for (int i = 0; i < bytesArray.Count; i++)
                            {
                                if (bytesArray[i] == 2)
                                {
                                    Message message = new Message();
                                    message = message.Deserialize(bytesArray.GetRange(start, i + 1 - start).ToArray());
                                    start = i + 1;
                                    if (message != null)
                                    {
                                        flag = true;
                                        OnMessageReceived(message);
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {

                            // If a split fails before any message has been delivered, the whole
                            // buffer is tried as a single message.
                            if (!flag)
                            {
                                Message message = new Message();
                                message = message.Deserialize(bytesArray.ToArray());
                                if (message != null)
                                {
                                    flag = true;
                                    OnMessageReceived(message);
                                }
                            }

                        }
                    }
                }

            }
            // The pipe is closed or failed, so the client is no longer connected. Closing here runs
            // on the reader thread, and Disconnect also closes the stream, so either may run
            // first.
            isConnected = false;
            pipeStream.Close();
            handle.Close();
        }

        //Send a message to the server
        public void SendMessage(Message message)
        {
            byte[] byteMessage;

            if (pipeStream != null)
            {
                if (pipeStream.CanWrite)
                {
                    // Send message
                    if (null != message)
                    {
                        byteMessage = message.Serialize();

                        if (null != byteMessage)
                        {
                            pipeStream.Write(byteMessage, 0, byteMessage.Length);
                            pipeStream.Flush();
                        }
                    }
                }
            }
        }
    }
}
