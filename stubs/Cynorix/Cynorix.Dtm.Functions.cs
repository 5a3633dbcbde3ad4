// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix.Dtm.Functions
{
    using System;
    using Cynorix.Dtm.Ui;
    using Cynorix.Frame;
    public delegate void FunctionsChangedEventHandler();
    public enum StandardActionId
    {
        Apply,
        Cancel
    }
    [Serializable]
    public class FunctionArgument
    {
        public double Value { get; set; }
    }
    [Serializable]
    public class FunctionResult
    {
        public double Value { get; set; }
    }
    /// <summary>
    /// These four classes are empty in this stub, unlike the FDT 2 types they imitate, which
    /// describe functions and actions.
    /// </summary>
    [Serializable]
    public class FunctionInfo
    {
    }
    [Serializable]
    public class StaticFunctionInfo
    {
    }
    [Serializable]
    public class ApplicationSpecificActionItem
    {
    }
    [Serializable]
    public class StandardActionItem
    {
    }
    public interface ICommandFunction
    {
        IAsyncResult BeginExecute(int functionId, CynorixList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelExecute(IAsyncResult asyncResult);
        FunctionResult EndExecute(IAsyncResult asyncResult);
    }
    public interface IDtmUiCommandFunction : IDtmUiFunction, ICommandFunction
    {
    }
    public interface IFunction
    {
        event FunctionsChangedEventHandler FunctionsChanged;
        FunctionInfo FunctionInfo { get; }
    }
    public interface IStaticFunction
    {
        void Init(Guid staticFunctionTag, string dtmRootPath, ITrace trace, TraceEventType traceLevel);
        IAsyncResult BeginExecute(int functionId, CynorixList<FunctionArgument> parameters, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void CancelExecute(IAsyncResult asyncResult);
        FunctionResult EndExecute(IAsyncResult asyncResult);
        IAsyncResult BeginRelease(ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndRelease(IAsyncResult asyncResult);
    }
    public interface IStaticFunctionInformation
    {
        StaticFunctionInfo GetStaticFunctions(TypeInfo type);
    }
}
