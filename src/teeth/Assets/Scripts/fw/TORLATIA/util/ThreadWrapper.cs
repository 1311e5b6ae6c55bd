using System;
using System.Threading;
namespace TORLATIA.Util
{
    /**
     * Java-style thread: Start() runs Run() on its own background thread. Where the starting thread has a
     * synchronization context (a game's main loop), Run() is sent through it, as one operation of that context.
     */
    public abstract class ThreadWrapper
    {
        private Thread thread;

        public abstract void Run();

        public void Start()
        {
            SynchronizationContext ctx = SynchronizationContext.Current;
            if (ctx != null)
            {
                ctx.OperationStarted();
            }
            thread = new Thread(() =>
            {
                try
                {
                    if (ctx == null)
                    {
                        Run();
                    }
                    else
                    {
                        ctx.Send(s => Run(), null);
                    }
                }
                finally
                {
                    if (ctx != null)
                    {
                        ctx.OperationCompleted();
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Join()
        {
            if (thread != null && thread != Thread.CurrentThread)
            {
                thread.Join();
            }
        }
    }
}
