// Stand-in for a vendor's device driver (DTM): its non-modal user interface, a small WinForms control.
using System;
using System.Drawing;
using System.Windows.Forms;
using Cynorix;
using Cynorix.Dtm;
using Cynorix.Dtm.Functions;
using Cynorix.Dtm.Ui;
using Cynorix.Frame;

namespace SampleVendor.Dtm
{
    public class SampleDtmUi : IDtmUiFunctionNonModal
    {
        private CloseMeRequestHandler _closeMe;

        public event DataSourceChangedHandler DataSourceChanged;

        public event ParametersSummaryStateChangedHandler ParametersSummaryStateChanged;

        public event ServiceModeActiveChangedHandler ServiceModeActiveChanged;

        public string DtmSystemGuiLabel { get; set; }

        public TraceEventType TraceLevel { get; set; }

        public UiOperationMode OperationMode
        {
            get { return UiOperationMode.NonModal; }
        }

        public ParametersSummaryState CurrentParameterSummaryState { get; private set; }

        public DataSource CurrentDataSource { get; private set; }

        public IApplicationSpecificActions CustomActions { get; private set; }

        public IStandardActions StandardActions { get; private set; }

        public bool ControlIsLoaded { get; private set; }

        public IAsyncResult BeginInit(string dtmRootPath, int functionId, string initData, TypeInfo dtmTypeInfo, IDtmUiMessaging dtmUiMessaging, UserInfo userInfo, IFrame frame, CloseMeRequestHandler closeMeRequestCallback, Guid invokeId, bool showIdentificationArea, ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            this.DtmSystemGuiLabel = initData;
            this._closeMe = closeMeRequestCallback;
            return SampleAsyncResult.Run(operation => null, callback, asyncState);
        }

        public void EndInit(IAsyncResult asyncResult)
        {
            SampleAsyncResult.End<object>(asyncResult);
        }

        public IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState)
        {
            return SampleAsyncResult.Run(operation => new FunctionResult(), callback, asyncState);
        }

        public FunctionResult EndClose(IAsyncResult asyncResult)
        {
            return SampleAsyncResult.End<FunctionResult>(asyncResult);
        }

        /// <summary>
        /// The DTM's label and a button that asks the frame to close the user interface.
        /// </summary>
        public object CreateControl()
        {
            var control = new UserControl();
            var close = new Button { Text = "Close", AutoSize = true, Location = new Point(8, 40) };
            close.Click += (sender, e) =>
            {
                if (this._closeMe != null)
                {
                    this._closeMe();
                }
            };
            control.Controls.Add(new Label { Text = this.DtmSystemGuiLabel ?? "Sample device", AutoSize = true, Location = new Point(8, 8) });
            control.Controls.Add(close);
            return control;
        }

        public void ControlLoaded()
        {
            this.ControlIsLoaded = true;
        }
    }
}
