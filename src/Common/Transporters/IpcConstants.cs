/*
 * Two constant string prefixes, one for surrogate-process startup and one for shutdown.
 */
namespace Cynorix.ClrExtension.Common.Transporters
{
internal static class IpcConstants
{
    public const string SurrogateProcessStartedPrefix = "SurrogateProcessStarted_";
    public const string ShutdownSurrogateProcessPrefix = "ShutdownSurrogateProcess_";
}
}
