/*
 * Watches one pending asynchronous connect on its own thread. If the connect has not completed
 * within timeout milliseconds, it closes the socket, which makes the blocked EndConnect in
 * GFNetUtils fail. SetSucceeded marks a completed connect so the waiter leaves the socket alone.
 */
using System;
using System.Net.Sockets;
using TORLATIA.Util;
namespace TORLATIA.Net.CSGFNet
{

    public class SocketWaiter : ThreadWrapper
    {

        private Socket sock;

        private bool isSucceeded;

        private IAsyncResult ar;

        private int timeout;

        public SocketWaiter(Socket sock, IAsyncResult ar, int timeout)
        {
            this.sock = sock;
            this.ar = ar;
            this.timeout = timeout;
        }

        override public void Run()
        {

            // Closes only when the wait timed out and success was not yet reported.
            if (!ar.AsyncWaitHandle.WaitOne(timeout) && !isSucceeded)
            {
                sock.Close();

            }
        }

        public void SetSucceeded()
        {
            isSucceeded = true;
        }

        public bool IsSucceeded()
        {
            return isSucceeded;
        }
    }
}
