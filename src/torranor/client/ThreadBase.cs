using System.Threading;

namespace torranor.client
{
    /// <summary>
    /// Runs OnStartup once on a background thread, then OnThreadLoop every Interval ms until it
    /// returns false or ExitThread is set. An interrupt ends the thread quietly.
    /// </summary>
    public class ThreadBase
    {
        protected object _lock = new object();
        protected Thread _thread = null;
        private bool _exitThread = false;
        private bool _isRunning = false;
        private int _interval = 0;

        public int Interval
        {
            get { lock (_lock) { return _interval; } }
            set { lock (_lock) { _interval = value; } }
        }

        public bool ExitThread
        {
            get { lock (_lock) { return _exitThread; } }
            set { lock (_lock) { _exitThread = value; } }
        }

        /// <summary>
        /// True from Start until the thread has ended.
        /// </summary>
        public bool IsRunning
        {
            get { lock (_lock) { return _isRunning; } }
        }

        public void Start()
        {
            lock (_lock)
            {
                _exitThread = false;
                _isRunning = true;
                _thread = new Thread(ThreadProc);
                _thread.IsBackground = true;
                _thread.Start();
            }
        }

        private void ThreadProc()
        {
            try
            {
                if (OnStartup())
                {
                    while (!ExitThread && OnThreadLoop())
                    {
                        Thread.Sleep(Interval);
                    }
                }
            }
            catch (ThreadInterruptedException)
            {
            }
            finally
            {
                lock (_lock)
                {
                    _isRunning = false;
                }
            }
        }

        /// <summary>
        /// Returns true to go on to the loop.
        /// </summary>
        protected virtual bool OnStartup()
        {
            return true;
        }

        /// <summary>
        /// Returns true to run again after Interval ms.
        /// </summary>
        protected virtual bool OnThreadLoop()
        {
            return true;
        }
    }
}
