/*
 * Builds, one argument at a time, what a remote call needs. It produces a list of wrapped
 * ParameterCarrier values and a parallel list of type names, from which a MethodReference is made.
 * Delegates for progress and async completion are kept aside in AsyncParameters, and only null
 * placeholders stand in the argument list.
 */
namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies.Internal
{
    using System;
    using System.Collections.Generic;
    using Messages;
    using Interfaces;

    /// <summary>
    /// Holds the callback, progress delegate and state object of an async call. They are kept
    /// locally rather than wrapped as arguments.
    /// </summary>
    internal class AsyncParameters
    {
        public AsyncCallback Callback { get; set; }

        public Delegate Progress { get; set; }

        public object AsyncState { get; set; }
    }

    internal class ParameterAssembler
    {
        private readonly IManagedObjectTable _mot;
        private readonly MethodType _methodType;
        private readonly string _methodName;
        private readonly string _interfaceName;
        private readonly List<ParameterCarrier> _parameters;
        private readonly List<string> _parameterTypes;
        private readonly AsyncParameters _asyncParameters;
        /// <summary>
        /// Set by the first delegate argument. A second one throws.
        /// </summary>
        private ObjectReference _reverseObjectRef = null;
        private MethodReference _methodReference = null;

        public ParameterAssembler(IManagedObjectTable mot, MethodType methodType, string methodName, Type targetInterface = null)
        {
            _mot = mot;
            _methodType = methodType;
            _methodName = methodName;
            // Stays null when no target interface is given.
            _interfaceName = targetInterface == null ? null : targetInterface.AssemblyQualifiedName;

            _parameters = new List<ParameterCarrier>();
            _parameterTypes = new List<string>();
            _asyncParameters = new AsyncParameters();
        }

        public IEnumerable<ParameterCarrier> Parameters
        {
            get { return _parameters; }
        }

        public AsyncParameters AsyncParameters
        {
            get { return _asyncParameters; }
        }

        /// <summary>
        /// Built lazily on first read and cached. ReverseObjectReference is copied only at that
        /// moment, so read this only after every argument has been added.
        /// </summary>
        public MethodReference MethodReference
        {
            get
            {
                if (_methodReference == null)
                {
                    _methodReference = new MethodReference(_methodType, _methodName, _parameterTypes, _interfaceName);
                    _methodReference.ReverseObjectReference = _reverseObjectRef;
                }
                return _methodReference;
            }
        }

        /// <summary>
        /// Returns this so calls can be chained.
        /// </summary>
        public ParameterAssembler Add<T>(T arg)
        {
            ParameterCarrier parameter = _mot.WrapArgument(arg);
            _parameters.Add(parameter);

            // The recorded type is the static type T, not the runtime type. For example,
            // Add<object>("x") records System.Object.
            Type argType = typeof(T);
            _parameterTypes.Add(argType.AssemblyQualifiedName);

            // If the actual arguments type is delegate, the argument actual type is ReverseFunctionRemoteProxy
            if (parameter != null && typeof(Delegate).IsAssignableFrom(argType))
            {
                // Only one delegate argument per call is allowed.
                if (_reverseObjectRef != null)
                {
                    throw new NotSupportedException("More than one reverse object in one CLR Extension invocation has not been supported yet.");
                }
                _reverseObjectRef = parameter.ResolveObjectReference();
            }

            return this;
        }

        /// <summary>
        /// A null placeholder keeps both lists the same length. Calling this again replaces the
        /// stored Progress.
        /// </summary>
        public ParameterAssembler AddProgress(ProgressCallback progress)
        {
            _parameters.Add(null);
            _parameterTypes.Add(typeof(ProgressCallback).AssemblyQualifiedName);
            _asyncParameters.Progress = progress;
            return this;
        }

        public ParameterAssembler AddProgress<T>(ProgressCallback<T> progress)
        {
            _parameters.Add(null);
            _parameterTypes.Add(typeof(ProgressCallback<T>).AssemblyQualifiedName);
            _asyncParameters.Progress = progress;
            return this;
        }

        /// <summary>
        /// Adds two placeholders and two type names, so both lists still line up. It returns void,
        /// so it has to end a chain. For example, Add(info).AddProgress(p).AddAsync(cb, s) gives
        /// four entries: the carrier, then three nulls.
        /// </summary>
        public void AddAsync(AsyncCallback callback, object asyncState)
        {
            _parameters.Add(null);
            _parameterTypes.Add(typeof(AsyncCallback).AssemblyQualifiedName);
            _parameters.Add(null);

            // The type of state is always System.Object. We don't need to dispatch the type of it to
            // GDA from CF. Please note that, CAST specifies System.Object for above two callback parameter.
            _parameterTypes.Add(typeof(object).AssemblyQualifiedName);

            _asyncParameters.Callback = callback;
            _asyncParameters.AsyncState = asyncState;
        }
    }
}
