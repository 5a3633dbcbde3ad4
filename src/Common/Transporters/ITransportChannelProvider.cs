/*
 * Provider contract: an initialization step plus factories for server and client channels.
 */
namespace Cynorix.ClrExtension.Common.Transporters
{
internal interface ITransportChannelProvider
{
    void Initialize();
    ITransportServerChannel CreateServerChannel();
    ITransportClientChannel CreateClientChannel();
}
}
