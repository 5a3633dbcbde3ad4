/*
 * Client channel contract: connect to a server by its string id, disconnect, dispose.
 */
namespace Cynorix.ClrExtension.Common.Transporters
{
using System;

internal interface ITransportClientChannel : ITransportChannel, IDisposable
{
    void Connect(string serverId);
    void Disconnect();
}
}
