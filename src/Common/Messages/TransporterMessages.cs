/*
 * Defines the serializable request and response pairs that the frame and the surrogate exchange
 * over the pipe. Every message carries a MessageId, and requests and responses derive from
 * separate abstract bases. Each concrete request here has a response type named to match it. The
 * loading requests share LoadRequest's loading info, and their responses share LoadResponse's
 * resolved root path.
 */
using System;
using System.Collections.Generic;

namespace Cynorix.ClrExtension.Common.Messages
{
    [Serializable]
    internal abstract class TransporterMessage
    {
        public long MessageId { get; set; }
    }

    [Serializable]
    internal abstract class TransporterRequest : TransporterMessage
    {
    }

    [Serializable]
    internal abstract class TransporterResponse : TransporterMessage
    {
    }

    /// <summary>
    /// Answers a request whose handler failed.
    /// </summary>
    [Serializable]
    internal class InternalErrorResponse : TransporterResponse
    {
        public InternalErrorResponse(Exception exception)
        {
            // Keeps only the full type name and the message, not the exception itself, so the
            // response serializes even when the exception type cannot.
            this.ExceptionType = exception.GetType().FullName;
            this.Message = exception.Message;
        }

        public string ExceptionType { get; private set; }

        public string Message { get; private set; }
    }

    [Serializable]
    internal class InvokeMethodRequest : TransporterRequest
    {
        public InvokeMethodRequest(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
        {
            this.Target = target;
            this.Method = method;
            // Copies the carriers into a new list; null stays null rather than becoming an empty
            // list.
            this.ParameterCarriers = parameterCarriers == null ? null : new List<ParameterCarrier>(parameterCarriers);
        }

        public ObjectReference Target { get; private set; }

        public MethodReference Method { get; private set; }

        public List<ParameterCarrier> ParameterCarriers { get; private set; }
    }

    [Serializable]
    internal class InvokeMethodResponse : TransporterResponse
    {
        public InvokeResult InvokeResult { get; set; }
    }

    [Serializable]
    internal class DisposeRequest : TransporterRequest
    {
        public ObjectReference Target { get; set; }
    }

    [Serializable]
    internal class DisposeResponse : TransporterResponse
    {
    }

    [Serializable]
    internal class InitializeRequest : TransporterRequest
    {
        public string InteractionManagerConfiguration { get; set; }

        public string AppDomainExtensionConfiguration { get; set; }
    }

    [Serializable]
    internal class InitializeResponse : TransporterResponse
    {
    }

    [Serializable]
    internal abstract class LoadRequest : TransporterRequest
    {
        public DtmObjectLoadingInfo LoadingInfo { get; set; }
    }

    [Serializable]
    internal abstract class LoadResponse : TransporterResponse
    {
        /// <summary>
        /// SurrogateManager fills this from the loading info after it creates the object, so it
        /// holds the assembly's folder when the request gave no root path.
        /// </summary>
        public string ResolvedDtmRootPath { get; set; }
    }

    [Serializable]
    internal class LoadDtmRequest : LoadRequest
    {
        /// <summary>
        /// Applied to the surrogate's handling thread before the DTM is created; null or empty
        /// leaves the thread's culture as it is.
        /// </summary>
        public string UiCulture { get; set; }
    }

    [Serializable]
    internal class LoadDtmResponse : LoadResponse
    {
        public ObjectReference DtmReference { get; set; }
    }

    [Serializable]
    internal class LoadDtmUiRequest : LoadRequest
    {
        public string UiCulture { get; set; }
    }

    [Serializable]
    internal class LoadDtmUiResponse : LoadResponse
    {
        public ObjectReference DtmUiReference { get; set; }
    }

    /// <summary>
    /// Carries no UI culture, unlike the DTM and UI loading requests.
    /// </summary>
    [Serializable]
    internal class LoadDtmInfoBuilderRequest : LoadRequest
    {
    }

    [Serializable]
    internal class LoadDtmInfoBuilderResponse : LoadResponse
    {
        public ObjectReference DtmInfoReference { get; set; }
    }

    [Serializable]
    internal class LoadStaticFunctionRequest : LoadRequest
    {
    }

    [Serializable]
    internal class LoadStaticFunctionResponse : LoadResponse
    {
        public ObjectReference StaticFunctionReference { get; set; }
    }

    [Serializable]
    internal class CreateHostWindowRequest : TransporterRequest
    {
        public HostWindowConfiguration WindowConfiguration { get; set; }

        /// <summary>
        /// Reference to a frame-side delegate that the surrogate calls back with the window
        /// reference when the user tries to close the window.
        /// </summary>
        public ObjectReference CloseRequestHandler { get; set; }

        public ObjectReference DtmUiFunction { get; set; }

        public ObjectReference UiStatus { get; set; }
    }

    [Serializable]
    internal class CreateHostWindowResponse : TransporterResponse
    {
        public HostWindowReference WindowReference { get; set; }
    }

    [Serializable]
    internal class ShowHostWindowRequest : TransporterRequest
    {
        public HostWindowReference WindowReference { get; set; }
    }

    [Serializable]
    internal class ShowHostWindowResponse : TransporterResponse
    {
        /// <summary>
        /// The surrogate fills this with the window handle widened by IntPtr.ToInt64, so the value
        /// has the same form from 32-bit and 64-bit processes.
        /// </summary>
        public long? WindowHandle { get; set; }
    }

    [Serializable]
    internal class CreateClientWindowRequest : TransporterRequest
    {
        public ObjectReference DtmUiFunction { get; set; }
    }

    [Serializable]
    internal class CreateClientWindowResponse : TransporterResponse
    {
        /// <summary>
        /// Handle of a borderless surrogate window that holds the DTM control, for the frame to
        /// reparent.
        /// </summary>
        public long WindowHandle { get; set; }
    }

    [Serializable]
    internal class CloseDtmUserInterfaceRequest : TransporterRequest
    {
        public HostWindowReference WindowReference { get; set; }
    }

    [Serializable]
    internal class CloseDtmUserInterfaceResponse : TransporterResponse
    {
    }

    [Serializable]
    internal class ChangeCultureRequest : TransporterRequest
    {
        /// <summary>
        /// A name for CultureInfo.GetCultureInfo; the surrogate stores the culture and applies it
        /// again to each thread that handles a request.
        /// </summary>
        public string CultureName { get; set; }
    }

    [Serializable]
    internal class ChangeCultureResponse : TransporterResponse
    {
    }
}
