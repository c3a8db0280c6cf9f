// Stand-in for WPF's System.Windows.Threading.DispatcherTimer, which the samples' FolderViewModel
// creates. WPF's assemblies cannot load on Linux, so the tests compile the view model against this;
// Tick is raised on a thread-pool thread, as there is no dispatcher.
using System;
using System.Threading;

namespace System.Windows.Threading
{
    public class DispatcherTimer
    {
        private Timer timer;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            Stop();
            timer = new Timer(state => Tick?.Invoke(this, EventArgs.Empty), null, Interval, Interval);
        }

        public void Stop()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
