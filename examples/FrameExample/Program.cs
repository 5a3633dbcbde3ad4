using System;
using System.IO;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.Proxy;
using Cynorix.Dtm;

namespace Cynorix.ClrExtension.Example
{
    /// <summary>
    /// Loads the sample DTM into a surrogate process, calls it through its proxy and prints the answers.
    /// Arguments: the surrogate's path and the DTM assembly's path; both default to the files beside the example.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            var surrogatePath = args.Length > 0 ? args[0] : Path.Combine(folder, "Cynorix.ClrExtension.Surrogate.exe");
            var dtmPath = args.Length > 1 ? args[1] : Path.Combine(folder, "SampleVendor.Dtm.dll");

            using (var surrogate = new SurrogateProcess(surrogatePath, null, null))
            {
                var loadingInfo = new DtmObjectLoadingInfo { AssemblyPath = dtmPath, TypeName = "SampleVendor.Dtm.SampleDtm" };
                var dtm = surrogate.LoadDtm(loadingInfo);
                dtm.Init(loadingInfo.DtmRootPath, "Pump 7", Guid.NewGuid(), new UserInfo(), null);
                Console.WriteLine("DTM root path: {0}", loadingInfo.DtmRootPath);
                Console.WriteLine("DTM label: {0}", dtm.DtmSystemGuiLabel);

                var requests = new CynorixList<DtmRequestMessage> { new DtmRequestMessage { Text = "status" } };
                var messaging = dtm.DtmMessaging;
                var responses = messaging.EndSendMessages(messaging.BeginSendMessages(requests, null, null, null));
                Console.WriteLine("Device answer to \"status\": {0}", responses[0].Text);
            }
        }
    }
}
