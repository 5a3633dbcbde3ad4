/*
 * Forwards IDtmInformation to a remote object, mixing synchronous remote calls for DTM info,
 * device identification data, icons and bitmaps with a Begin/End pair for the supported-type list.
 * Every member is an explicit interface implementation, so callers reach it only through an
 * IDtmInformation reference. DtmInfoBuilderRemoteProxy derives from this class and inherits these
 * members.
 */
using System;
using System.Drawing;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;

namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    internal class DtmInformationRemoteProxy : RemoteProxyBase, IDtmInformation
    {
        public DtmInformationRemoteProxy(ObjectReference objectReference, IManagedObjectTable managedObjectTable, IGenericInvocation remoteInvocation)
            : base(objectReference, managedObjectTable, remoteInvocation)
        {
        }

        #region IDtmInformation

        DtmInfo IDtmInformation.GetDtmInfo()
        {
            return InvokeSynchroneousMethod<DtmInfo>("GetDtmInfo");
        }

        IAsyncResult IDtmInformation.BeginGetSupportedTypes(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return InvokeBeginAsyncMethod("BeginGetSupportedTypes", progress, callback, asyncState);
        }

        /// <summary>
        /// Must receive the IAsyncResult returned by BeginGetSupportedTypes.
        /// </summary>
        CynorixList<TypeInfo> IDtmInformation.EndGetSupportedTypes(IAsyncResult asyncResult)
        {
            return InvokeEndAsyncMethod<CynorixList<TypeInfo>>("EndGetSupportedTypes", asyncResult);
        }

        CynorixList<DeviceIdentInfo> IDtmInformation.GetDeviceIdentInfo(Guid typeId, BusCategory busCategory)
        {
            // The type arguments after the result type list the argument types in call order:
            // Guid, then BusCategory.
            return InvokeSynchroneousMethod<CynorixList<DeviceIdentInfo>, Guid, BusCategory>("GetDeviceIdentInfo", typeId, busCategory);
        }

        Icon IDtmInformation.GetCynorixIcon(string id)
        {
            return InvokeSynchroneousMethod<Icon, string>("GetCynorixIcon", id);
        }

        Bitmap IDtmInformation.GetCynorixBitmap(string id)
        {
            return InvokeSynchroneousMethod<Bitmap, string>("GetCynorixBitmap", id);
        }

        #endregion
    }
}
