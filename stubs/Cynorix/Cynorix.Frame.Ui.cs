// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix.Frame.Ui
{
    using System;
    using System.Windows;
    using Cynorix.Dtm.Functions;
    public delegate bool CancelEventHandler();
    [Serializable]
    public class UiFunction
    {
    }
    [Serializable]
    public class InvokeId
    {
    }
    public interface IProgressUi
    {
        void UpdateProgress(ProgressInfo progressInfo);
    }
    public interface IFrameUi
    {
        MessageBoxResult ShowMessageBox(string messageBoxText);
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption);
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button);
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
        MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult);
        IProgressUi ShowProgress(string message, CancelEventHandler cancelCallback);
        IAsyncResult BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState);
        void EndOpenDtmUi(IAsyncResult asyncResult);
        IAsyncResult BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState);
        void EndCloseDtmUi(IAsyncResult asyncResult);
        IAsyncResult BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState);
        FunctionResult EndOpenDtmUiModal(IAsyncResult asyncResult);
    }
}
