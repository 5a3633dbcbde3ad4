// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix.Dtm.Ui
{
    using System;
    using Cynorix.Dtm.Functions;
    using Cynorix.Frame;
    public delegate void CloseMeRequestHandler();
    public delegate void ApplicationSpecificActionHandler();
    public delegate void StandardActionItemSetChangedHandler();
    public delegate void DataSourceChangedHandler(DataSource dataSource);
    public delegate void ParametersSummaryStateChangedHandler(ParametersSummaryState parametersSummaryState);
    public delegate void ServiceModeActiveChangedHandler(bool serviceModeIsActive);
    public enum DataSource
    {
        Instance,
        Device
    }
    public enum ParametersSummaryState
    {
        Valid,
        Invalid
    }
    public enum UiOperationMode
    {
        Modal,
        NonModal
    }
    public interface IApplicationSpecificActions
    {
        event ApplicationSpecificActionHandler ApplicationSpecificActionItemSetChanged;
        CynorixList<ApplicationSpecificActionItem> ApplicationSpecificActionItemSet { get; }
        void InvokeApplicationSpecificAction(int actionId);
    }
    public interface IStandardActions
    {
        event StandardActionItemSetChangedHandler StandardActionItemSetChanged;
        CynorixList<StandardActionItem> ActionItemSet { get; }
        void InvokeStandardAction(StandardActionId action);
    }
    public interface IDtmUiFunction
    {
        string DtmSystemGuiLabel { get; set; }
        TraceEventType TraceLevel { get; set; }
        IAsyncResult BeginInit(string dtmRootPath, int functionId, string initData, TypeInfo dtmTypeInfo, IDtmUiMessaging dtmUiMessaging, UserInfo userInfo, IFrame frame, CloseMeRequestHandler closeMeRequestCallback, Guid invokeId, bool showIdentificationArea, ProgressCallback progress, AsyncCallback callback, object asyncState);
        void EndInit(IAsyncResult asyncResult);
        IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState);
        FunctionResult EndClose(IAsyncResult asyncResult);
    }
    public interface IDtmUiControlFunction : IDtmUiFunction
    {
        object CreateControl();
        void ControlLoaded();
    }
    public interface IDtmUiFunctionModal : IDtmUiControlFunction
    {
    }
    public interface IDtmUiFunctionNonModal : IDtmUiControlFunction
    {
        event DataSourceChangedHandler DataSourceChanged;
        event ParametersSummaryStateChangedHandler ParametersSummaryStateChanged;
        event ServiceModeActiveChangedHandler ServiceModeActiveChanged;
        UiOperationMode OperationMode { get; }
        ParametersSummaryState CurrentParameterSummaryState { get; }
        DataSource CurrentDataSource { get; }
        IApplicationSpecificActions CustomActions { get; }
        IStandardActions StandardActions { get; }
    }
    public interface IDtmUiFunctionDualMode : IDtmUiFunctionNonModal
    {
    }
}
