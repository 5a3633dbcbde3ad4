namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    using Cynorix.ClrExtension.Common.Messages;
    using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
}
