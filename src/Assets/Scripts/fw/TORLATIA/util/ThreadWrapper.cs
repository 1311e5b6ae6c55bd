using System;
using System.Threading;
namespace TORLATIA.Util
{
    /**
     * Java-style thread: Start() runs Run() on its own background thread. Where the starting thread has a
     * synchronization context (a game's main loop), Run() counts as one operation of that context, and Send() runs
     * a callback through it.
     */
    public abstract class ThreadWrapper
    {
        private Thread thread;
        private SynchronizationContext ctx;

        public abstract void Run();

        public void Start()
        {
            ctx = SynchronizationContext.Current;
            if (ctx != null)
            {
                ctx.OperationStarted();
            }
            thread = new Thread(() =>
            {
                try
                {
                    Run();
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

        protected void Send(Action action)
        {
            if (ctx == null)
            {
                action();
            }
            else
            {
                ctx.Send(s => action(), null);
            }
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
