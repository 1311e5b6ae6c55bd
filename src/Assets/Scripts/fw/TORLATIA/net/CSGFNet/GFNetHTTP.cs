/*
 * Performs one HTTP/1.1 GET or POST over a raw TCP socket, optionally wrapped in TLS, and returns
 * the body as bytes. A private instance serves each request. The constructor splits the URL into
 * host, port, path and query. ProcessStream connects, writes the request through WriteHeader,
 * parses the status and framing headers with ReadLine, and returns a stream limited to the body.
 * GetResource reads that stream into a byte array, while GetResources posts a list of item names
 * to a data.list path and splits the reply into named byte arrays. Any failure inside
 * ProcessStream closes the stream and socket through Cancel before the GFNetException reaches the
 * caller.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.IO;
using System.Text;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using TORLATIA.Util;
namespace TORLATIA.Net.CSGFNet
{
    /// <summary>
    /// Each instance handles a single request and is not reused; Destroy and Cancel only tear down
    /// the connection it opened.
    /// </summary>
    public class GFNetHTTP : IDestroyer
    {

        private string host;
        private int port;
        /// <summary>
        /// Query string as UTF-8 bytes, empty when the URL has no '?'. GET appends it to the path
        /// and POST sends it as the body.
        /// </summary>
        private byte[] prams;
        private string uri;
        /// <summary>
        /// Buffered response stream over the socket or TLS layer; set by ProcessStream and closed
        /// by Cancel.
        /// </summary>
        private Stream strm;
        /// <summary>
        /// Milliseconds, applied to the connect and to every send and receive.
        /// </summary>
        private int timeout;
        private Socket sock;
        private bool isSsl;
        private Hashtable cheaders;
        private bool isPost;
        private bool isDefaultPort;
        /// <summary>
        /// Name the server is authenticated as under TLS; when null, ParseUrl sets it to host, with
        /// ':port' added for a non-default port.
        /// </summary>
        private string cnhost;

        private GFNetHTTP(string url, int timeout, Hashtable customHeaders, bool isPost, string cnhost)
        {
            isSsl = false;
            this.timeout = timeout;
            cheaders = customHeaders;
            this.isPost = isPost;
            this.cnhost = cnhost;
            // ParseUrl runs after cnhost is stored because it fills that field in when it is null.
            ParseUrl(url);
        }

        private void ParseUrl(string url)
        {
            int pos = 0;
            if (url.StartsWith("http://"))
            {
                pos += 7;
            }
            else if (url.StartsWith("https://"))
            {
                pos += 8;
                isSsl = true;
            }
            else
            {
                throw new GFNetException("unknown scheme for '" + url + "'");
            }

            int pos2 = url.IndexOf(':', pos);
            int pos3 = url.IndexOf('/', pos);

            if (pos3 > -1)
            {
                // A colon counts as a port separator only when it comes before the first slash
                // after the host.
                if (pos2 > -1 && pos2 < pos3)
                {
                    // with port
                    host = url.Substring(pos, pos2 - pos);
                    // A non-numeric port makes Convert.ToInt32 throw FormatException out of the
                    // constructor.
                    port = Convert.ToInt32(url.Substring(pos2 + 1, pos3 - (pos2 + 1)));
                }
                else
                {
                    host = url.Substring(pos, pos3 - pos);
                    port = isSsl ? 443 : 80;
                    isDefaultPort = true;
                }
                // The search for '?' starts at the path, so only a '?' after the first slash
                // counts.
                pos2 = url.IndexOf('?', pos3);
                if (pos2 > -1)
                {
                    prams = Encoding.UTF8.GetBytes(url.Substring(pos2 + 1));
                    uri = url.Substring(pos3, pos2 - pos3);
                }
                else
                {
                    prams = new byte[0];
                    uri = url.Substring(pos3);
                }
            }
            else if (pos > -1)
            {
                // No slash at all: everything after the scheme becomes the host, and the path is
                // '/'.
                host = url.Substring(pos);
                port = isSsl ? 443 : 80;
                uri = "/";
                isDefaultPort = true;
            }
            else
            {
                throw new GFNetException("unrecognized URL '" + url + "'");
            }

            if (cnhost == null)
            {
                cnhost = host + (isDefaultPort ? string.Empty : ":" + port);
            }

        }

        /// <summary>
        /// Reads one line byte by byte, dropping every CR and stopping at LF, so both CRLF and bare
        /// LF endings work. Each byte becomes one char, so only single-byte text comes through
        /// intact. Returns an empty string for a blank line and at end of stream; if the stream
        /// ends mid-line, it returns the partial text.
        /// </summary>
        private static string ReadLine(Stream strm)
        {
            StringBuilder sb = new StringBuilder();
            int c;
            while ((c = strm.ReadByte()) >= 0)
            {
                if (c == '\r')
                {
                    continue; // ignore
                }
                if (c == '\n')
                {
                    break;
                }
                sb.Append((char)c);
            }
            return sb.ToString();

        }

        /// <summary>
        /// Appends CRLF and writes the line as ASCII; any write error is rethrown as GFNetException
        /// with the cause attached.
        /// </summary>
        private static void WriteLine(Stream os, string line)
        {
            try
            {

                byte[] data = Encoding.ASCII.GetBytes(line + "\r\n");
                os.Write(data, 0, data.Length);

            }
            catch (Exception e)
            {
                throw new GFNetException("write to output stream failed.", e);
            }
        }

        /// <summary>
        /// Writes the request line, fixed headers, custom headers and the blank separator line,
        /// then the form body for POST, and flushes. For GET the query goes on the request line.
        /// For POST it becomes the body, and Content-Length counts UTF-8 bytes, not characters.
        /// </summary>
        private void WriteHeader(Stream os)
        {
            if (isPost)
            {
                // write HTTP request header.
                WriteLine(os, "POST " + uri + " HTTP/1.1");
            }
            else
            {
                // write HTTP request header.
                string suri = uri;
                // An empty query adds no '?' to the path.
                if (prams != null && !StrUtils.IsNull(StrUtils.GetString(prams)))
                {
                    suri += "?" + StrUtils.GetString(prams);
                }
                WriteLine(os, "GET " + suri + " HTTP/1.1");
            }

            WriteLine(os, "User-Agent: TORLATIA.Net.CSGFNet.GFNetHTTP");
            // Follows the same port rule as cnhost: the port appears only when the URL gave one.
            WriteLine(os, "Host: " + host + (isDefaultPort ? string.Empty : ":" + port));
            WriteLine(os, "Accept: */*");
            if (cheaders != null)
            {
                IDictionaryEnumerator i = cheaders.GetEnumerator();
                DictionaryEntry ent;
                while (i.MoveNext())
                {
                    ent = (DictionaryEntry)i.Current;
                    // Keys and values are cast to string, so a non-string entry throws
                    // InvalidCastException, which ProcessStream wraps in GFNetException.
                    WriteLine(os, (string)ent.Key + ": " + (string)ent.Value);
                }
            }

            if (isPost)
            {
                WriteLine(os, "Content-Type: application/x-www-form-urlencoded");

                byte[] b = Encoding.UTF8.GetBytes(StrUtils.GetString(prams));
                WriteLine(os, "Content-Length: " + (b.Length));

                // last header line
                WriteLine(os, string.Empty);

                // body
                os.Write(b, 0, b.Length);

            }
            else
            {
                // last header line
                WriteLine(os, string.Empty);
            }

            os.Flush();

        }


        /// <summary>
        /// Lets an owner tear down an in-flight request the same way Cancel does.
        /// </summary>
        public void Destroy()
        {
            Cancel();
        }

        /// <summary>
        /// Opens the connection, sends the request and reads the header block, then returns a
        /// stream that yields only the body. The caller owns the returned stream. On any failure,
        /// the finally block calls Cancel so nothing stays open.
        /// </summary>
        private Stream ProcessStream()
        {

            bool failed = false;
            try
            {
                int length = 0;
                int status = 200;

                string reason = string.Empty;
                bool chunked = false;

                sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

                // ConnectTimeouted returns false when the connect did not finish within timeout;
                // in that case the waiter thread has closed the socket.
                bool conned = GFNetUtils.ConnectTimeouted(sock, host, port, timeout);

                if (!conned)
                {
                    throw new GFNetException("Connect failed to " + host + ":" + port);
                }

                // Set after connecting, so the TLS handshake and the request exchange also give up
                // after timeout.
                sock.ReceiveTimeout = timeout;
                sock.SendTimeout = timeout;

                Stream ns = new NetworkStream(sock);

                if (isSsl)
                {
                    // Certificate checks are left entirely to CertManager.Validate; its result
                    // decides whether the handshake succeeds.
                    SslStream ssl = new SslStream(
                        ns,
                        false,
                        new RemoteCertificateValidationCallback(delegate (System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
                        {
                            return CertManager.Validate(certificate, chain, sslPolicyErrors);
                        })
                       );

                    // The server is authenticated as cnhost, not as the connect host; a custom
                    // cnhost separates the two. No client certificates are offered and revocation
                    // checking is off.
                    ssl.AuthenticateAsClient(cnhost, null, SslProtocols.None, false);
                    ns = ssl;

                }
                strm = new BufferedStream(ns);

                WriteHeader(strm);
                strm.Flush();

                string line;
                // Header loop: ReadLine returns an empty line at the blank line that ends the
                // headers, and the loop stops once StrUtils.IsNull accepts the line. Only the
                // status line, Content-Length and Transfer-Encoding are used; other headers are
                // read and ignored.
                while (!StrUtils.IsNull(line = ReadLine(strm)))
                {

                    if (line.StartsWith("HTTP/"))
                    {
                        // parse HTTP status line
                        int idx = line.IndexOf(' ') + 1;
                        // Example: 'HTTP/1.1 404 Not Found' gives idx 9, idx2 12, status 404 and
                        // reason 'Not Found'.
                        int idx2 = line.IndexOf(' ', idx);
                        status = Convert.ToInt32(line.Substring(idx, idx2 - idx));
                        reason = line.Substring(idx2 + 1);
                    }
                    else if (line.StartsWith("Content-Length", StringComparison.OrdinalIgnoreCase))
                    {
                        string s = line.Substring(line.IndexOf(':') + 1);
                        length = Convert.ToInt32(s.Trim());
                    }
                    else if (line.StartsWith("Transfer-Encoding", StringComparison.OrdinalIgnoreCase))
                    {
                        string s = line.Substring(line.IndexOf(':') + 1);
                        // The search is case-sensitive; any value containing 'chunked' switches to
                        // chunked decoding.
                        chunked = s.IndexOf("chunked") > -1;
                    }
                }

                // throw exception on error
                if (status < 200 || status >= 300)
                {
                    // For a non-2xx status, the body is read to its end with the same framing a
                    // success would use. Then an exception carrying the status and reason is
                    // thrown, which the generic catch below wraps as GFNetException.
                    Stream ins = strm;
                    if (chunked)
                    {
                        ins = new ChunkedStream(strm, this);
                    }
                    else if (length > 0)
                    {
                        ins = new SizedStream(strm, length, this);

                    }
                    MemoryStream bos = new MemoryStream();
                    byte[] d = new byte[1024];
                    int n;
                    while ((n = StrUtils.Read(ins, d)) > -1)
                    {
                        if (n > 0)
                        {
                            bos.Write(d, 0, n);
                        }
                    }

                    throw new Exception("Server returned error(" + status + ":" + reason + ")");

                }


                // wrap the response stream based on response header
                if (chunked)
                {
                    // Chunked encoding wins when both chunked and Content-Length appear.
                    return new ChunkedStream(strm, this);
                }
                else if (length > 0)
                {
                    return new SizedStream(strm, length, this);
                }
                else
                {
                    // A response with neither chunked encoding nor a positive Content-Length is
                    // rejected, including one whose length is zero.
                    throw new GFNetException("response has no Content-Length data");
                }



            }
            catch (GFNetException e)
            {
                // GFNetExceptions pass through unchanged; anything else is printed and wrapped.
                failed = true;

                throw e;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.StackTrace);
                failed = true;
                throw new GFNetException("HTTP process failed.", e);
            }
            finally
            {
                // Cleanup runs only on failure; on success the connection must stay open for the
                // returned body stream.
                if (failed)
                {
                    Cancel();
                }
            }
        }


        /// <summary>
        /// Closes the stream and then the socket and swallows every error, so it can be called when
        /// either was never created or is already closed.
        /// </summary>
        public void Cancel()
        {

            try
            {

                strm.Close();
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


        }

        /// <summary>
        /// Plain GET with no TLS name override and no extra headers.
        /// </summary>
        public static byte[] GetResource(string url, int timeout)
        {
            return GetResource(url, timeout, false, null, null);
        }

        public static byte[] GetResource(string url, int timeout, bool isPost, string cnhost)
        {
            return GetResource(url, timeout, isPost, cnhost, null);
        }

        public static byte[] GetResource(string url, int timeout, bool isPost, Hashtable additionalHeaders)
        {
            return GetResource(url, timeout, isPost, null, additionalHeaders);
        }

        /// <summary>
        /// Runs one request and collects the whole body in memory. The loop ends when StrUtils.Read
        /// returns -1 and skips reads that return 0. The body stream is closed even if reading
        /// fails. If ProcessStream itself throws, the error propagates before any stream exists.
        /// </summary>
        public static byte[] GetResource(string url, int timeout, bool isPost, string cnhost, Hashtable additionalHeaders)
        {

            GFNetHTTP Http = new GFNetHTTP(url, timeout, additionalHeaders, isPost, cnhost);

            Stream ins = Http.ProcessStream();
            MemoryStream bos = new MemoryStream();
            try
            {
                byte[] d = new byte[1024];
                int n;
                while ((n = StrUtils.Read(ins, d)) > -1)
                {
                    if (n > 0)
                    {
                        bos.Write(d, 0, n);
                    }
                }
            }
            finally
            {
                try
                {

                    ins.Close();
                }
                catch (Exception e)
                {
                }
            }
            return bos.ToArray();
        }

        /// <summary>
        /// Fetches several items with one POST to baseurl plus 'data.list', sending the names
        /// comma-joined as the form body. The reply is a count line, then for each item a name
        /// line, a size line, exactly that many raw bytes and one more line that is skipped.
        /// Example: items a and b send 'a,b'. A reply of '2', 'a', '3', three bytes, a line end,
        /// 'b', '0', a line end yields 3 bytes under 'a' and an empty array under 'b'. A repeated
        /// name keeps the later bytes.
        /// </summary>
        public static Hashtable GetResources(string baseurl, string[] items, int timeout)
        {

            StringBuilder sburl = new StringBuilder(baseurl);
            // The slash is added only when missing, so 'x' and 'x/' both lead to 'x/data.list'.
            if (!baseurl.EndsWith("/"))
            {
                sburl.Append('/');
            }
            sburl.Append("data.list");
            for (int i = 0; i < items.Length; i++)
            {
                if (i == 0)
                {
                    sburl.Append('?');
                }
                else
                {
                    sburl.Append(',');
                }
                sburl.Append(items[i]);
            }

            // Because this is a POST, the '?' part of the URL goes into the request body.
            GFNetHTTP Http = new GFNetHTTP(sburl.ToString(), timeout, null, true, null);

            Stream ins = Http.ProcessStream();

            Hashtable items0 = new Hashtable();

            try
            {


                string line = ReadLine(ins);
                int len0 = Convert.ToInt32(line);

                byte[] b;
                for (int cnt = 0; cnt < len0; cnt++)
                {
                    string name0 = ReadLine(ins);
                    string sz0 = ReadLine(ins);
                    int sz = Convert.ToInt32(sz0);
                    b = new byte[sz];
                    int pos = 0;
                    int len = 0;
                    // Keeps reading until sz bytes are in or Read returns -1; a short total fails
                    // the check below.
                    while (len > -1 && pos < sz)
                    {
                        len = ins.Read(b, pos, sz - pos);
                        if (len > 0)
                        {

                            pos += len;
                        }
                    }

                    if (pos != sz)
                    {
                        throw new GFNetException("received file size does not match.");
                    }

                    items0[name0] = b;

                    // Consumes the line break that follows each item's data.
                    ReadLine(ins);

                }
            }
            catch (Exception e)
            {
                // Any read or parse error, including a bad count or size line, is rethrown as
                // GFNetException.
                throw new GFNetException("cannot read response", e);
            }
            finally
            {
                try
                {


                    ins.Close();
                }
                catch (Exception e)
                {
                }
            }

            return items0;
        }
    }
}
