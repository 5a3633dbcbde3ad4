/*
 * Stands in for a remote IUiControl. Its one call asks the other side for the control size.
 */
namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    using System.Windows;
    using System.Windows.Threading;
    using Cynorix.ClrExtension.Common.Messages;
    using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

    internal class UiControlRemoteProxy : RemoteProxyBase, IUiControl
    {
        /// <summary>
        /// The method name sent is this constant, not the interface member name. Being internal, it
        /// can be shared with other code.
        /// </summary>
        internal const string GetControlSizeMethod = "#GetControlSize";

        public UiControlRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        { }

        System.Drawing.Size IUiControl.GetControlSize()
        {
            return InvokeSynchroneousMethod<System.Drawing.Size>(GetControlSizeMethod);
        }
    }
}
