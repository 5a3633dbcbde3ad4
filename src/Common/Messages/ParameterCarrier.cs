using System;

namespace Cynorix.ClrExtension.Common.Messages
{
    /// <summary>
    /// Carries one value across the pipe: either the serializable value itself, or a reference to an object that stays on the sending side.
    /// </summary>
    [Serializable]
    internal class ParameterCarrier
    {
        private readonly object _value;
        private readonly ObjectReference _objectReference;

        public ParameterCarrier(ObjectReference objectReference)
        {
            this._objectReference = objectReference;
        }

        private ParameterCarrier(object value, ObjectReference objectReference)
        {
            this._value = value;
            this._objectReference = objectReference;
        }

        public bool IsObjectReference
        {
            get { return this._objectReference != null; }
        }

        public static ParameterCarrier Create(object value)
        {
            return new ParameterCarrier(value, null);
        }

        public static object Resolve(ParameterCarrier carrier)
        {
            if (carrier == null)
            {
                return null;
            }

            if (carrier.IsObjectReference)
            {
                throw new InvalidOperationException("The carrier holds an object reference: resolve it through the managed object table.");
            }

            return carrier._value;
        }

        public ObjectReference ResolveObjectReference()
        {
            return this._objectReference;
        }
    }

    /// <summary>
    /// Carries a KeyValuePair whose key and value are carried on their own.
    /// </summary>
    [Serializable]
    internal class KeyValuePairCarrier
    {
        public string KeyValuePairType { get; set; }

        public ParameterCarrier Key { get; set; }

        public ParameterCarrier Value { get; set; }
    }
}
