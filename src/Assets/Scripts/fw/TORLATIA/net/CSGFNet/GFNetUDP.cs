/*
 * Implements the GFNet transport over UDP with its own ordering and retransmission. ConnectPrivate
 * resolves the server, binds a local socket, starts the GFReceiver thread and sends a connection
 * packet. It then waits on consem until ConnAccept records the session key and reply. The receiver
 * holds incoming packets in rcvbuf, delivers them in sequence order through ProcessPacket, drops
 * ones already delivered and asks for a resend while a gap remains. SendPrivate keeps the last
 * twenty sent packets in sndbuf so ResendRequest can answer the server's resend requests.
 * ClosePrivate sends a close packet, waits for connected to drop, then closes the socket, joins
 * the receiver and clears both buffers.
 */
using System;
using System.Net.Sockets;
using System.Net;
using TORLATIA.Net.JsonBase;
using TORLATIA.Util;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
namespace TORLATIA.Net.CSGFNet
{
    public class GFNetUDP : GFNet
    {

        /// <summary>
        /// Session key taken from the server's connection reply; stamped on every outgoing datagram
        /// and reset to 0 when the session closes.
        /// </summary>
        private long sessKey;

        private Socket sock;
        /// <summary>
        /// Pairs a byte buffer with a peer endpoint and the number of bytes actually received.
        /// </summary>
        private class DatagramPacket
        {

            private byte[] buffer;
            private EndPoint ep;
            private int length;
            private GFNetUDP net;

            public DatagramPacket(byte[] data, EndPoint ep, GFNetUDP net)
            {
                buffer = data;
                this.ep = ep;
                this.net = net;
                length = data.Length;
            }

            /// <summary>
            /// Receive form: ep starts as an any-address placeholder of the server's family, and
            /// ReceiveFrom replaces it with the sender.
            /// </summary>
            public DatagramPacket(byte[] data, GFNetUDP net)
            {
                buffer = data;
                ep = new IPEndPoint(net.endpoint.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0);
                length = 0;
                this.net = net;
            }

            public byte[] GetData()
            {
                return buffer;
            }

            public EndPoint GetEndPoint()
            {
                return ep;
            }

            /// <summary>
            /// Blocks until a datagram arrives or the socket's receive timeout expires, which
            /// throws a SocketException. Length then holds the received byte count, while the
            /// buffer keeps its full size.
            /// </summary>
            public void Receive(Socket s)
            {
                length = s.ReceiveFrom(buffer, ref ep);
                if (net.isDebug)
                {
                    Console.WriteLine("UDP packet length: " + length);
                }

            }

            public int Length
            {
                get
                {
                    return length;
                }
            }


        }

        /// <summary>
        /// Number of sent packets kept for resending; older ones are dropped and can no longer be
        /// resent.
        /// </summary>
        private const int SNDBUFSZ = 20;

        /// <summary>
        /// Newest packet first.
        /// </summary>
        private LinkedList<GFPacket> sndbuf = new LinkedList<GFPacket>();

        /// <summary>
        /// Packets received ahead of the next expected sequence, held until the gap fills; the
        /// receiver takes Min as its first candidate.
        /// </summary>
        private SortedCollection<GFPacket> rcvbuf = new SortedCollection<GFPacket>();

        /// <summary>
        /// 0 before any delivery, so the first sequence expected is 1.
        /// </summary>
        private long rcvseq; // last placed in the json packet queue

        /// <summary>
        /// Released by ConnAccept and awaited by ConnectPrivate; it starts at 0 and allows at most
        /// 10 outstanding releases.
        /// </summary>
        private Semaphore consem = new Semaphore(0, 10);

        private ThreadWrapper receiver;

        private bool connected;

        private Json conres;

        private IPEndPoint endpoint;

        internal static string clsname = MethodInfo.GetCurrentMethod().DeclaringType.Name;

        public GFNetUDP()
        {


            sessKey = 0;
        }


        private DatagramPacket CreateDatagram(GFPacket pkt)
        {

            pkt.SetSessKey(sessKey);

            return new DatagramPacket(pkt.Serialize(), endpoint, this);
        }

        private GFPacket CreatePacket(DatagramPacket pkt)
        {

            return GFPacket.Deserialize(pkt.GetData(), false, isEnc, isDebug, isZip, isEncZip, true);
        }

        /// <summary>
        /// Records the sequence as delivered before handing the packet on, so GetNextSeq moves
        /// forward for the next one.
        /// </summary>
        private void ProcessPacket(GFPacket pkt)
        {
            rcvseq = pkt.GetPser();
            PacketRcvProc(pkt);
        }

        override internal long GetSessionKey()
        {
            return sessKey;
        }

        /// <summary>
        /// Waits for the receiver thread to end; errors from Join are ignored.
        /// </summary>
        override internal void WaitClose()
        {
            if (receiver != null)
            {
                try
                {

                    receiver.Join();
                }
                catch (Exception e)
                {
                }
            }
        }

        override
        public string ToString()
        {
            return clsname;
        }

        /*
         * client session connect
         * 
         * @param host
         * @param reqjs
         * @return
         */
        override internal Json ConnectPrivate(string host, int port, Json reqjsn)
        {

            // Any previous session is closed first.
            if (sock != null)
            {
                ClosePrivate();
            }

            conres = null;

            try
            {

                try
                {
                    // A literal IP address is used as is. If parsing fails, the name is resolved
                    // through DNS and the first address is taken, whatever its family.
                    endpoint = new IPEndPoint(IPAddress.Parse(host), port);
                }
                catch (Exception e)
                {
                    IPHostEntry entry = Dns.GetHostEntry(host);

                    if (entry.AddressList.Length == 0)
                    {
                        throw new GFNetException("unknown host name");
                    }

                    IPAddress address = entry.AddressList[0];

                    endpoint = new IPEndPoint(address, port);

                }

                // The socket's family follows the chosen address, and binding to port 0 lets the
                // system pick the local port.
                sock = new Socket(endpoint.AddressFamily, SocketType.Dgram, ProtocolType.Udp);
                sock.Bind(new IPEndPoint(endpoint.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any, 0));


                sock.ReceiveTimeout = GetTimeout();
                sock.SendTimeout = GetTimeout();

                // must be done before sending connection packet.
                GFPacket pkt = new GFPacket(GFPacket.GFN_PKT_CONN, NextSeq(), 0, reqjsn, isEnc, isDebug, isZip, isEncZip, sessKey);

                reqspkt = pkt;

                // The receiver starts before the packet is sent so the server's reply is not
                // missed.
                receiver = new GFReceiver(this);
                receiver.Start();

                SendInternal(pkt);

                // Wakes when ConnAccept releases consem or when the timeout ends; connected tells
                // the two apart. A reply without JSON also leaves connected false.
                consem.WaitOne(timeout);

                if (!connected)
                {
                    throw new GFNetException("connect timed out.");
                }


            }
            catch (GFNetException e)
            {
                ClosePrivate();
                throw e;
            }
            catch (Exception e)
            {
                ClosePrivate();
                throw new GFNetException("connect failed.", e);
            }

            // JSON from the server's connection reply, stored by ConnAccept.
            return conres;
        }

        /// <summary>
        /// Sends a close packet, then polls up to 50 times at 100 ms (about 5 seconds) for
        /// connected to be cleared, as ConnClose does; after that it clears the flag itself. It
        /// then stops the loop flag, closes the socket, joins the receiver and empties both
        /// buffers. Resetting rcvseq means a new connection expects sequence 1 again.
        /// </summary>
        override internal void ClosePrivate()
        {

            if (sock != null)
            {

                int cnt = 0;
                try
                {
                    GFPacket pkt = new GFPacket(GFPacket.GFN_PKT_CLOSE, NextSeq(), 0, null, isEnc, isDebug, isZip, isEncZip, sessKey);

                    SendInternal(pkt);

                }
                catch (GFNetException e)
                {
                    //ignore the fact that it might have been sent already
                }

                while (connected)
                {
                    if (cnt < 50)
                    {
                        Thread.Sleep(100);
                        cnt++;
                    }
                    else
                    {
                        Console.WriteLine("close waiting timed out", this);
                        connected = false;
                        break;
                    }
                }
                // brunning is cleared before the socket closes, so the receiver treats the
                // resulting error as shutdown and leaves its loop.
                brunning = false;

                sock.Close();
                sock = null;

            }//if

            else
            {
                brunning = false;
            }
            connected = false;
            if (receiver != null)
            {
                try
                {
                    receiver.Join();
                }
                catch (Exception e)
                {

                }
                finally
                {
                    receiver = null;
                }
            }

            // flush packet buffers
            sndbuf.Clear();
            rcvbuf.Clear();

            rcvseq = 0;

        }

        /// <summary>
        /// Stamps the session key and sends one datagram to the server under the instance lock;
        /// errors other than GFNetException become GFNetException.
        /// </summary>
        private void SendBase(GFPacket data)
        {

            try
            {
                lock (this)
                {
                    DatagramPacket dp = CreateDatagram(data);

                    sock.SendTo(dp.GetData(), endpoint);

                }
            }
            catch (GFNetException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                throw new GFNetException("send failed.", e);
            }
        }

        /// <summary>
        /// Sends first and records afterwards, so a packet whose send throws is not kept for
        /// resending.
        /// </summary>
        override internal void SendPrivate(GFPacket data)
        {
            SendBase(data);
            lock (sndbuf)
            {
                sndbuf.AddFirst(data);

                while (sndbuf.Count > SNDBUFSZ)
                {
                    sndbuf.RemoveLast();
                }
            }
        }

        /// <summary>
        /// Receives the server's connection reply. A reply with JSON sets the session key and
        /// connected; either way ConnectPrivate is woken. A release beyond the semaphore's limit of
        /// 10 throws and is only printed. Returns null because this packet is not meant for user
        /// code.
        /// </summary>
        override internal Json ConnAccept(GFPacket pkt)
        {

            if (brunning)
            {

                conres = pkt.GetJsn();

                if (conres != null)
                {
                    sessKey = pkt.GetSessKey();
                    connected = true;
                }

                try
                {

                    consem.Release();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.StackTrace);
                }
            }


            return null;// it is not for user packets.
        }

        /// <summary>
        /// Ends the session, whether prompted by the server or by the receiver exiting with a null
        /// packet. It clears connected, which ends the wait loop in ClosePrivate, informs
        /// listeners, closes through Close with isSuspended cleared, and resets the session key and
        /// running flag. Every error in the first two steps is swallowed.
        /// </summary>
        override internal Json ConnClose(GFPacket pkt)
        {

            try
            {

                connected = false;

                InformClosed();


            }
            catch (Exception e)
            {
            }



            try
            {
                isSuspended = false;
                Close();
            }
            catch (Exception e)
            {

            }
            sessKey = 0;
            brunning = false;

            return null;
        }

        /// <summary>
        /// Answers a server resend request: finds the kept packet whose sequence equals the
        /// requested one and sends it again once. A request for a packet no longer in sndbuf is
        /// ignored, as are send failures.
        /// </summary>
        override internal Json ResendRequest(GFPacket pkt)
        {

            try
            {

                lock (sndbuf)
                {
                    IEnumerator i = sndbuf.GetEnumerator();
                    while (i.MoveNext())
                    {
                        GFPacket tpkt = (GFPacket)i.Current;
                        if (tpkt.GetPser() == pkt.GetRser())
                        {
                            SendBase(tpkt);
                            break;
                        }
                    }
                }
            }
            catch (GFNetException e)
            {
            }

            return null;
        }


        private class GFReceiver : ThreadWrapper
        {

            internal static string clsname = MethodInfo.GetCurrentMethod().DeclaringType.Name;
            private GFNetUDP sudp;

            public GFReceiver(GFNetUDP sudp)
            {
                this.sudp = sudp;
            }

            override
            public string ToString()
            {
                return clsname;
            }

            /// <summary>
            /// The sequence expected next is rcvseq + 1, wrapping from 0xffffffff back to 1, so 0
            /// is skipped.
            /// </summary>
            private long GetNextSeq()
            {

                if (sudp.rcvseq == 0xffffffff)
                {
                    return 1;
                }
                else
                {
                    return sudp.rcvseq + 1;
                }

            }

            private bool IsNextPacket(GFPacket pkt)
            {

                return pkt.GetPser() == GetNextSeq();

            }

            /// <summary>
            /// Tells whether a packet is the expected one or a later one, allowing for wraparound.
            /// d is the distance from the expected sequence, and a distance beyond 0xf0000000
            /// either way is read as having crossed the wrap. Examples: expected 0xfffffff1 and
            /// packet 1 give d = -0xfffffff0, so later; expected 1 and packet 0xfffffffe give d =
            /// 0xfffffffd, so earlier; expected 6 and packet 5 give d = -1, so earlier.
            /// </summary>
            private bool IsAfterPacket(GFPacket pkt)
            {

                long d = pkt.GetPser() - GetNextSeq();

                if (d < -0xf0000000)
                {
                    return true; // pkt came lastly over last-BAD range
                }
                else if (d > 0xf0000000)
                {
                    return false; // pkt came lastly in last-GOOD range
                }
                else
                {
                    return d >= 0; // pkt came lastly in GOOD range;
                }
            }

            /// <summary>
            /// Each datagram is parsed and, unless already delivered, added to rcvbuf. The loop
            /// then works through rcvbuf from Min: the expected packet is delivered, which advances
            /// rcvseq, and a stale one is removed unprocessed. It stops at the first packet still
            /// ahead. Anything left means a gap, so one resend request naming the expected sequence
            /// is sent. Errors lead to a reconnect, or end the loop when closing or after more than
            /// five reconnects.
            /// </summary>
            override
            public void Run()
            {

                try
                {
                    while (sudp.brunning)
                    {

                        DatagramPacket dpkt = new DatagramPacket(new byte[GFNet.MAXPKTSZ], sudp);

                        try
                        {

                            dpkt.Receive(sudp.sock);

                            GFPacket pkt = sudp.CreatePacket(dpkt);

                            if (IsAfterPacket(pkt))
                            {
                                sudp.rcvbuf.Add(pkt);

                                GFPacket tpkt = sudp.rcvbuf.Min;
                                while (IsNextPacket(tpkt) || !IsAfterPacket(tpkt))
                                {
                                    sudp.rcvbuf.Remove(tpkt);

                                    if (IsNextPacket(tpkt))
                                    {
                                        // Each in-order delivery resets the resend counter.
                                        sudp.resendscnt = 0;
                                        // Once connected, delivery runs under the instance lock;
                                        // the connection reply arrives before that and is
                                        // processed without it.
                                        if (sudp.connected)
                                        {
                                            lock (sudp)
                                            {
                                                sudp.ProcessPacket(tpkt);
                                            }
                                        }
                                        else
                                        {
                                            sudp.ProcessPacket(tpkt);
                                        }
                                    }

                                    if (sudp.rcvbuf.Count > 0)
                                    {
                                        tpkt = sudp.rcvbuf.Min;
                                    }
                                    else
                                    {
                                        break;
                                    }

                                } // while

                                if (sudp.rcvbuf.Count > 0)
                                {
                                    // Asks the server for the expected sequence, carried as rser.
                                    GFPacket resreq = new GFPacket(GFPacket.GFN_PKT_RESENDRQ,
                                            sudp.NextSeq(), GetNextSeq(),
                                            null, sudp.isEnc, sudp.isDebug, sudp.isZip,
                                            sudp.isEncZip, sudp.sessKey);
                                    sudp.SendInternal(resreq);
                                    sudp.resendscnt++;
                                }
                            }
                            else
                            {

                                //DEBUG
                                if (sudp.isDebug)
                                {
                                    Console.WriteLine("this packet processed already. dropped." + this);
                                }
                            }

                        }
                        catch (Exception e)
                        {

                            // ClosePrivate clears brunning before closing the socket, so the
                            // resulting error ends the loop quietly.
                            if (!sudp.brunning)
                            {
                                break;
                            }
                            if (sudp.reconcnt > 5) {
                                Console.WriteLine("Socket Exception: " + e.StackTrace + ":" + this);
                                sudp.evtHdr.ExceptionOccurred(e);
                                break;
                            }
                            // After a successful Reconnect the loop continues, reading from
                            // whatever socket sudp.sock then holds.
                            try
                            {
                                sudp.Reconnect();
                            }
                            catch (GFNetException ex)
                            {
                                sudp.isSuspended = false;
                                sudp.evtHdr.ExceptionOccurred(e);
                                break;
                            }
                        }
                    } // while
                }
                finally
                {
                    // If the loop ended while the session was still running and not suspended, the
                    // session is shut down through ConnClose.
                    if (sudp.brunning && !sudp.isSuspended)
                    {
                        sudp.ConnClose(null);
                    }

                }
            } // run

        } // class GFReceiver


    } // class
} 
