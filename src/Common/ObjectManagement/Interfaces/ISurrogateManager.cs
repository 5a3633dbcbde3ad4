/*
 * Contract joining generic invocation and disposal with the operations of the other side. These
 * set it up, load DTMs, DTM UIs, info builders and static functions as references, and create,
 * show and close the windows that host their UI.
 */
namespace Cynorix.ClrExtension.Common.ObjectManagement.Interfaces
{
    using System;
    using System.Globalization;
    using Messages;

    /// <summary>
    /// A single interface provided by CAST. It abstracts the CAST operations.
    /// </summary>
    internal interface ISurrogateManager : IGenericInvocation, IDisposable
    {
        /// <summary>
        /// Takes two separate configuration strings, one for the interaction manager and one for
        /// the AppDomain.
        /// </summary>
        void Initialize(string interactionManagerConfiguration, string appDomainConfiguration);

        ObjectReference LoadDtm(DtmObjectLoadingInfo objectLoadingInfo);

        ObjectReference LoadDtmUi(DtmObjectLoadingInfo objectLoadingInfo);

        ObjectReference LoadDtmInfoBuilder(DtmObjectLoadingInfo objectLoadingInfo);

        ObjectReference LoadStaticFunction(DtmObjectLoadingInfo objectLoadingInfo);

        /// <summary>
        /// The host window is bound to three references: a close-request handler, the DTM UI
        /// function and the UI status. The returned HostWindowReference is the value that
        /// ShowHostWindow and CloseDtmUserInterface take.
        /// </summary>
        HostWindowReference CreateHostWindow(HostWindowConfiguration hostWindowConfiguration,
                                            ObjectReference closeRequestHandler,
                                            ObjectReference dtmUiFunctionRef,
                                            ObjectReference uiStatusRef);

        /// <summary>
        /// Returns a native window handle as IntPtr.
        /// </summary>
        IntPtr ShowHostWindow(HostWindowReference hostWindowReference);

        IntPtr CreateClientWindow(ObjectReference dtmUiFunctionRef);

        void CloseDtmUserInterface(HostWindowReference hostWindowReference);

        void ChangeCulture(CultureInfo culture);
    }
}
