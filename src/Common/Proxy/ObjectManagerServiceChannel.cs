/*
 * Client end of a transporter connection named by a string id, through which object calls flow in
 * both directions. Outbound, each operation builds a request, sends it with
 * ExecuteSynchroneousRequest, blocks until the matching response arrives, then unpacks a reference
 * or a window handle from it. Inbound, HandleRequest takes method-call and dispose requests from
 * the other side and passes them to the callback given at construction. The load methods also
 * write the resolved root path from the response back into the caller's loading info, so the
 * argument is changed in place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Transporters;

namespace Cynorix.ClrExtension.Common.Proxy
{
	internal class ObjectManagerServiceChannel : TransporterClient, ISurrogateManager, IGenericInvocation
	{
		/// <summary>
		/// Receives calls that arrive from the other process; SurrogateProcess passes itself here.
		/// </summary>
		private readonly IGenericInvocation _callback;

		public ObjectManagerServiceChannel(string id, IGenericInvocation callback)
			: base(id)
		{
			_callback = callback;
		}

		/// <summary>
		/// Blocks until the DisposeResponse arrives; that response carries nothing to read.
		/// </summary>
		void IGenericInvocation.InvokeDispose(ObjectReference target)
		{
			DisposeRequest request = new DisposeRequest { Target = target };
			ExecuteSynchroneousRequest<DisposeRequest, DisposeResponse>(request);
		}

		/// <summary>
		/// The parameter carriers go into the request as given, so a null list from a completion
		/// callback is sent unchanged.
		/// </summary>
		InvokeResult IGenericInvocation.InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
		{
			InvokeMethodRequest request = new InvokeMethodRequest(target, method, parameterCarriers);
			InvokeMethodResponse response = ExecuteSynchroneousRequest<InvokeMethodRequest, InvokeMethodResponse>(request);
			return response.InvokeResult;
		}

		/// <summary>
		/// SurrogateProcess sends this right after Connect, before the culture and before any load
		/// request.
		/// </summary>
		public void Initialize(string interactionManagerConfiguration, string appDomainExtensionConfiguration)
		{
			InitializeRequest request = new InitializeRequest();
			request.InteractionManagerConfiguration = interactionManagerConfiguration;
			request.AppDomainExtensionConfiguration = appDomainExtensionConfiguration;
			this.ExecuteSynchroneousRequest<InitializeRequest, InitializeResponse>(request);
		}

		public ObjectReference LoadDtm(DtmObjectLoadingInfo objectLoadingInfo)
		{
			// The calling thread's UI culture name, such as "de-DE", travels with the load
			// request.
			LoadDtmRequest request = new LoadDtmRequest
			{
				LoadingInfo = objectLoadingInfo,
				UiCulture = Thread.CurrentThread.CurrentUICulture.Name
			};

			LoadDtmResponse response = this.ExecuteSynchroneousRequest<LoadDtmRequest, LoadDtmResponse>(request);
			// Overwrites whatever root path the caller set with the one the other side resolved.
			objectLoadingInfo.DtmRootPath = response.ResolvedDtmRootPath;

			return response.DtmReference;
		}

		public ObjectReference LoadDtmUi(DtmObjectLoadingInfo objectLoadingInfo)
		{
			LoadDtmUiRequest request = new LoadDtmUiRequest
			{
				LoadingInfo = objectLoadingInfo,
				UiCulture = Thread.CurrentThread.CurrentUICulture.Name
			};

			LoadDtmUiResponse response = this.ExecuteSynchroneousRequest<LoadDtmUiRequest, LoadDtmUiResponse>(request);
			objectLoadingInfo.DtmRootPath = response.ResolvedDtmRootPath;

			return response.DtmUiReference;
		}

		public ObjectReference LoadDtmInfoBuilder(DtmObjectLoadingInfo objectLoadingInfo)
		{
			// Unlike LoadDtm and LoadDtmUi, this request carries no UI culture.
			LoadDtmInfoBuilderRequest request = new LoadDtmInfoBuilderRequest();
			request.LoadingInfo = objectLoadingInfo;

			LoadDtmInfoBuilderResponse response = this.ExecuteSynchroneousRequest<LoadDtmInfoBuilderRequest, LoadDtmInfoBuilderResponse>(request);
			objectLoadingInfo.DtmRootPath = response.ResolvedDtmRootPath;

			return response.DtmInfoReference;
		}

		public ObjectReference LoadStaticFunction(DtmObjectLoadingInfo objectLoadingInfo)
		{
			// Also sent without a UI culture, and it also writes the resolved root path back.
			LoadStaticFunctionRequest request = new LoadStaticFunctionRequest();
			request.LoadingInfo = objectLoadingInfo;

			LoadStaticFunctionResponse response = this.ExecuteSynchroneousRequest<LoadStaticFunctionRequest, LoadStaticFunctionResponse>(request);
			objectLoadingInfo.DtmRootPath = response.ResolvedDtmRootPath;

			return response.StaticFunctionReference;
		}

		public HostWindowReference CreateHostWindow(HostWindowConfiguration hostWindowConfiguration, ObjectReference closeRequestHandler, ObjectReference dtmUiFunctionRef, ObjectReference uiStatusRef)
		{
			CreateHostWindowRequest request = new CreateHostWindowRequest();
			request.WindowConfiguration = hostWindowConfiguration;
			request.CloseRequestHandler = closeRequestHandler;
			request.DtmUiFunction = dtmUiFunctionRef;
			request.UiStatus = uiStatusRef;
			CreateHostWindowResponse response = this.ExecuteSynchroneousRequest<CreateHostWindowRequest, CreateHostWindowResponse>(request);
			return response.WindowReference;
		}

		public IntPtr ShowHostWindow(HostWindowReference hostWindowReference)
		{
			ShowHostWindowRequest request = new ShowHostWindowRequest();
			request.WindowReference = hostWindowReference;
			ShowHostWindowResponse response = this.ExecuteSynchroneousRequest<ShowHostWindowRequest, ShowHostWindowResponse>(request);
			// A response without a handle maps to IntPtr.Zero, which
			// SurrogateProcess.ShowHostWindow reads as nothing to bring to the top.
			if (!response.WindowHandle.HasValue)
			{
				return IntPtr.Zero;
			}

			return new IntPtr(response.WindowHandle.Value);
		}

		public IntPtr CreateClientWindow(ObjectReference dtmUiFunctionRef)
		{
			CreateClientWindowRequest request = new CreateClientWindowRequest();
			request.DtmUiFunction = dtmUiFunctionRef;
			CreateClientWindowResponse response = this.ExecuteSynchroneousRequest<CreateClientWindowRequest, CreateClientWindowResponse>(request);
			// Here the handle is not nullable, so it is converted directly.
			return new IntPtr(response.WindowHandle);
		}

		public void CloseDtmUserInterface(HostWindowReference hostWindowReference)
		{
			CloseDtmUserInterfaceRequest request = new CloseDtmUserInterfaceRequest();
			request.WindowReference = hostWindowReference;
			this.ExecuteSynchroneousRequest<CloseDtmUserInterfaceRequest, CloseDtmUserInterfaceResponse>(request);
		}

		public void ChangeCulture(CultureInfo culture)
		{
			ChangeCultureRequest request = new ChangeCultureRequest();
			// Only the culture name crosses the channel, so the culture must have a name the
			// receiver can resolve.
			request.CultureName = culture.Name;
			ExecuteSynchroneousRequest<ChangeCultureRequest, ChangeCultureResponse>(request);
		}

		/// <summary>
		/// Handles only method calls and disposals started by the other process; every other
		/// request type reaches the throw below.
		/// </summary>
		protected override TransporterResponse HandleRequest(TransporterRequest request)
		{
			InvokeMethodRequest localInvokeRequest = request as InvokeMethodRequest;
			if (localInvokeRequest != null)
			{
				// The callback's result is wrapped into the response that goes back to the sender.
				InvokeResult result = _callback.InvokeMethod(localInvokeRequest.Target, localInvokeRequest.Method, localInvokeRequest.ParameterCarriers);
				return new InvokeMethodResponse { InvokeResult = result };
			}

			DisposeRequest disposeRequest = request as DisposeRequest;
			if (disposeRequest != null)
			{
				// The empty DisposeResponse is what unblocks the sender's synchronous request.
				_callback.InvokeDispose(disposeRequest.Target);
				return new DisposeResponse();
			}

			// Should not happen
			throw new NotImplementedException();
		}
	}
}
