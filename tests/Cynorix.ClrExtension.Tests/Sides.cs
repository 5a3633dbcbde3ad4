using System;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Cynorix.ClrExtension.Common.ObjectManagement;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.Proxy;
using Cynorix.ClrExtension.Common.Transporters;
using Cynorix.ClrExtension.Surrogate;

namespace Cynorix.ClrExtension.Tests
{
    /// <summary>
    /// Test helper: a frame's SurrogateProcess and a surrogate's SurrogateManager, joined as SurrogateProcess.Connect
    /// joins them, but through an in-memory channel pair instead of the named pipe and the surrogate process, with a
    /// shutdown timer that only a test fires and an unnamed semaphore instead of the shared one.
    /// </summary>
    internal sealed class Sides : IDisposable
    {
        private readonly FrameChannel _frameChannel;
        private readonly SurrogateEnd _surrogate;

        public Sides()
        {
            InMemoryChannel frameEnd, surrogateEnd;
            InMemoryChannel.CreatePair(out frameEnd, out surrogateEnd);
            this._surrogate = new SurrogateEnd(surrogateEnd);
            // No process is started. The fields set below replace what Connect would set.
            this.Frame = new SurrogateProcess("Cynorix.ClrExtension.Surrogate.exe", "interaction", "appdomain");
            this._frameChannel = new FrameChannel(this.Frame, frameEnd);
            this.FrameTable = new ManagedObjectTable(this._frameChannel);
            // Fields are found by name. If one is renamed, GetField answers null and SetField
            // throws NullReferenceException.
            SetField(this.Frame, "_surrogateManager", this._frameChannel);
            SetField(this.Frame, "_managedObjectTable", this.FrameTable);
            // A Timer made without a due time never fires by itself. Tests invoke
            // ShutdownTimerCallback directly.
            SetField(this.Frame, "_shutdownTimer", new Timer(state => { }));
            // Starts with no count and allows at most one, local to this process.
            SetField(this.Frame, "_shutdownSignal", new Semaphore(0, 1));
            // The surrogate's table is read from SurrogateManager's private field, by name.
            this.SurrogateTable = (ManagedObjectTable)typeof(SurrogateManager).GetField("_managedObjectTable", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this._surrogate);
            // These calls travel over the in-memory pair, so both ends must already listen, as the
            // two constructors below make them do.
            this._frameChannel.Initialize("interaction", "appdomain");
            this._frameChannel.ChangeCulture(CultureInfo.CurrentUICulture);
        }

        public SurrogateProcess Frame { get; private set; }

        public ManagedObjectTable FrameTable { get; private set; }

        public ManagedObjectTable SurrogateTable { get; private set; }

        /// <summary>
        /// The frame's way to the surrogate.
        /// </summary>
        public ISurrogateManager ToSurrogate
        {
            get { return this._frameChannel; }
        }

        /// <summary>
        /// Registers an object in the surrogate's table and answers the frame's proxy for it.
        /// </summary>
        public TInterface Expose<TInterface>(TInterface surrogateObject)
        {
            // The object is added on the surrogate side first. The frame then makes or reuses a
            // proxy for the reference that comes back.
            return (TInterface)this.FrameTable.GetOrAddRemoteObject(this.SurrogateTable.AddLocalObject(surrogateObject));
        }

        public void Dispose()
        {
            // The frame side is disposed before the surrogate side.
            this.Frame.Dispose();
            this._surrogate.Dispose();
        }

        private static void SetField(object target, string name, object value)
        {
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        private sealed class FrameChannel : ObjectManagerServiceChannel
        {
            public FrameChannel(IGenericInvocation callback, ITransportChannel channel)
                : base("in-memory", callback)
            {
                this.StartListening(channel);
            }
        }

        private sealed class SurrogateEnd : SurrogateManager
        {
            public SurrogateEnd(ITransportChannel channel)
            {
                this.StartListening(channel);
            }
        }
    }
}
