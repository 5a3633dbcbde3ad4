using System;
using System.Collections.Generic;

namespace Cynorix.ClrExtension.Common.Messages
{
    /// <summary>
    /// Identifies an object that one side of the pipe hands out, and the interface it is used through.
    /// </summary>
    [Serializable]
    internal class ObjectReference
    {
        public ObjectReference(Type implementedInterface)
            : this(Guid.NewGuid(), implementedInterface == null ? null : implementedInterface.AssemblyQualifiedName)
        {
        }

        public ObjectReference(Guid id, string implementedInterface)
        {
            this.Id = id;
            this.ImplementedInterface = implementedInterface;
        }

        public Guid Id { get; private set; }

        /// <summary>
        /// Assembly qualified name of the interface.
        /// </summary>
        public string ImplementedInterface { get; private set; }

        public override string ToString()
        {
            return this.ImplementedInterface + "[" + this.Id + "]";
        }
    }

    internal class ObjectReferenceEqualityComparer : IEqualityComparer<ObjectReference>
    {
        public bool Equals(ObjectReference x, ObjectReference y)
        {
            return ReferenceEquals(x, y) || (x != null && y != null && x.Id == y.Id);
        }

        public int GetHashCode(ObjectReference obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
