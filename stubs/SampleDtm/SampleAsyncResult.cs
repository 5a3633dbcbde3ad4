// Stand-in for a vendor's device driver (DTM): the asynchronous operation its Begin/End pairs run.
using System;
using System.Threading;

namespace SampleVendor.Dtm
{
    internal sealed class SampleAsyncResult : IAsyncResult
    {
        private readonly ManualResetEvent _done = new ManualResetEvent(false);
        private readonly AsyncCallback _callback;
        private object _result;
        private Exception _error;

        private SampleAsyncResult(AsyncCallback callback, object asyncState)
        {
            this._callback = callback;
            this.AsyncState = asyncState;
        }

        public object AsyncState { get; private set; }

        public WaitHandle AsyncWaitHandle
        {
            get { return this._done; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return this._done.WaitOne(0); }
        }

        public bool CancelRequested { get; private set; }

        /// <summary>
        /// Runs the work on the thread pool; the callback follows its completion.
        /// </summary>
        public static IAsyncResult Run(Func<SampleAsyncResult, object> work, AsyncCallback callback, object asyncState)
        {
            var asyncResult = new SampleAsyncResult(callback, asyncState);
            ThreadPool.QueueUserWorkItem(state => asyncResult.Complete(work));
            return asyncResult;
        }

        public static void Cancel(IAsyncResult asyncResult)
        {
            ((SampleAsyncResult)asyncResult).CancelRequested = true;
        }

        public static T End<T>(IAsyncResult asyncResult)
        {
            var sampleAsyncResult = (SampleAsyncResult)asyncResult;
            sampleAsyncResult._done.WaitOne();
            if (sampleAsyncResult._error != null)
            {
                throw sampleAsyncResult._error;
            }

            return (T)sampleAsyncResult._result;
        }

        private void Complete(Func<SampleAsyncResult, object> work)
        {
            try
            {
                this._result = work(this);
            }
            catch (Exception e)
            {
                this._error = e;
            }

            this._done.Set();
            if (this._callback != null)
            {
                this._callback(this);
            }
        }
    }
}
