/*
 * Implements the transport by opening a new TCP connection for each request. ConnectPrivate,
 * Request and SendPrivate each build a Requester, which connects to the stored host and port,
 * sends one GFPacket and reads reply packets until the stream stops yielding them. The session key
 * held in sesskey starts at zero. It takes the value carried by an ACCEPT reply and goes back to
 * zero on a CLOSE reply or in ClosePrivate. JSON requests are stamped with the current key.
 * ConnectPrivate stores conhost and conport, which every Requester reads, while brunning decides
 * whether Request and SendPrivate go ahead.
 */
using System;
using System.Linq;
using System.Net.Sockets;
using System.IO;
using System.Reflection;
using TORLATIA.Net.JsonBase;
using TORLATIA.Util;
using System.Threading;

namespace TORLATIA.Net.CSGFNet
{
    public class GFNetCLS : GFNet
    {
        /// <summary>
        /// Holds the session key, not a counter. It is written and read through Interlocked because
        /// Requester threads update it on ACCEPT and CLOSE replies.
        /// </summary>
        private long sesskey; //!< seq of next request
        private string conhost = null; //!< connected server host name
        /// <summary>
        /// Kept as text and turned back into an int with Convert.ToInt32 on each connection
        /// attempt.
        /// </summary>
        private string conport = null; //!< connected server port
        /// <summary>
        /// In milliseconds, so the check packet interval is 60 seconds.
        /// </summary>
        internal static readonly int CHECKTM = 60000; //!< interval for checking socket(by sending null packet).

        /// <summary>
        /// Receives the reply to the connect request so ConnectPrivate can return it.
        /// </summary>
        JsonBase.Json conns = null;

        /// <summary>
        /// Resolved by reflection at type initialisation, so it holds "GFNetCLS" and is only used
        /// to tag log lines.
        /// </summary>
        internal static String clsname = MethodBase.GetCurrentMethod().DeclaringType.Name;

        public GFNetCLS()
        {
        }

        /**
         * implementation of abstract method send packet to remote worker.
         * @param data packet to send
         */
        internal override void SendPrivate(GFPacket data)
        {
            // When not running, the packet is dropped silently, whereas Request throws in the same
            // state.
            if (this.brunning)
            {
                this.Request(data, new GFNet.ResponseReceived((JsonBase.Json response) =>
                {
                    if (response != null)
                    {
                        try
                        {
                            // Only a GFNetException from the event handler is caught and logged
                            // here; any other exception is left to the Requester's own handling
                            // around the callback.
                            this.evtHdr.EventReceived(response);
                        }
                        catch (GFNetException e)
                        {
                            Console.WriteLine("exception in handler eventReceived():" + e + ":" + clsname);
                        }
                    }
                }));
            }
        }

        /**
         * connect to remote worker server
         * @param host remote host name
         * @param port port number
         * @return null for failure
         */
        internal override JsonBase.Json ConnectPrivate(String host, int port, JsonBase.Json reqjsn)
        {
            JsonBase.Json rtn = null;

            lock (this)
            {
                this.conhost = host;
                this.conport = ""+port;

                // Run is called directly rather than Start, so the whole connect exchange, retries
                // included, happens on the caller's thread while the lock is held.
                Requester requester = new Requester (reqjsn, new GFNet.ResponseReceived((JsonBase.Json response) => {
                    if (response != null) {
                        try {
                            this.conns= response;
                        } catch (GFNetException e) {
                            Console.WriteLine("exception in handler eventReceived():" + e + ":" + clsname);
                        }
                    }
                }), GFPacket.GFN_PKT_CONN, this);
                // Cleared first so a reply left over from an earlier connect is not returned. rtn
                // stays null if the handler never stored a reply.
                this.conns = null;
                requester.Run();
                rtn = this.conns;
            }

            return rtn;
        }
        /**
         * close the session opened
         */
        internal override void ClosePrivate()
        {
            lock (this)
            {
                try
                {
                    // Stamped with the current session key so the server can tell which session to
                    // end.
                    GFPacket pkt = new GFPacket(GFPacket.GFN_PKT_CLOSE, Interlocked.Read(ref this.sesskey), 0, null, this.isEnc, this.isDebug, this.isZip, this.isEncZip);
                    // Raised first because Request throws and SendPrivate does nothing while
                    // brunning is false, and the close packet must still be sent.
                    this.brunning = true;
                    this.SendInternal(pkt);
                    // Gives the request time to go out before the flag and key are reset. Any
                    // failure is ignored, so the local state is cleared in every case.
                    Thread.Sleep(1000);
                }
                catch (Exception)
                {
                }
                this.brunning = false;
                Interlocked.Exchange(ref this.sesskey, 0);
            }
        }

        /**
         * get interval for checking socket(by sending null packet).
         * @return interval
         */
        internal override int GetCheckTime()
        {
            return CHECKTM;
        }

        internal override long NextSeq()
        {
            // Returns the current session key unchanged; the key only moves on ACCEPT or CLOSE.
            return Interlocked.Read(ref this.sesskey);
        }

        /**
         * request data to remote worker as JSON packet.
         * @param pkt packet to send
         * @param handler responce from remote worker
         */
        public void Request(GFPacket pkt, GFNet.ResponseReceived handler)
        {
            if (this.brunning)
            {
                // Sends a prebuilt packet as is, so its session key is the one it was built with,
                // even if it is retried.
                Requester requester = new Requester(pkt, handler, this);
                requester.Start();
            }
            else
            {
                throw new GFNetException("socket not connected.");
            }
        }

        /**
         * request data to remote worker as JSON packet.
         * @param req request JSON object
         * @param handler responce from remote worker
         * @param pi request packet type
         */
        public void Request(JsonBase.Json req, GFNet.ResponseReceived handler, char pi)
        {
            if (this.brunning)
            {
                Requester requester = new Requester(req, handler,pi, this);
                // Started through Start, unlike ConnectPrivate's direct Run, so the reply reaches
                // the handler later.
                requester.Start ();
            }
            else
            {
                throw new GFNetException("socket not connected.");
            }
        }

        /**
         * request data to remote worker as JSON packet.
         * @param req request JSON object
         * @param handler responce from remote worker
         */
        public override void Request(JsonBase.Json req, GFNet.ResponseReceived handler)
        {
            Request(req, handler, GFPacket.GFN_PKT_REQUEST);
        }

        /**
         * one thread which send one request and get response via socket.
         */
        class Requester : ThreadWrapper
        {
            private GFNet.ResponseReceived handler; //!< handler which is assigned by caller
            private JsonBase.Json req; //!< request packet
            private GFPacket reqpkt = null; //!< request packet

            internal static String clsname = MethodBase.GetCurrentMethod().DeclaringType.Name;

            GFNetCLS net;
            /**
             * constructor if handler for responce, packet type.
             * @param req JSON object to be sent
             * @param handler handle for the response
             * @param pi packet type
             */
            char pi = GFPacket.GFN_PKT_REQUEST;
            public Requester(JsonBase.Json req, GFNet.ResponseReceived handler, char pi, GFNetCLS net)
            {
                this.handler = handler;
                this.req = req;
                this.pi = pi;
                this.net = net;
            }

            /**
             * constructor if handler for responce, packet type.
             * @param pkt packet to be sent
             * @param handler handle for the response
             */
            public Requester(GFPacket pkt, GFNet.ResponseReceived handler, GFNetCLS net)
            {
                this.handler = handler;
                this.reqpkt = pkt;
                this.net = net;
            }

            /// <summary>
            /// Returns "Requester". The name is passed as a format string with no placeholders.
            /// </summary>
            public string toString()
            {
                return string.Format (clsname);
            }

            /**
             * main procedure called from super class
             */
            public override
            void Run()
            {
                // Tries up to maxRetry times, each with a new socket. For example, with maxRetry
                // 3, attempts 0, 1 and 2 run, and errRes goes to the handler only after attempt 2
                // fails.
                for (int retry = 0; retry < GFNet.maxRetry; retry++)
                {
                    try
                    {
                        Socket socket = null;
                        socket = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                        // Connecting uses GetTimeout(), while the packet Send and Receive calls
                        // below use the timeout field.
                        if (GFNetUtils.ConnectTimeouted(socket, net.conhost, Convert.ToInt32(net.conport), net.GetTimeout ())) {
                            try {
                                socket.ReceiveTimeout = net.GetTimeout ();
                                socket.SendTimeout = net.GetTimeout ();
                                Stream strm = new NetworkStream(socket);
                                GFPacket op = null;
                                if (reqpkt != null) {
                                    op = reqpkt;
                                } else {
                                    // Built on each attempt, so a retry after an ACCEPT carries
                                    // the newer session key.
                                    op = new GFPacket (pi, Interlocked.Read (ref net.sesskey), 0, req, net.isEnc, net.isDebug, net.isZip, net.isEncZip);
                                }
                                op.Send (strm, net.timeout);
                                bool answered = false;
                                // Keeps reading, since one request can bring several packets, such
                                // as events passed on to PacketRcvProc, until a read throws.
                                while (true) {
                                    try {
                                        GFPacket ip = GFPacket.Receive (strm, net.timeout,this, net.isEnc, net.isDebug, net.isZip, net.isEncZip);
                                        answered = true;
                                        switch (ip.GetPkind ()) {
                                        case GFPacket.GFN_PKT_CLOSE:
                                            net.brunning = false;
                                            Interlocked.Exchange (ref net.sesskey, 0);
                                            // Marks the session ended before informing the owner,
                                            // so later Request calls throw.
                                            Send (net.InformClosed);
                                            break;
                                        case GFPacket.GFN_PKT_ACCEPT:
                                            // The serial of the ACCEPT packet becomes the session
                                            // key for every later JSON request.
                                            Interlocked.Exchange (ref net.sesskey, ip.GetPser ());
                                            Console.WriteLine ("session key received.");
                                            if (handler != null) {
                                                try {
                                                    Send (() => handler.Invoke (ip.GetJsn ()));
                                                } catch (Exception) {
                                                }
                                            }
                                            break;
                                        case GFPacket.GFN_PKT_RESPONSE:
                                            if (handler != null) {
                                                try {
                                                    Send (() => handler.Invoke (ip.GetJsn ()));
                                                } catch (Exception) {
                                                }
                                            }
                                            break;
                                        default:
                                            // Any other packet kind is handed to the shared
                                            // PacketRcvProc instead of this request's handler.
                                            Send (() => net.PacketRcvProc (ip));
                                            break;
                                        }
                                    } catch (Exception) {
                                        // A read failure counts as the normal end of the exchange
                                        // once a packet has arrived. A CHECK packet may get no
                                        // reply at all. In any other case the error is rethrown
                                        // and causes a retry.
                                        if (!answered && op.GetPkind () != GFPacket.GFN_PKT_CHECK) {
                                            throw; // no answer (a check may have none): the attempt failed
                                        }
                                        break; // end loop, disconnected by client
                                    }
                                }
                            } catch (GFNetException e) {
                                throw e;
                            } catch (Exception e) {
                                // Wraps non-network errors so the outer catch sees one kind of
                                // failure. The finally block closes the socket on every path.
                                throw new GFNetException ("request failed.", e);
                            } finally {
                                try {
                                    socket.Close ();
                                } catch (Exception) {
                                }
                            }
                        } else {
                            socket.Close ();
                            // Handled by the catch below like any other failure, so a refused
                            // connection also uses up one retry.
                            throw new Exception ("connect failed.");
                        }
                        // Leaves the retry loop after the first attempt that does not throw.
                        break;
                    }
                    catch (Exception)
                    {
                        if (retry == GFNet.maxRetry-1) {
                            if (handler != null) {
                                Send(() => handler.Invoke(GFNet.errRes));
                            }
                        }
                    }
                }
            }
        }
    }
}
