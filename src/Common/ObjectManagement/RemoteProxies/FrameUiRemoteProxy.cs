/*
 * Proxies a remote IFrameUi. The five ShowMessageBox overloads and ShowProgress are forwarded
 * synchronously by name; their type arguments list the result type first and then each argument's
 * type in call order. The DTM user-interface operations follow the Begin/End asynchronous pattern.
 * All overloads pass the same name, "ShowMessageBox", so only the number and types of arguments
 * passed along differ between them.
 */
using System;

using Cynorix;
using Cynorix.Dtm.Functions;
using Cynorix.Frame.Ui;
using System.Windows;

using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class FrameUiRemoteProxy : RemoteProxyBase, IFrameUi
	{
        public FrameUiRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            :base (objectReference, managedObjectTable, remoteInvocation)
        {
        }
        #region IFrameUi Members
    
        MessageBoxResult IFrameUi.ShowMessageBox(String messageBoxText)
        {
            // When adding an overload, keep the type arguments in step with the arguments: result
            // type first, then one type per argument.
            return InvokeSynchroneousMethod<MessageBoxResult, String>("ShowMessageBox", messageBoxText);
        }
        
        MessageBoxResult IFrameUi.ShowMessageBox(String messageBoxText, String caption)
        {
            return InvokeSynchroneousMethod<MessageBoxResult, String, String>("ShowMessageBox", messageBoxText, caption);
        }
        
        MessageBoxResult IFrameUi.ShowMessageBox(String messageBoxText, String caption, MessageBoxButton button)
        {
            return InvokeSynchroneousMethod<MessageBoxResult, String, String, MessageBoxButton>
                ("ShowMessageBox", messageBoxText, caption, button);
        }
        
        MessageBoxResult IFrameUi.ShowMessageBox(String messageBoxText, String caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return InvokeSynchroneousMethod<MessageBoxResult, String, String, MessageBoxButton, MessageBoxImage>
                ("ShowMessageBox", messageBoxText, caption, button, icon);
        }
        
        MessageBoxResult IFrameUi.ShowMessageBox(String messageBoxText, String caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
        {
            return InvokeSynchroneousMethod<MessageBoxResult, String, String, MessageBoxButton, MessageBoxImage, MessageBoxResult>
                ("ShowMessageBox", messageBoxText, caption, button, icon, defaultResult);
        }
        
        IProgressUi IFrameUi.ShowProgress(String message, CancelEventHandler cancelCallback)
        {
            // The cancel callback delegate is passed along as an ordinary argument, and the
            // IProgressUi comes back from the base invocation.
            return InvokeSynchroneousMethod<IProgressUi, String, CancelEventHandler>("ShowProgress", message, cancelCallback);
        }

        IAsyncResult IFrameUi.BeginOpenDtmUi(UiFunction function, AsyncCallback callback, object asyncState)
        {
            // EndOpenDtmUi must receive the IAsyncResult returned here. This operation takes no
            // progress callback.
            return InvokeBeginAsyncMethod<UiFunction>("BeginOpenDtmUi", function, callback, asyncState);
        }

        void IFrameUi.EndOpenDtmUi(IAsyncResult asyncResult)
        {
            // Completes the non-modal open; it returns no result.
            InvokeEndAsyncMethodVoid("EndOpenDtmUi", asyncResult);
        }

        IAsyncResult IFrameUi.BeginCloseDtmUi(InvokeId invokeId, AsyncCallback callback, object asyncState)
        {
            // Closing is addressed by an InvokeId, not by the UiFunction that was opened.
            return InvokeBeginAsyncMethod<InvokeId>("BeginCloseDtmUi", invokeId, callback, asyncState);
        }

        void IFrameUi.EndCloseDtmUi(IAsyncResult asyncResult)
        {
            InvokeEndAsyncMethodVoid("EndCloseDtmUi", asyncResult);
        }

        IAsyncResult IFrameUi.BeginOpenDtmUiModal(UiFunction function, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod<UiFunction>("BeginOpenDtmUiModal", function, callback, asyncState);
        }

        FunctionResult IFrameUi.EndOpenDtmUiModal(IAsyncResult asyncResult)
        {
            // Unlike the non-modal pair, the modal end call returns a FunctionResult.
            return InvokeEndAsyncMethod<FunctionResult>("EndOpenDtmUiModal", asyncResult);
        }
        #endregion
	}
}
