/*
 * Runs the surrogate process: it applies the culture and DPI awareness from the command line,
 * starts a SurrogateManager under the given id, releases a named semaphore to report that it has
 * started, then blocks on a second named semaphore until shutdown.
 */
using System;
using System.Globalization;
using System.Threading;
using Cynorix.ClrExtension.Common.Proxy;
using Cynorix.ClrExtension.Common.Transporters;

namespace Cynorix.ClrExtension.Surrogate
{
    internal static class Program
    {
        /// <summary>
        /// Arguments: the pipe id, the frame's UI culture and its DPI awareness, which the surrogate takes on where Windows lets it.
        /// </summary>
        private static int Main(string[] args)
        {
            // The culture argument is required and the DPI argument is optional.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("Usage: Cynorix.ClrExtension.Surrogate <id> <culture> [<dpi awareness>]");
                return 1;
            }

            var id = args[0];
            // GetCultureInfo throws for unknown names.
            var culture = args[1] == CultureInfo.InvariantCulture.TwoLetterISOLanguageName ? CultureInfo.InvariantCulture : CultureInfo.GetCultureInfo(args[1]);
            // The defaults cover threads created later, and the next line covers the already
            // running main thread.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.DefaultThreadCurrentUICulture = culture;
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = culture;
            NativeMethods.ProcessDpiAwareness dpiAwareness;
            // Other third arguments are ignored.
            if (args.Length > 2 && Enum.TryParse(args[2], out dpiAwareness))
            {
                NativeMethods.SafeSetProcessDpiAwareness(dpiAwareness);
            }
            else if (args.Length > 2 && args[2] == "IsDpiAware")
            {
                NativeMethods.SetProcessDPIAware();
            }

            using (var surrogateManager = new SurrogateManager())
            {
                surrogateManager.Start(id);
                // Released only after Start returns. OpenExisting throws if the semaphore does not
                // exist.
                using (var started = Semaphore.OpenExisting(IpcConstants.SurrogateProcessStartedPrefix + id))
                {
                    started.Release();
                }

                using (var shutdown = Semaphore.OpenExisting(IpcConstants.ShutdownSurrogateProcessPrefix + id))
                {
                    // After release, leaving the using disposes the manager.
                    shutdown.WaitOne();
                }
            }

            return 0;
        }
    }
}
