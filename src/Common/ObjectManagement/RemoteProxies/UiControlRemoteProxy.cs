namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    using System.Windows;
    using System.Windows.Threading;
    using Cynorix.ClrExtension.Common.Messages;
    using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
}
