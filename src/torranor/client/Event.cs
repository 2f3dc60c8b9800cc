using System.Threading;

namespace torranor.client
{
    /// <summary>
    /// A named system event: the first instance creates it, a later one signals it, and the
    /// first then runs the bound form's eventSignalled on the UI thread.
    /// </summary>
    public class Event
    {
        const string EventName = "TorraNor.Client.ShowMe";
        private EventWaitHandle _handle;
        private Main _form;

        public bool EventAlreadyExists()
        {
            bool createdNew;
            _handle = new EventWaitHandle(false, EventResetMode.AutoReset, EventName, out createdNew);
            return !createdNew;
        }

        public void SignalEvent()
        {
            _handle.Set();
        }

        public void SetObject(Main form)
        {
            _form = form;
            Thread thread = new Thread(WaitForSignal);
            thread.IsBackground = true;
            thread.Start();
        }

        private void WaitForSignal()
        {
            while (_handle.WaitOne())
            {
                _form.BeginInvoke(_form.eventSignalled);
            }
        }
    }
}
