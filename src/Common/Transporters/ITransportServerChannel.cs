/*
 * Server channel contract: one Start overload returns a string id, the other accepts a preset id.
 */
namespace Cynorix.ClrExtension.Common.Transporters
{
using System;

internal interface ITransportServerChannel : ITransportChannel, IDisposable
{
    string Start();
    void Start(string presetServerId);
    void Shutdown();
    event Action ClientDisconnected;
}
}
