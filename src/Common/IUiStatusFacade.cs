/*
 * Exposes DTM status as getters paired with change events, so a window can subscribe instead of
 * polling. The pairing is not complete: ModifiedInDeviceChanged and DeviceStatusChanged have no
 * matching property here, and IsCommunicationAllowed has no event.
 */
namespace Cynorix.ClrExtension.Common
{
    using Cynorix.Dtm;
    using Cynorix.Dtm.Ui;
    using Cynorix.Dtm.DataAccess;

    /// <summary>
    /// The status of a DTM that a frame's non-modal window shows.
    /// </summary>
    internal interface IUiStatusFacade
    {
        event OnlineStateChangedEventHandler OnlineStateChanged;

        event CommunicationInProgressChangedEventHandler CommunicationInProgressChanged;

        event ModifiedInDtmChangedEventHandler ModifiedInDtmChanged;

        event ModifiedInDeviceChangedEventHandler ModifiedInDeviceChanged;

        event DataSourceChangedHandler DataSourceChanged;

        event ParametersSummaryStateChangedHandler ParametersSummaryStateChanged;

        event ServiceModeActiveChangedHandler ServiceModeActiveChanged;

        event DeviceStatusChangedEventHandler DeviceStatusChanged;

        /// <summary>
        /// With no change event, a window sees a new value of this only when it reads the property
        /// again.
        /// </summary>
        bool IsCommunicationAllowed { get; }

        OnlineState OnlineState { get; }

        bool CommunicationInProgress { get; }

        DataSource DataSource { get; }

        ModificationInDtm ModifiedInDtm { get; }

        ParametersSummaryState ParameterSummaryState { get; }

        bool ServiceModeIsActive { get; }
    }
}
