/*
 * Implements the GFNet transport over a single TCP connection. ConnectPrivate opens the socket
 * with a timeout, sends a connection packet and reads the server's reply on the calling thread. It
 * then starts a GFReceiver thread that reads packets while brunning is set and passes each to
 * PacketRcvProc under the instance lock. SendPrivate writes under the same lock, so sends,
 * connects and delivery of received packets never overlap. Send or receive failures trigger
 * Reconnect until reconcnt exceeds 5; after that the error is thrown or reported through evtHdr.
 */
using System;
using System.Net.Sockets;
using System.IO;
using TORLATIA.Net.JsonBase;
using TORLATIA.Util;
using System.Reflection;
namespace TORLATIA.Net.CSGFNet
{
    public class GFNetTCP : GFNet
    {
        private Socket sock;

        private Stream s;

        private ThreadWrapper receiver;

        public GFNetTCP()
        {

        }

        /// <summary>
        /// Does nothing when not running. Serialization happens outside the lock, and only the
        /// socket write is locked. A failure while still running reconnects instead of throwing,
        /// unless more than five reconnect attempts are already counted.
        /// </summary>
        override internal void SendPrivate(GFPacket data)
        {
            if (brunning)
            {
                byte[] buf = data.Serialize();
                lock (this)
                {
                    try
                    {
                        sock.Send(buf);
                    }
                    catch (Exception e)
                    {
                        if (IsRunning())
                        {
                            if(reconcnt > 5) { 
                                throw new GFNetException("send failed.", e);
                            }
                            Reconnect();
                        }
                    }
                }
            }
        }

        override internal Json ConnectPrivate(string host, int port, Json reqjsn)
        {

            lock (this)
            {
                // ClosePrivate clears brunning, so it is set again here for the new connection.
                if (sock != null)
                {
                    ClosePrivate();
                    brunning = true;
                }

                try
                {

                    bool conned = false;

                    sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                    // Extension call into GFNetUtils; false means the connect did not finish
                    // within GetTimeout().
                    conned = sock.ConnectTimeouted(host, port, GetTimeout());

                    if (!conned)
                    {
                        throw new Exception("connect failed.");
                    }

                    sock.ReceiveTimeout = GetTimeout();
                    sock.SendTimeout = GetTimeout();
                    s = new NetworkStream(sock);

                    GFPacket reqspkt = new GFPacket(GFPacket.GFN_PKT_CONN, NextSeq(), 0, reqjsn, isEnc, isDebug, isZip, isEncZip);

                    // The reply to the connection packet is read here, before the receiver thread
                    // exists, so the receiver cannot take it; its JSON is returned to the caller.
                    reqspkt.Send(s, timeout);

                    GFPacket pkt = GFPacket.Receive(s, timeout, this, isEnc, isDebug, isZip, isEncZip);

                    receiver = new GFReceiver(this);
                    receiver.Start();

                    return pkt.GetJsn();
                }
                catch (Exception e)
                {
                    // Any failure closes whatever was opened and reports the target address.
                    ClosePrivate();
                    throw new GFNetException("cannot connect to " + GetSvraddr() + ":" + GetSvrport(), e);
                }
            }
        }

        override internal void ClosePrivate()
        {
            ThreadWrapper rcv;
            lock (this)
            {
                brunning = false;

                // Both closes are wrapped, so a missing or already-closed stream or socket does
                // not stop the rest of the teardown.
                try
                {
                    s.Close();
                }
                catch (Exception e)
                {
                }

                try
                {

                    sock.Close();
                }
                catch (Exception e)
                {
                }

                rcv = receiver;

                sock = null;
            }//sync

            // the receiver takes this lock to pass on a packet it has read, so it is joined outside
            if (rcv != null)
            {
                try
                {
                    rcv.Join();
                }
                catch (Exception e)
                {
                }
            }
        }



        private class GFReceiver : ThreadWrapper
        {

            /// <summary>
            /// Holds 'GFReceiver', returned by ToString to name the thread.
            /// </summary>
            internal static string clsname = MethodInfo.GetCurrentMethod().DeclaringType.Name;
            private GFNetTCP owner;

            public GFReceiver(GFNetTCP owner)
            {
                this.owner = owner;
            }

            override
            public string ToString()
            {
                return clsname;
            }

            /// <summary>
            /// Receive loop. A GFNetTimeoutException only means no packet arrived in time, so the
            /// loop goes on. Any other error ends the loop if closing is under way, or if more than
            /// five reconnects are counted, in which case the error goes to evtHdr. Otherwise
            /// Reconnect is called and this thread exits whatever the outcome.
            /// </summary>
            override public void Run()
            {

                while (owner.brunning)
                {

                    try
                    {

                        GFPacket pkt = GFPacket.Receive(owner.s, owner.timeout, this, owner.isEnc, owner.isDebug, owner.isZip, owner.isEncZip);

                        lock (owner)
                        {
                            // Runs under the owner's lock so delivery does not interleave with
                            // sends or a connect.
                            owner.PacketRcvProc(pkt);
                        }



                    }
                    catch (GFNetTimeoutException timeout)
                    {
                    }
                    catch (Exception e)
                    {
                        if (!owner.brunning)
                        {
                            break;
                        }
                        if (owner.reconcnt > 5) {
                            Console.WriteLine("Socket Exception : " + e.StackTrace);
                            owner.evtHdr.ExceptionOccurred(e);
                            break;
                        }
                        try
                        {

                          owner.Reconnect();
                          break; // the connection has a receiver of its own

                        }
                        catch (GFNetException ex)
                        {
                            owner.evtHdr.ExceptionOccurred(ex);
                            break;
                        }
                    }
                } // while

            } // run

        } // GFReceiver

    } // class
} 
