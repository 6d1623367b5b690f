/*
 * Result codes returned by the emulation interfaces. They fall into ranges: 0 to 43, 301 to 311,
 * 4000 to 9999, and 10001.
 */
using System.Runtime.InteropServices;

namespace TorroTo.Emulation
{
    [ComVisible(true)]
    public enum StatusCode
    {
        // MS Hllapi Status Codes
        Ok = 0,
        NotConnected = 1,
        ParameterError = 2,
        FileTransferComplete = 3,
        PresentationSpaceIsBusy = 4,
        KeyboardLocked = 5,
        DataTruncated = 6,
        InvalidPosition = 7,
        NotAvailable = 8,
        SystemError = 9,
        NotSupported = 10,
        SessionNotAvailable = 11,
        SessionEnded = 12,
        UndefinedKey = 20,
        OIAUpdated = 21,
        PresentationSpaceUpdated = 22,
        BothUpdated = 23,
        NoSuchField = 24,
        NoKeysAvailable = 25,
        PresentationSpaceChanged = 26,
        FileTransferAborted = 27,
        /// <summary>
        /// FileTransferAborted and TransferAborted share 27, so converting 27 to a name may yield
        /// either one.
        /// </summary>
        TransferAborted = 27,
        ZeroLengthField = 28,
        /// <summary>
        /// Values 29, 30 and 33 are skipped, so casting those numbers gives an unnamed StatusCode.
        /// </summary>
        KeystrokeOverflow = 31,
        AlreadyConnected = 32,
        InboundMessageCancelled = 34,
        OutboundMessageCancelled = 35,
        ContactLost = 36,
        SuccessButDisabled = 37,
        RequestNotComplete = 38,
        DDMAlreadyConnected = 39,
        DisconnectedAsyncPending = 40,
        BufferInUse = 41,
        NoMatchingRequest = 42,
        ApiLockError = 43,

        // PCOMM Specific:
        InvalidFunctionNumber = 301,
        FileNotFound = 302,
        AccessDenied = 305,
        InsufficientMemory = 308,
        InvalidEnvironment = 310,
        InvalidFormat = 311,

        // Host Access classes specific:
        CreateProcessError = 4000,
        UnknownError = 4001,
        StartProcessError = 4002,
        TooManySessions = 4003,
        InvalidPsId = 9998,
        InvalidRowColumn = 9999,

        // Library exclusive
        HllapiNotFound = 10001,
    }
}
