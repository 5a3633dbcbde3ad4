using System;
using System.Collections.Generic;

namespace Cynorix.ClrExtension.Common.Messages
{
    /// <summary>
    /// The kind of a call. The senders and the ManagedObjectTable name the same call differently:
    /// each pair below is one value.
    /// </summary>
    internal enum MethodType
    {
        Normal,
        SynchroneousMethod = Normal,
        IndirectAsyncEnd,
        AsyncEnd = IndirectAsyncEnd,
        InvokeEndAsync,
        AsyncCallback = InvokeEndAsync,
        ProgressCallback,
        ProgressNews = ProgressCallback,
        Callback,
        Delegate = Callback,
        AsyncBegin,
        AsyncCancel,
        PropertyGet,
        PropertySet,
        Event,
        Dispose
    }

    [Serializable]
    internal class MethodReference
    {
        public MethodReference(MethodType methodType, string name = null, IEnumerable<string> parameterTypes = null, string interfaceName = null)
        {
            this.MethodType = methodType;
            this.Name = name;
            this.ParameterTypes = parameterTypes == null ? null : new List<string>(parameterTypes);
            this.Interface = interfaceName;
        }

        public MethodType MethodType { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// Assembly qualified names of the parameter types, or null for none.
        /// </summary>
        public List<string> ParameterTypes { get; private set; }

        /// <summary>
        /// Assembly qualified name of the interface that declares the member, or null for the target's own.
        /// </summary>
        public string Interface { get; private set; }

        public Guid AsyncResultReference { get; set; }

        public ObjectReference ReverseObjectReference { get; set; }
    }
}
