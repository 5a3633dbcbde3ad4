/*
 * Proxies a remote IFunction. FunctionInfo is read through the base invocation on each access. The
 * single FunctionsChanged event is held in a local delegate field; adding or removing a handler
 * runs under _eventHandlerLock, calling CheckKeepAlive on add and CheckAllowCollection once no
 * handler is left. RaiseEvent fires the local delegate when asked for "FunctionsChanged".
 */
using System;

using Cynorix;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

using Cynorix.Dtm.Functions;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
	internal class FunctionRemoteProxy : RemoteProxyBase, IFunction
	{
        #region IFunction Members
    
        event FunctionsChangedEventHandler IFunction.FunctionsChanged
        {
            add
            {
                lock (_eventHandlerLock)
                {
                    _functionsChanged += value;
                    CheckKeepAlive();
                }
            }
            remove
            {
                lock (_eventHandlerLock)
                {
                    _functionsChanged -= value;
                    // Also reached when removing from an event that already had no handlers.
                    if (_functionsChanged == null)
                    {
                        CheckAllowCollection();
                    }
                }
            }
        }
        
        FunctionInfo IFunction.FunctionInfo
        {
            get
            {
                return InvokePropertyGet<FunctionInfo>("FunctionInfo");
            }
        }

        #endregion

        public FunctionRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            :base (objectReference, managedObjectTable, remoteInvocation)
        {
        }
        /// <summary>
        /// Only the exact name "FunctionsChanged" is recognised; any other name returns null and
        /// raises nothing.
        /// </summary>
        internal override InvokeResult RaiseEvent(String eventName, Object[] parameters)
        {
            MulticastDelegate Event;
            switch (eventName)
            {
                case "FunctionsChanged":
                    Event = _functionsChanged;
                    break;
                default:
                    return null;
            }
            return DoRaiseEvent(Event, parameters);
        }

        protected override bool EventsIsRegisted()
        {
            // With one event, this is simply whether it has a subscriber.
            return (_functionsChanged != null);
        }

        private FunctionsChangedEventHandler _functionsChanged;
        private readonly Object _eventHandlerLock = new Object();
    }
}
