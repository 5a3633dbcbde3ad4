using System;

namespace Cynorix.ClrExtension.Common.Messages
{
    /// <summary>
    /// What the surrogate needs to create a DTM object: the assembly file and the type in it.
    /// </summary>
    [Serializable]
    internal class DtmObjectLoadingInfo
    {
        public string AssemblyPath { get; set; }

        /// <summary>
        /// Full name of the type to create.
        /// </summary>
        public string TypeName { get; set; }

        /// <summary>
        /// The DTM's root path, as the surrogate resolved it on loading.
        /// </summary>
        public string DtmRootPath { get; set; }
    }
}
