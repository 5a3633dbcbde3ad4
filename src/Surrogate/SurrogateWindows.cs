/*
 * Runs a separate STA thread with a message loop and moves every window operation onto it through
 * a hidden Control's Invoke, so forms are created, shown and closed only on that thread. Host
 * windows are kept by Guid in a dictionary that only the UI thread touches. A window closed by
 * hand becomes a request to the frame, and it really closes only through CloseHostWindow.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Cynorix.ClrExtension.Common;
using Cynorix.Dtm.Ui;

namespace Cynorix.ClrExtension.Surrogate
{
    /// <summary>
    /// The surrogate's UI thread and the windows it owns for DTM user interfaces.
    /// </summary>
    internal sealed class SurrogateWindows : IDisposable
    {
        private readonly Dictionary<Guid, Form> _hostWindows = new Dictionary<Guid, Form>();
        private Control _uiThread;

        public SurrogateWindows()
        {
            var started = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                this._uiThread = new Control();
                var handle = this._uiThread.Handle; // binds the control to this thread
                // Signalled only after the handle exists, so the constructor never returns with a
                // control that Invoke cannot yet use.
                started.Set();
                // Runs the message loop with no main form until Dispose calls ExitThread on this
                // thread.
                Application.Run();
            }) { IsBackground = true, Name = "Surrogate UI" };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            started.WaitOne();
        }

        /// <summary>
        /// Makes a window that holds the UI function's control; closing it by hand only asks the frame, through closeRequest.
        /// </summary>
        public HostWindowReference CreateHostWindow(IDtmUiControlFunction uiFunction, Action<HostWindowReference> closeRequest)
        {
            var reference = new HostWindowReference(Guid.NewGuid());
            this.OnUiThread(() =>
            {
                var window = CreateWindow(uiFunction);
                window.Text = uiFunction.DtmSystemGuiLabel;
                window.FormClosing += (sender, e) =>
                {
                    // While the window is still in the dictionary, the close is cancelled and the
                    // request is queued to the thread pool, which keeps this UI thread free.
                    // CloseHostWindow removes the entry before it calls Close, so its own close
                    // goes through.
                    if (this._hostWindows.ContainsKey(reference.Id))
                    {
                        e.Cancel = true;
                        ThreadPool.QueueUserWorkItem(state => closeRequest(reference));
                    }
                };
                this._hostWindows.Add(reference.Id, window);
            });
            return reference;
        }

        public IntPtr ShowHostWindow(HostWindowReference reference)
        {
            return this.OnUiThread(() =>
            {
                // The dictionary indexer throws KeyNotFoundException for a reference that is
                // unknown or already closed.
                var window = this._hostWindows[reference.Id];
                window.Show();
                return window.Handle;
            });
        }

        public void CloseHostWindow(HostWindowReference reference)
        {
            this.OnUiThread(() =>
            {
                var window = this._hostWindows[reference.Id];
                this._hostWindows.Remove(reference.Id);
                window.Close();
                window.Dispose();
            });
        }

        /// <summary>
        /// Makes a borderless window that holds the UI function's control, for the frame to parent.
        /// </summary>
        public IntPtr CreateClientWindow(IDtmUiControlFunction uiFunction)
        {
            return this.OnUiThread(() =>
            {
                var window = CreateWindow(uiFunction);
                window.FormBorderStyle = FormBorderStyle.None;
                window.ShowInTaskbar = false;
                // Reading Handle creates the native window without showing it.
                return window.Handle;
            });
        }

        public void Dispose()
        {
            this.OnUiThread(() =>
            {
                this._hostWindows.Clear();
                Application.ExitThread();
            });
        }

        private static Form CreateWindow(IDtmUiControlFunction uiFunction)
        {
            // The cast throws unless CreateControl returns a Windows Forms Control.
            var control = (Control)uiFunction.CreateControl();
            // Sizes the form's client area to the control's preferred size before docking makes
            // the control fill it.
            var window = new Form { ClientSize = control.PreferredSize };
            control.Dock = DockStyle.Fill;
            window.Controls.Add(control);
            return window;
        }

        private void OnUiThread(Action action)
        {
            // Control.Invoke runs the delegate on the UI thread and waits, and an exception from
            // the delegate is rethrown to the caller.
            this._uiThread.Invoke(action);
        }

        private T OnUiThread<T>(Func<T> action)
        {
            // The cast unboxes value types such as IntPtr, which Invoke returns as object.
            return (T)this._uiThread.Invoke(action);
        }
    }
}
