/*
 * Picks and builds the client-side proxy for a remote object from the interface named in its
 * ObjectReference. The interface type is resolved once, and a chain of exact type comparisons then
 * picks one concrete proxy class. Each proxy class is built with the same three arguments: the
 * reference, the object table and the invocation channel. The four delegate types get callback
 * proxies, while IEnumerable and IEnumerator over KeyValuePair are closed at run time through
 * reflection. Any unmatched type ends in an ArgumentException, so a caller receives either a new
 * proxy or an exception, never null. The factory holds no state, and supporting a new interface
 * takes both a proxy class with that three-argument constructor and a branch here.
 */
using System;
using Cynorix.Communication;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.Reporting;
using Cynorix.Dtm.Ui;
using System.Globalization;
using Cynorix.Dtm.Channels;
using Cynorix.Dtm.AccessControl;
using Cynorix.Dtm.DataAccess;
using Cynorix.Dtm.Network;
using Cynorix.Dtm.IO;
using Cynorix.Dtm.Functions;
using Cynorix.Frame;
using Cynorix.Frame.Ui;
using Cynorix.Frame.Storage;
using Cynorix.Dtm.ProcessImage;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    /// <summary>
    /// Factory to create a remote proxy for a remote object passed by an <see cref="IObjectReference"/>.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.Maintainability", "CA1505:AvoidUnmantainableCode")]
    internal static class RemoteProxyFactory
    {
        /// <summary>
        /// Creates a new instance of <see cref="RemoteProxyBase"/>.
        /// </summary>
        /// <param name="objectReference">Describes the remote object for which the proxy is generated.</param>
        /// <param name="managedObjectTable">Object table which is used to manage the lifetime of remote objects.</param>
        /// <param name="remoteInvocation">Object which is used to execute remote methods.</param>
        /// <returns>Returns the new proxy object.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Maintainability", "CA1505:AvoidUnmantainableCode")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Microsoft.Reliability",
            "CA2000:DisposeObjectsBeforeLosingScope")]
        internal static RemoteProxyBase CreateRemoteProxy(
            ObjectReference objectReference,
            IManagedObjectTable managedObjectTable,
            IGenericInvocation remoteInvocation)
        {
            // Every later decision keys on this Type object alone. The rest of the reference is
            // only passed through unchanged to the chosen proxy's constructor, so two references
            // naming the same interface always yield the same proxy class.
            Type interfaceType = TypeParser.GetType(objectReference.ImplementedInterface);

            // Left without an initializer on purpose, so C# definite assignment forces every
            // branch to set it; that is why the unmatched generic cases and the final else assign
            // null explicitly rather than leaving it unset.
            RemoteProxyBase remoteProxy;
            // Each test is an exact Type equality, not an assignability check, so an interface
            // that merely derives from a listed one, or implements it, falls through. Because
            // equality is exact, the order of the branches does not change which proxy is chosen.
            // For example, IDtmUiFunctionModal and IDtmUiFunction each reach their own branch,
            // whichever comes first. A branch must name exactly the interface type that the
            // ObjectReference resolves to. The four delegate types near the end map to callback
            // proxies, which are assignable to RemoteProxyBase just like the interface proxies.
            if (interfaceType == typeof(Cynorix.Dtm.Ui.IApplicationSpecificActions))
                remoteProxy = new ApplicationSpecificActionsRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.IAuditTrail))
                remoteProxy = new AuditTrailRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.Channels.IChannels))
                remoteProxy = new ChannelsRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.IChildDtmEvents))
                remoteProxy = new ChildDtmEventsRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.Functions.ICommandFunction))
                remoteProxy = new CommandFunctionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.ICommunicationChannelProxy))
                remoteProxy = new CommunicationChannelProxyRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Communication.ICommunicationChannel))
                remoteProxy = new CommunicationChannelRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Communication.ICommunication))
                remoteProxy = new CommunicationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.IComparison))
                remoteProxy = new ComparisonRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.Storage.IDataset))
                remoteProxy = new DatasetRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.Storage.IDataSubsetDictionary))
                remoteProxy = new DataSubsetDictionaryRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.Storage.IDataSubset))
                remoteProxy = new DataSubsetRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.AccessControl.IDeviceCustomConfiguration))
                remoteProxy = new DeviceCustomConfigurationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.DataAccess.IDeviceData))
                remoteProxy = new DeviceDataRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.IDtmInfoBuilder))
                remoteProxy = new DtmInfoBuilderRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.IDtmInformation))
                remoteProxy = new DtmInformationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.IDtmMessaging))
                remoteProxy = new DtmMessagingRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.IDtmProxy))
                remoteProxy = new DtmProxyRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.IDtmProxyRoleAccess))
                remoteProxy = new DtmProxyRoleAccessRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.IDtm))
                remoteProxy = new DtmRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.IDtmRoleAccess))
                remoteProxy = new DtmRoleAccessRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(IDtmUiCommandFunction))
                remoteProxy = new DtmUiCommandFunctionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.Ui.IDtmUiControlFunction))
                remoteProxy = new DtmUiControlFunctionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.Ui.IDtmUiFunctionModal))
                remoteProxy = new DtmUiFunctionModalRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.Ui.IDtmUiFunctionNonModal))
                remoteProxy = new DtmUiFunctionNonModalRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(IDtmUiFunctionDualMode))
                remoteProxy = new DtmUiFunctionDualModeRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.Ui.IDtmUiFunction))
                remoteProxy = new DtmUiFunctionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.IDtmUiMessaging))
                remoteProxy = new DtmUiMessagingRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.IFrame))
                remoteProxy = new FrameRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.Ui.IFrameUi))
                remoteProxy = new FrameUiRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.Functions.IFunction))
                remoteProxy = new FunctionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.IHardwareInformation))
                remoteProxy = new HardwareInformationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.AccessControl.IInstanceCustomConfiguration))
                remoteProxy = new InstanceCustomConfigurationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.DataAccess.IInstanceData))
                remoteProxy = new InstanceDataRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.Network.INetworkData))
                remoteProxy = new NetworkDataRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.INetworkInfoValidation))
                remoteProxy = new NetworkInfoValidationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.IOnlineOperation))
                remoteProxy = new OnlineOperationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.Network.IPorts))
                remoteProxy = new PortsRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.IPhysicalTopology))
                remoteProxy = new PhysicalTopologyRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.IO.IProcessData))
                remoteProxy = new ProcessDataRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.ProcessImage.IProcessImage))
                remoteProxy = new ProcessImageRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.IProcessImageValidation))
                remoteProxy = new ProcessImageValidationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.Ui.IProgressUi))
                remoteProxy = new ProgressUiRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.IReporting))
                remoteProxy = new ReportingRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Communication.IScanning))
                remoteProxy = new ScanningRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.Ui.IStandardActions))
                remoteProxy = new StandardActionsRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.Functions.IStaticFunction))
                remoteProxy = new StaticFunctionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.Functions.IStaticFunctionInformation))
                remoteProxy = new StaticFunctionInformationRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Communication.ISubscription))
                remoteProxy = new SubscriptionRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Communication.ISubTopology))
                remoteProxy = new SubTopologyRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.ITopology))
                remoteProxy = new TopologyRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.ITrace))
                remoteProxy = new TraceRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(IUiControl))
                remoteProxy = new UiControlRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(IUiStatusFacade))
                remoteProxy = new UiStatusFacadeRemoteProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Dtm.Ui.CloseMeRequestHandler))
                remoteProxy = new CloseMeRequestHandlerProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Communication.AbortCallback))
                remoteProxy = new AbortCallbackProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Communication.SubscriptionCallback))
                remoteProxy = new SubscriptionCallbackProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType == typeof(Cynorix.Frame.Ui.CancelEventHandler))
                remoteProxy = new CancelEventHandlerProxy(objectReference, managedObjectTable, remoteInvocation);
            else if (interfaceType.IsGenericType &&
            interfaceType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerable<>))
            {
                // A closed IEnumerable<T> has exactly one generic argument, so index 0 is always
                // present here. It is T itself, for example KeyValuePair<string, int>, and not the
                // element's own arguments.
                var genericArgumentType = interfaceType.GetGenericArguments()[0];
                // Only sequences of key/value pairs are supported. For
                // IEnumerable<KeyValuePair<string, int>>, GetGenericArguments on the pair yields
                // [string, int], and MakeGenericType turns that into EnumerableProxy<string, int>.
                // For IEnumerable<string>, string is not generic, so the proxy stays null and the
                // call ends in the exception below. Activator.CreateInstance with an argument list
                // binds only to a public instance constructor matching these three arguments, and
                // wraps any exception that constructor throws in a TargetInvocationException.
                if (genericArgumentType.IsGenericType && genericArgumentType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.KeyValuePair<,>))
                    remoteProxy =
                        (RemoteProxyBase)Activator.CreateInstance(
                            typeof(EnumerableProxy<,>).MakeGenericType(genericArgumentType.GetGenericArguments()),
                            objectReference,
                            managedObjectTable,
                            remoteInvocation);
                else
                    remoteProxy = null;
            }
            else if (interfaceType.IsGenericType &&
            interfaceType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.IEnumerator<>))
            {
                // Mirrors the IEnumerable branch: index 0 is the single element type of the closed
                // IEnumerator<T>.
                var genericArgumentType = interfaceType.GetGenericArguments()[0];
                // Same rule as for sequences: IEnumerator<KeyValuePair<Guid, string>> becomes
                // EnumeratorProxy<Guid, string>, and any other element type leaves null.
                if (genericArgumentType.IsGenericType && genericArgumentType.GetGenericTypeDefinition() == typeof(System.Collections.Generic.KeyValuePair<,>))
                    remoteProxy =
                        (RemoteProxyBase)Activator.CreateInstance(
                            typeof(EnumeratorProxy<,>).MakeGenericType(genericArgumentType.GetGenericArguments()),
                            objectReference,
                            managedObjectTable,
                            remoteInvocation);
                else
                    remoteProxy = null;
            }
            else
                remoteProxy = null;

            // The single failure point for every unmatched path: an unknown interface, or a
            // generic sequence or enumerator whose element is not a KeyValuePair. The message uses
            // the invariant culture and the type's full name, and the parameter name points at
            // objectReference.
            if (remoteProxy == null)
                throw new ArgumentException(
                    string.Format(System.Globalization.CultureInfo.InvariantCulture, "ObjectReference references an interface {0} which is not supported.", interfaceType.FullName),
                    "objectReference");

            // Never null here, because the check above has already thrown for that case. The new
            // proxy is handed to the caller, and this method does not dispose it.
            return remoteProxy;
        }
    }
}
