/*
 * Extends the DTM information proxy with the builder members: the inherited explicit
 * IDtmInformation implementations serve the information calls, while StaticFunctions, Init and
 * Dispose are added here. Init forwards the root path, init data and trace, in that order, as one
 * synchronous remote call, and Dispose goes through DisposeRemoteProxy in the base class.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Frame;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DtmInfoBuilderRemoteProxy : DtmInformationRemoteProxy, IDtmInfoBuilder
    {
        public DtmInfoBuilderRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        IStaticFunctionInformation IDtmInfoBuilder.StaticFunctions
        {
            get
            {
                return InvokePropertyGet<IStaticFunctionInformation>("StaticFunctions");
            }
        }

        void IDisposable.Dispose()
        {
            DisposeRemoteProxy();
        }

        void IDtmInfoBuilder.Init(string dtmRootPath, string dtmInitData, ITrace trace)
        {
            InvokeSynchroneousMethodVoid("Init", dtmRootPath, dtmInitData, trace);
        }
    }
}
