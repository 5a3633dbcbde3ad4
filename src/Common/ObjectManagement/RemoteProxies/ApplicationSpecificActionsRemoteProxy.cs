/*
 * Stands in locally for a remote IApplicationSpecificActions: the item-set read and the action
 * invocation are forwarded by name through RemoteProxyBase helpers, while the one event keeps its
 * handlers here. Adding a handler calls CheckKeepAlive, and removing the last one calls
 * CheckAllowCollection. When the remote side reports the event, RaiseEvent picks the stored
 * delegate by name and hands it, with the received parameters, to DoRaiseEvent.
 */
using Cynorix.Dtm.Ui;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class ApplicationSpecificActionsRemoteProxy : RemoteProxyBase, IApplicationSpecificActions
    {
        /// <summary>
        /// All subscribed handlers combined; null means none, which EventsIsRegisted reports as
        /// false.
        /// </summary>
        private ApplicationSpecificActionHandler _applicationSpecificActionItemSetChanged;
        private readonly object _eventHandlerLock = new object();

        public ApplicationSpecificActionsRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {}

        #region IApplicationSpecificActions Members

        event ApplicationSpecificActionHandler IApplicationSpecificActions.ApplicationSpecificActionItemSetChanged
        {
            add
            {
                // Combining the handler and running the keep-alive check under one lock keeps them
                // in one step relative to a concurrent remove.
                lock (_eventHandlerLock)
                {
                    _applicationSpecificActionItemSetChanged += value;
                    CheckKeepAlive();
                }
            }

            remove
            {
                lock (_eventHandlerLock)
                {
                    _applicationSpecificActionItemSetChanged -= value;
                    // Also true when remove runs with nothing subscribed, since subtracting from
                    // null yields null.
                    if (_applicationSpecificActionItemSetChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }

        CynorixList<Cynorix.Dtm.Functions.ApplicationSpecificActionItem> IApplicationSpecificActions.ApplicationSpecificActionItemSet
        {
            get { return InvokePropertyGet<CynorixList<Cynorix.Dtm.Functions.ApplicationSpecificActionItem>>("ApplicationSpecificActionItemSet"); }
        }

        void IApplicationSpecificActions.InvokeApplicationSpecificAction(int actionId)
        {
            InvokeSynchroneousMethodVoid("InvokeApplicationSpecificAction", actionId);
        }

        #endregion

        internal override InvokeResult RaiseEvent(string eventName, object[] parameters)
        {
            System.MulticastDelegate multicastDelegate;

            // Names are matched exactly; any other name returns null rather than an InvokeResult.
            switch (eventName)
            {
                case "ApplicationSpecificActionItemSetChanged":
                    multicastDelegate = _applicationSpecificActionItemSetChanged;
                    break;

                default:
                    return null;
            }

            return DoRaiseEvent(multicastDelegate, parameters);
        }

        protected override bool EventsIsRegisted()
        {
            return _applicationSpecificActionItemSetChanged != null;
        }
    }
}
