// Stand-in for a vendor's device driver (DTM): describes the DTM before an instance exists.
using System;
using System.Drawing;
using System.Globalization;
using Cynorix;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Frame;

namespace SampleVendor.Dtm
{
    public class SampleDtmInfoBuilder : IDtmInfoBuilder
    {
        private string _name;

        public SampleDtmInfoBuilder()
        {
        }

        internal SampleDtmInfoBuilder(string name)
        {
            this._name = name;
        }

        public IStaticFunctionInformation StaticFunctions { get; private set; }

        public void Init(string dtmRootPath, string dtmInitData, ITrace trace)
        {
            this._name = dtmInitData;
        }

        /// <summary>
        /// The DTM's name, in the UI culture of the calling thread.
        /// </summary>
        public DtmInfo GetDtmInfo()
        {
            return new DtmInfo { Name = this._name, Culture = CultureInfo.CurrentUICulture.Name };
        }

        public IAsyncResult BeginGetSupportedTypes(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            throw new NotSupportedException();
        }

        public CynorixList<TypeInfo> EndGetSupportedTypes(IAsyncResult asyncResult)
        {
            throw new NotSupportedException();
        }

        public CynorixList<DeviceIdentInfo> GetDeviceIdentInfo(Guid typeId, BusCategory busCategory)
        {
            throw new NotSupportedException();
        }

        public Icon GetCynorixIcon(string id)
        {
            throw new NotSupportedException();
        }

        public Bitmap GetCynorixBitmap(string id)
        {
            throw new NotSupportedException();
        }

        public void Dispose()
        {
        }
    }
}
