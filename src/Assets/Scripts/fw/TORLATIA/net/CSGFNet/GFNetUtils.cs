/*
 * Adds a Socket connect with a timeout. ConnectTimeouted starts an asynchronous connect, lets a
 * SocketWaiter close the socket if the connect has not finished within timeout, and blocks in
 * EndConnect. It returns true only when EndConnect completed normally.
 */
using System;
using System.Net.Sockets;
using TORLATIA.Util;
namespace TORLATIA.Net.CSGFNet
{
    public static class GFNetUtils
    {
        public static bool ConnectTimeouted(this Socket sock, string addr, int port, int timeout)
        {
            IAsyncResult ar = sock.BeginConnect(addr, port, null, null);
            SocketWaiter wth = new SocketWaiter(sock, ar, timeout);
            wth.Start();
            try
            {
                sock.EndConnect(ar);

                wth.SetSucceeded();

            }
            catch (Exception e)
            {
            }

            return wth.IsSucceeded();
        }
    }
}
