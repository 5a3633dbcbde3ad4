// Stand-in for the FDT 2 interface assembly (not available here): only the members src/ implements or calls.
namespace Cynorix.Dtm.Comparison
{
    using System;
    [Serializable]
    public class ComparisonResult
    {
    }
}
