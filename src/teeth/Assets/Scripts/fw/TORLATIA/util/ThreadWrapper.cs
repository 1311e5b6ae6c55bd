using System;
using System.Threading;
namespace TORLATIA.Util
{
    /**
     * Java-style thread: Start() runs Run() on its own background thread.
     */
    public abstract class ThreadWrapper
    {
        private Thread thread;

        public abstract void Run();

        public void Start()
        {
            thread = new Thread(Run);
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
