// Stand-in for a vendor's device driver (DTM): a function that runs without a DTM instance.
using System;
using System.Linq;
using Cynorix;
using Cynorix.Dtm.Functions;
using Cynorix.Frame;

namespace SampleVendor.Dtm
{
    public class SampleStaticFunction : IStaticFunction
    {
        public const int SumFunctionId = 1;

        public void Init(Guid staticFunctionTag, string dtmRootPath, ITrace trace, TraceEventType traceLevel)
        {
        }

        /// <summary>
        /// Function 1 adds its arguments.
        /// </summary>
        public IAsyncResult BeginExecute(int functionId, CynorixList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            if (functionId != SumFunctionId)
            {
                throw new ArgumentOutOfRangeException("functionId", functionId, "The sample offers function 1 only.");
            }

            return SampleAsyncResult.Run(operation => new FunctionResult { Value = parameters.Sum(p => p.Value) }, callback, asyncState);
        }

        public void CancelExecute(IAsyncResult asyncResult)
        {
            SampleAsyncResult.Cancel(asyncResult);
        }

        public FunctionResult EndExecute(IAsyncResult asyncResult)
        {
            return SampleAsyncResult.End<FunctionResult>(asyncResult);
        }

        public IAsyncResult BeginRelease(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return SampleAsyncResult.Run(operation => null, callback, asyncState);
        }

        public void EndRelease(IAsyncResult asyncResult)
        {
            SampleAsyncResult.End<object>(asyncResult);
        }
    }
}
