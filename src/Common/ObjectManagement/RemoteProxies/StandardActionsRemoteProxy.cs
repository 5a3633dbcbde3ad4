using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;
using System.Diagnostics.CodeAnalysis;
namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// The StandardActionsRemoteProxy is a remote proxy for the IStandardActions interface.
    /// </summary>
    internal class StandardActionsRemoteProxy : RemoteProxyBase, IStandardActions
    {
        private StandardActionItemSetChangedHandler _standardActionItemSetChanged;
        private readonly object _eventHandlerLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="StandardActionsRemoteProxy"/> class.
        /// </summary>
        /// <param name="objectReference">
        /// Can be used to get information about the reference to a remote object
        /// e.g. is the remote object a delegate or an interface instance.
        /// </param>
        /// <param name="managedObjectTable">
        /// Represents a table to manage object references.
        /// Objects receives an unique object id when remoting to the client.
        /// </param>
        /// <param name="remoteInvocation">
        /// Interface to invoke remote methods e.g. if the client requests a method call on the 
        /// remote IStandardActions proxy the proxy transmits the request from the client to the DTM 
        /// via remoteInvocation.
        /// </param>
        public StandardActionsRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        #region IStandardActions Members
        event StandardActionItemSetChangedHandler IStandardActions.StandardActionItemSetChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _standardActionItemSetChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _standardActionItemSetChanged -= value;
                    if (_standardActionItemSetChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        Cynorix.CynorixList<StandardActionItem> IStandardActions.ActionItemSet
        {
            get
            {
                return InvokePropertyGet<Cynorix.CynorixList<Cynorix.Dtm.Functions.StandardActionItem>>("ActionItemSet");
            }
        }

        void IStandardActions.InvokeStandardAction(Cynorix.Dtm.Functions.StandardActionId action)
        {
            InvokeSynchroneousMethodVoid<Cynorix.Dtm.Functions.StandardActionId>("InvokeStandardAction", action);
        }
        #endregion

        #region IEvent implementation
        /// <summary>
        /// Dispatch remote event invocation, when the DTM raises an event
        /// on the remote call back proxy object.
        /// </summary>
        /// <param name="eventName">
        /// Name of the event
        /// </param>
        /// <param name="parameters">
        /// Parameter sent with this invocation
        /// </param>
        /// <returns>
        /// If the DTM has no observer, it returns a result indicating
        /// no event handler was available.
        /// </returns>
        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            System.MulticastDelegate handlerObject;
            switch (eventName)
            {
            case "StandardActionItemSetChanged":
                    handlerObject = _standardActionItemSetChanged;
                    break;
                default:
                    return null;
            }
            return DoRaiseEvent(handlerObject, parameters);
        }

        /// <summary>
        /// To check if event observer is registered for this remote proxy.
        /// This method is call only inside the _eventHandlerLock lock block.
        /// </summary>
        /// <returns>True if event is registered, false otherwise.</returns>
        protected override bool EventsIsRegisted()
        {
            return _standardActionItemSetChanged != null;
        }
        #endregion
    }
}
