/*
 * Base for tracked objects: it holds the ObjectReference, either built from an interface type or
 * taken as given, and exposes the underlying object through GetObject.
 */
using System;
using Cynorix.ClrExtension.Common.Messages;

namespace Cynorix.ClrExtension.Common.ObjectManagement
{
    internal abstract class ManagedObject
    {
        protected ManagedObject(Type interfaceType)
        {
            Reference = new ObjectReference(interfaceType);
        }

        protected ManagedObject(ObjectReference objectReference)
        {
            Reference = objectReference;
        }

        public ObjectReference Reference
        {
            get;
            private set;
        }

        public abstract object GetObject();

        /// <summary>
        /// By default there is no weak reference and the result is false, so nothing is kept.
        /// </summary>
        public virtual bool Release(out WeakReference target)
        {
            target = null;
            return false;
        }
    }
}
