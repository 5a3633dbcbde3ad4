/*
 * Serializable handle that names a surrogate host window by Guid, and an empty window
 * configuration that requests carry.
 */
using System;

namespace Cynorix.ClrExtension.Common
{
    [Serializable]
    internal class HostWindowReference
    {
        public HostWindowReference(Guid id)
        {
            this.Id = id;
        }

        public Guid Id { get; private set; }
    }

    [Serializable]
    internal class HostWindowConfiguration
    {
    }
}
