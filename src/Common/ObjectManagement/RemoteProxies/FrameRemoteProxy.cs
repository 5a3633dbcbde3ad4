/*
 * Stands in for a remote IFrame. Each of its seven read-only properties, from FrameUi through
 * CynorixVersion, is fetched through InvokePropertyGet, with the property's own name as the member
 * name. Nothing is stored in this class, so every read goes through the base invocation and yields
 * whatever it returns for the requested type.
 */
using System;

using Cynorix;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.AccessControl;
using Cynorix.Dtm.DataAccess;
using Cynorix.Frame;
using Cynorix.Frame.Ui;

using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class FrameRemoteProxy : RemoteProxyBase, IFrame
    {
        #region IFrame Members
    
        IFrameUi IFrame.FrameUi
        {
            get
            {
                // The string must equal the interface member's name, as in every getter here. The
                // type argument gives the type the result is returned as.
                return InvokePropertyGet<IFrameUi>("FrameUi");
            }
        }
        
        ITopology IFrame.Topology
        {
            get
            {
                return InvokePropertyGet<ITopology>("Topology");
            }
        }

        ITrace IFrame.Trace
        {
            get
            {
                return InvokePropertyGet<ITrace>("Trace");
            }
        }
        
        IAuditTrail IFrame.AuditTrail
        {
            get
            {
                return InvokePropertyGet<IAuditTrail>("AuditTrail");
            }
        }
        
        IProcessImageValidation IFrame.ProcessImageValidation
        {
            get
            {
                return InvokePropertyGet<IProcessImageValidation>("ProcessImageValidation");
            }
        }
        
        IPhysicalTopology IFrame.PhysicalTopology
        {
            get
            {
                return InvokePropertyGet<IPhysicalTopology>("PhysicalTopology");
            }
        }

        Version IFrame.CynorixVersion
        {
            get 
            {
                // Read the same way as the interface-typed properties, but the result is a Version
                // object.
                return InvokePropertyGet<Version>("CynorixVersion");
            }
        }
        #endregion

        public FrameRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            :base (objectReference, managedObjectTable, remoteInvocation)
        {
        }
    }
}
