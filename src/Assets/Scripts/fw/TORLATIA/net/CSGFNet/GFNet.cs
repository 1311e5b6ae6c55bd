/*
 * Base of a client connection that carries JSON in GFPacket packets. A subclass supplies the
 * transport through ConnectPrivate, SendPrivate and ClosePrivate. This class matches responses to
 * requests by sequence number and passes server events and requests to the IGFNetEventHandler. It
 * can also run a background thread that sends check packets. Connect must succeed before Request.
 * Request stores its handler under a new sequence number, and PacketRcvProc removes and calls that
 * handler when a response brings the number back. Close shuts the transport and clears brunning,
 * which also ends the check thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using TORLATIA.Net.JsonBase;
using TORLATIA.Util;
namespace TORLATIA.Net.CSGFNet
{
    public abstract class GFNet
    {
        public delegate void ResponseReceived(Json response);

        public static readonly Encoding NETCHARSET = Encoding.UTF8;
        public static int maxRetry = 3;
        public static readonly Json errRes = Json.Parse("{\"success\":false}");
        public static int MAXPKTSZ = 65536;

        /// <summary>
        /// The check thread reads this flag in its loop. Clearing it makes that thread stop after
        /// its current sleep.
        /// </summary>
        internal volatile bool brunning;
        internal IGFNetEventHandler evtHdr;
        internal bool isEnc, isDebug, isZip, isEncZip, isSuspended;
        internal int timeout, reconcnt, resendscnt;
        internal GFPacket reqspkt;

        private string svraddr;
        private int svrport;
        private Json connjsn;
        private bool useCheck;
        private long seq;
        private Checker checker;
        /// <summary>
        /// Handlers waiting for a response, keyed by request sequence number. The dictionary is
        /// also the lock that guards seq.
        /// </summary>
        private Dictionary<long, ResponseReceived> pending = new Dictionary<long, ResponseReceived>();

        /**
         * noEnc, noZip: send plain JSON bodies; useCheck: send the check packet 'H' every GetCheckTime() ms.
         */
        public static GFNet Create(string host, int port, GFNetType type, IGFNetEventHandler hdr, int timeout, bool noEnc, bool noZip, bool useCheck)
        {
            GFNet net = type.Instantiate();
            net.svraddr = host;
            net.svrport = port;
            net.evtHdr = hdr;
            net.timeout = timeout;
            net.isEnc = !noEnc;
            net.isZip = !noZip;
            net.isEncZip = net.isEnc && net.isZip;
            net.useCheck = useCheck;
            return net;
        }

        public void Connect(Json reqjsn, ResponseReceived handler)
        {
            // Kept so that Reconnect can send the same connect request again.
            connjsn = reqjsn;
            // Set before the attempt and cleared on any exception, so IsRunning is true while
            // connecting.
            brunning = true;
            Json res = null;
            try
            {
                res = ConnectPrivate(svraddr, svrport, reqjsn);
            }
            catch (GFNetException e)
            {
                brunning = false;
                throw e;
            }
            catch (Exception e)
            {
                brunning = false;
                throw new GFNetException("connect failed.", e);
            }
            // On the errRes result, brunning is cleared but the handler still receives the result.
            if (res == errRes)
            {
                brunning = false;
            }
            else if (useCheck && checker == null)
            {
                checker = new Checker(this);
                checker.Start();
            }
            handler(res);
        }

        public virtual void Request(Json req, ResponseReceived handler)
        {
            if (!brunning)
            {
                throw new GFNetException("socket not connected.");
            }
            // The handler is stored before the packet is sent, so a response that arrives at once
            // still finds it. The server's response must carry pser back as its rser.
            long pser = NextSeq();
            lock (pending)
            {
                pending[pser] = handler;
            }
            SendInternal(new GFPacket(GFPacket.GFN_PKT_REQUEST, pser, 0, req, isEnc, isDebug, isZip, isEncZip, GetSessionKey()));
        }

        public bool IsRunning()
        {
            return brunning;
        }

        public void Close()
        {
            // The transport closes before brunning is cleared. The check thread notices the flag
            // after its sleep.
            ClosePrivate();
            brunning = false;
            WaitClose();
        }

        internal int GetTimeout()
        {
            return timeout;
        }

        internal string GetSvraddr()
        {
            return svraddr;
        }

        internal int GetSvrport()
        {
            return svrport;
        }

        internal void Reconnect()
        {
            reconcnt++;
            // isSuspended keeps the check thread from sending while the connection is rebuilt. The
            // finally clears it whether or not reconnecting works. The result of ConnectPrivate is
            // not passed on.
            isSuspended = true;
            try
            {
                brunning = true;
                ConnectPrivate(svraddr, svrport, connjsn);
            }
            catch (Exception e)
            {
                throw new GFNetException("reconnect failed.", e);
            }
            finally
            {
                isSuspended = false;
            }
        }

        internal void InformClosed()
        {
            evtHdr.ConnectionClosed();
        }

        internal void SendInternal(GFPacket pkt)
        {
            SendPrivate(pkt);
        }

        internal void PacketRcvProc(GFPacket pkt)
        {
            switch (pkt.GetPkind())
            {
                case GFPacket.GFN_PKT_EVENT:
                    evtHdr.EventReceived(pkt.GetJsn());
                    break;
                case GFPacket.GFN_PKT_REQUEST:
                    Json res = evtHdr.RequestReceived(pkt.GetJsn());
                    if (res != null)
                    {
                        // The handler's answer goes back under a new sequence number, with the
                        // request's number as its rser. A null answer sends nothing.
                        SendInternal(new GFPacket(GFPacket.GFN_PKT_RESPONSE, NextSeq(), pkt.GetPser(), res, isEnc, isDebug, isZip, isEncZip, GetSessionKey()));
                    }
                    break;
                case GFPacket.GFN_PKT_RESPONSE:
                    ResponseReceived handler;
                    lock (pending)
                    {
                        // When no handler waits under that number, Remove leaves handler null, so
                        // an unmatched or repeated response is dropped.
                        pending.Remove(pkt.GetRser(), out handler);
                    }
                    if (handler != null)
                    {
                        handler(pkt.GetJsn());
                    }
                    break;
                case GFPacket.GFN_PKT_ACCEPT:
                    ConnAccept(pkt);
                    break;
                case GFPacket.GFN_PKT_CLOSE:
                    ConnClose(pkt);
                    break;
                case GFPacket.GFN_PKT_RESENDRQ:
                    ResendRequest(pkt);
                    break;
            }
        }

        internal abstract void SendPrivate(GFPacket data);

        internal abstract Json ConnectPrivate(string host, int port, Json reqjsn);

        internal abstract void ClosePrivate();

        internal virtual int GetCheckTime()
        {
            // Check interval in milliseconds: 30 s unless a subclass overrides it.
            return 30000;
        }

        internal virtual long NextSeq()
        {
            lock (pending)
            {
                // Numbers run 1, 2, … up to 0xffffffff and then wrap to 1, so 0 is never returned.
                // Because the lock is pending's, two threads can't draw the same number at once.
                seq = seq >= 0xffffffffL ? 1 : seq + 1;
                return seq;
            }
        }

        internal virtual long GetSessionKey()
        {
            return 0;
        }

        internal virtual void WaitClose()
        {
        }

        internal virtual Json ConnAccept(GFPacket pkt)
        {
            return null;
        }

        internal virtual Json ConnClose(GFPacket pkt)
        {
            // The event handler is told before the transport closes and brunning is cleared.
            InformClosed();
            ClosePrivate();
            brunning = false;
            return null;
        }

        internal virtual Json ResendRequest(GFPacket pkt)
        {
            return null;
        }

        /**
         * sends the check packet while running; in CLS the server may answer it with an event.
         * A plain thread: it runs as long as the connection, and its requests' callbacks go through the connecting thread's context.
         */
        private class Checker
        {
            private GFNet net;
            /// <summary>
            /// Captured when the Checker is built, on the thread that calls Connect.
            /// </summary>
            private SynchronizationContext ctx = SynchronizationContext.Current;

            public Checker(GFNet net)
            {
                this.net = net;
            }

            public void Start()
            {
                Thread thread = new Thread(Run);
                thread.IsBackground = true;
                thread.Start();
            }

            private void Run()
            {
                SynchronizationContext.SetSynchronizationContext(ctx);
                while (net.brunning)
                {
                    // Sleeping first means the first check goes out one interval after Connect.
                    // Rechecking the flags afterwards means nothing is sent after a close or
                    // during a reconnect.
                    Thread.Sleep(net.GetCheckTime());
                    if (net.brunning && !net.isSuspended)
                    {
                        try
                        {
                            net.SendInternal(new GFPacket(GFPacket.GFN_PKT_CHECK, net.NextSeq(), 0, null, net.isEnc, net.isDebug, net.isZip, net.isEncZip, net.GetSessionKey()));
                        }
                        catch (Exception e)
                        {
                            // A failed send is reported to the event handler, and the loop keeps
                            // going.
                            net.evtHdr.ExceptionOccurred(e);
                        }
                    }
                }
                // Cleared on exit so that Connect can start a new check thread.
                net.checker = null;
            }
        }
    }
}
