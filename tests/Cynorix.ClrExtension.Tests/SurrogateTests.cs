/*
 * Tests the frame's SurrogateProcess against a SurrogateManager through the in-memory pair that
 * Sides builds. The tests cover loading of DTMs, info builders and static functions, culture
 * changes, and errors reported back to the caller. Each test creates and disposes its own Sides.
 * The shutdown-timer test uses SlowLoadingDtm's two events to keep a load in progress while the
 * timer callback runs.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Cynorix.ClrExtension.Common.Exceptions;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies;
using Cynorix.ClrExtension.Common.Proxy;
using Cynorix.Dtm.Functions;
using Cynorix.Frame;
using SampleVendor.Dtm;
using Xunit;

namespace Cynorix.ClrExtension.Tests
{
    public class SurrogateTests
    {
        /// <summary>
        /// Only the assembly path and type name are set; DtmRootPath is left empty, and UiTests
        /// reuses this helper.
        /// </summary>
        internal static DtmObjectLoadingInfo LoadingInfo<T>()
        {
            return new DtmObjectLoadingInfo { AssemblyPath = typeof(T).Assembly.Location, TypeName = typeof(T).FullName };
        }

        [Fact]
        public void LoadedDtmAnswersThroughTheProxyThatRemoteProxyFactoryMade()
        {
            using (var sides = new Sides())
            {
                var loadingInfo = LoadingInfo<SampleDtm>();
                var tag = Guid.NewGuid();

                var dtm = sides.Frame.LoadDtm(loadingInfo);
                dtm.Init(loadingInfo.DtmRootPath, "Pump 7", tag, new UserInfo(), null);

                // The frame holds a DtmRemoteProxy rather than a SampleDtm, so each property read
                // below crosses the channel.
                Assert.IsType<DtmRemoteProxy>(dtm);
                Assert.Equal(tag, dtm.DtmSystemTag);
                Assert.Equal("Pump 7", dtm.DtmSystemGuiLabel);
                // Init only received the string value, so a directory here shows that LoadDtm
                // wrote the assembly's directory into the caller's loading info.
                Assert.Equal(Path.GetDirectoryName(typeof(SampleDtm).Assembly.Location), loadingInfo.DtmRootPath);
            }
        }

        [Fact]
        public async Task ShutdownTimerWaitsUntilALoadingDtmIsInTheTable()
        {
            using (var sides = new Sides())
            {
                // LongRunning gives the blocking load a dedicated thread. The Loading event
                // confirms the load has started before the timer callback is triggered.
                var loading = Task.Factory.StartNew(() => sides.Frame.LoadDtm(LoadingInfo<SlowLoadingDtm>()), TaskCreationOptions.LongRunning);
                Assert.True(SlowLoadingDtm.Loading.WaitOne(TimeSpan.FromSeconds(10)));

                // The private callback is invoked through reflection with a null state, because
                // the timer installed by Sides never fires on its own.
                var timerFired = Task.Factory.StartNew(() => typeof(SurrogateProcess).GetMethod("ShutdownTimerCallback", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sides.Frame, new object[] { null }), TaskCreationOptions.LongRunning);
                // If the callback is still running after 500 ms, it is waiting for the unfinished
                // load instead of shutting down.
                Assert.NotSame(timerFired, await Task.WhenAny(timerFired, Task.Delay(500)));
                SlowLoadingDtm.MayFinish.Set();

                await timerFired;
                var dtm = await loading;
                // A DTM that answers after the callback has completed was not lost to the
                // shutdown.
                dtm.Init(null, "Pump 8", Guid.NewGuid(), null, null);
                Assert.Equal("Pump 8", dtm.DtmSystemGuiLabel);
            }
        }

        [Fact]
        public void LoadedInfoBuilderDescribesTheDtm()
        {
            using (var sides = new Sides())
            {
                var builder = sides.Frame.LoadDtmInfoBuilder(LoadingInfo<SampleDtmInfoBuilder>());
                builder.Init(null, "Pump family", null);

                Assert.Equal("Pump family", builder.GetDtmInfo().Name);
            }
        }

        [Fact]
        public void LoadedStaticFunctionExecutes()
        {
            using (var sides = new Sides())
            {
                var function = sides.Frame.LoadStaticFunction(LoadingInfo<SampleStaticFunction>());
                function.Init(Guid.NewGuid(), null, null, TraceEventType.Information);
                // An int 2 and a double 3.5 go across together, and the sum is expected to be 5.5.
                var arguments = new CynorixList<FunctionArgument> { new FunctionArgument { Value = 2 }, new FunctionArgument { Value = 3.5 } };

                var asyncResult = function.BeginExecute(SampleStaticFunction.SumFunctionId, arguments, null, null, null);

                // EndExecute blocks until the remote result arrives.
                Assert.Equal(5.5, function.EndExecute(asyncResult).Value);
            }
        }

        [Fact]
        public void ChangedCultureIsSeenByTheDtm()
        {
            using (var sides = new Sides())
            {
                var dtm = sides.Frame.LoadDtm(LoadingInfo<SampleDtm>());

                // The culture changes after the DTM was loaded, so the DTM must pick it up at the
                // time of the call.
                sides.Frame.ChangeCulture(new CultureInfo("de-DE"));

                Assert.Equal("de-DE", dtm.DtmInformation.GetDtmInfo().Culture);
            }
        }

        [Fact]
        public void LoadOfATypeThatDoesNotExistIsThrownToTheCaller()
        {
            using (var sides = new Sides())
            {
                var loadingInfo = LoadingInfo<SampleDtm>();
                loadingInfo.TypeName = "SampleVendor.Dtm.NoSuchDtm";

                // A type that cannot be loaded in the surrogate reaches the frame as a
                // RemoteCallException whose message names the type.
                var exception = Assert.Throws<RemoteCallException>(() => sides.Frame.LoadDtm(loadingInfo));

                Assert.Contains("NoSuchDtm", exception.Message);
            }
        }
    }
}
