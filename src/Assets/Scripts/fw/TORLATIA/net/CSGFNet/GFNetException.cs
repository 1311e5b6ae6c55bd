using System;
namespace TORLATIA.Net.CSGFNet
{
    /// <summary>
    /// Network failures; the underlying cause is kept as InnerException where there is one.
    /// </summary>
    public class GFNetException : Exception
    {
        public GFNetException(string msg) : base(msg)
        {
        }

        public GFNetException(string msg, Exception e) : base(msg, e)
        {
        }
    }

    /// <summary>
    /// Always carries the cause of the timeout.
    /// </summary>
    public class GFNetTimeoutException : GFNetException
    {
        public GFNetTimeoutException(string msg, Exception e) : base(msg, e)
        {
        }
    }
}
