namespace Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies
{
    using Cynorix.Dtm;
    using Cynorix.Dtm.Ui;
    using Cynorix.Dtm.DataAccess;
    using Cynorix.ClrExtension.Common.Messages;
    using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
}
