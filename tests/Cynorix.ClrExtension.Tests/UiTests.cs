/*
 * Tests the DTM user interface over a Sides pair. A UI loaded in the surrogate is shown in a
 * surrogate-side host window whose close is first handed to the frame. A frame-side UiFunction
 * embeds the surrogate's client window into a test host and forwards that host's load and close
 * requests. IUiControl reports a control's size. Everything runs in one process, so window handles
 * from either side resolve through Control.FromHandle.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Cynorix.ClrExtension.Common;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies;
using Cynorix.ClrExtension.Common.Proxy;
using Cynorix.Dtm.Ui;
using SampleVendor.Dtm;
using Xunit;

namespace Cynorix.ClrExtension.Tests
{
    /// <summary>
    /// The DTM user interface in the surrogate's windows and in the frame's. Runs under xvfb.
    /// </summary>
    public class UiTests
    {
        /// <summary>
        /// Bounds the wait for the frame to receive the window's close request.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);

        [Fact]
        public void SurrogateWindowShowsTheDtmControlAndAsksTheFrameBeforeItCloses()
        {
            using (var sides = new Sides())
            {
                var uiFunction = sides.Frame.LoadDtmUi(SurrogateTests.LoadingInfo<SampleDtmUi>());
                var closeRequests = new BlockingCollection<HostWindowReference>();

                // closeRequests.Add is the callback through which the frame receives the window's
                // close requests.
                var reference = sides.Frame.CreateHostWindow(new HostWindowConfiguration(), closeRequests.Add, uiFunction, null);
                var window = (Form)Control.FromHandle(sides.ToSurrogate.ShowHostWindow(reference));
                var shown = window.Visible;
                var texts = window.Controls[0].Controls.Cast<Control>().Select(control => control.Text).ToList();
                // Close must run on the window's own UI thread.
                window.Invoke(new Action(window.Close));
                HostWindowReference requested;
                Assert.True(closeRequests.TryTake(out requested, Timeout));
                // The close request has reached the frame, but the window must still be
                // undisposed, because closing waits for the frame.
                var openUntilTheFrameCloses = !window.IsDisposed;
                // Only this call from the frame disposes the window, as the final assert checks.
                sides.Frame.CloseDtmUserInterface(reference);

                Assert.IsType<DtmUiFunctionNonModalRemoteProxy>(uiFunction);
                Assert.True(shown);
                Assert.Contains("Close", texts);
                Assert.Equal(reference.Id, requested.Id);
                Assert.True(openUntilTheFrameCloses);
                Assert.True(window.IsDisposed);
            }
        }

        [Fact]
        public void UiFunctionHostsTheClientWindowInTheFramesWindowAndForwardsItsRequests()
        {
            using (var sides = new Sides())
            {
                var sampleUi = new SampleDtmUi();
                var host = new TestUiHost();
                var closeRequests = new List<Guid>();
                // sampleUi is placed in the surrogate's table, and UiFunction receives the frame's
                // proxy for it.
                var uiFunction = new UiFunction(sides.Frame, host, sides.Expose<IDtmUiFunctionNonModal>(sampleUi), null);

                uiFunction.Create(new HostWindowConfiguration(), reference => closeRequests.Add(reference.Id));
                uiFunction.Show();
                host.RaiseLoadedAndCloseRequest();
                uiFunction.Close();
                // Raised once while open and once after Close. closeRequests must end with exactly
                // one id, so only one of the two raised requests reaches the callback.
                host.RaiseLoadedAndCloseRequest();

                var clientWindow = (Form)Control.FromHandle(host.HostedWindow);
                // A borderless client window can sit inside the host.
                Assert.Equal(FormBorderStyle.None, clientWindow.FormBorderStyle);
                Assert.IsType<UserControl>(clientWindow.Controls[0]);
                Assert.True(sampleUi.ControlIsLoaded);
                Assert.Equal(new[] { uiFunction.Id.Id }, closeRequests);
                Assert.True(host.ForceClosed);
            }
        }

        [Fact]
        public void ControlSizeIsThePreferredSizeOrElseTheActualSize()
        {
            using (var sides = new Sides())
            {
                var sampleControl = (IUiControl)sides.Expose<IDtmUiControlFunction>(new SampleDtmUi()).CreateControl();
                var emptyPanel = (IUiControl)sides.Expose<IDtmUiControlFunction>(new CallingBack()).CreateControl();
                var preferred = ((Control)new SampleDtmUi().CreateControl()).PreferredSize;

                // This makes sure the preferred size differs from a default UserControl's size, so
                // the next assert can tell preferred size apart from actual size.
                Assert.NotEqual(new UserControl().Size, preferred);
                Assert.Equal(preferred, sampleControl.GetControlSize());
                // The control from CallingBack is expected to report 200 by 100.
                Assert.Equal(new Size(200, 100), emptyPanel.GetControlSize());
            }
        }
    }
}
