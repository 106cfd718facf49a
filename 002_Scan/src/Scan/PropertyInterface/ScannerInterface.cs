/*
 * Wraps one scanner, whether physical or demo, behind async calls that read and write tagged
 * properties and send commands through a ManagedTask. Refreshing runs RefreshDevices, then
 * rebuilds the parallel name and handle enumerations, then selects a handle by scanner type, and
 * then Update copies the selected device's capabilities into the public properties. Most later
 * calls branch on IsDemoScanner, which Update sets. The demo path returns fixed values instead of
 * querying the device. Table and bridge moves are passed to two helper objects that get this
 * instance. Failed property reads are logged and usually passed to the result's error handler with
 * the GUI context.
 */
using Ctx.Errors;
using CtxLog;
using TELSALIA.Logic.TaskWrapper.ImageTransfer;
using TELSALIA.Logic.TaskWrapper.Property;
using TELSALIA.Logic.TaskWrapper.Scanner;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.PInvoke.CalibrateLoader;
using Scan.Properties;
using Scan.PropertyInterface.PropertyTypes;
using Scan.PropertyInterface.ResultTypes;
using Scan.Settings;
using Scan.State;
using Scan.Windows;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Scan.PropertyInterface;

public class ScannerInterface : IDisposable
{
    /// <summary>
    /// Carries every property read, property write and scanner command this class issues.
    /// </summary>
    private readonly TELSALIA.Logic.TaskWrapper.ManagedTask task;
    /// <summary>
    /// Passed to the error handlers so they can report failures on the GUI thread.
    /// </summary>
    private readonly SynchronizationContext guiContext;
    /// <summary>
    /// Enumeration of scanner names, rebuilt together with scannerHandleProperty; Update logs an
    /// error when the two counts differ.
    /// </summary>
    private readonly EnumerationProperty<string> scannerProperty;
    /// <summary>
    /// Enumeration of scanner handles. SelectScanner writes one of these values to its tag to
    /// choose the active device.
    /// </summary>
    private readonly EnumerationProperty<int> scannerHandleProperty;
    /// <summary>
    /// Built in the constructor from this instance. It carries out the bridge queue and move calls
    /// and is disposed in Dispose.
    /// </summary>
    private readonly MoveBridgeHelper moveBridgeHelper;
    /// <summary>
    /// Built in the constructor from this instance. It carries out the table queue, move, clear and
    /// wait-for-ready calls and is disposed in Dispose.
    /// </summary>
    private readonly MoveTableHelper moveTableHelper;

    /// <summary>
    /// Property tag read by GetOriginalStatus.
    /// </summary>
    private const string propOriginalStatus = "ctxScannerProp_propOriginalStatus";
    /// <summary>
    /// MaxMoveSpeed accessors choose this tag when flash is true and propMaxMoveSpeedRam otherwise.
    /// </summary>
    private const string propMaxMoveSpeedFlash = "ctxScannerProp_propMaxMoveSpeedFlash";
    private const string propMaxMoveSpeedRam = "ctxScannerProp_propMaxMoveSpeedRam";
    /// <summary>
    /// Tag shared by the power-down timer getter and setter. The constant's name differs from the
    /// tag text, but both methods use this one value.
    /// </summary>
    private const string propSleepTimerMinutes = "ctxScannerProp_propPowerDownTimerMinutes";

    /// <summary>
    /// Holds demo family helpers until Update reads the naScannerFamily value from a physical
    /// device.
    /// </summary>
    public ScannerFamilyHelper Family { get; private set; } = ScannerFamilyHelper.CreateDemo();
    public string FirmwareRelease { get; private set; } = "";
    public string FirmwareVersion { get; private set; } = "";

    public string CurrentScannerName { get; private set; } = "";
    /// <summary>
    /// -1 means no handle: the default, and the value Update sets for the demo scanner or when the
    /// handle read gives null. GetErrorMessage passes it to the native call.
    /// </summary>
    public int CurrentScannerHandle { get; private set; } = -1;
    public string MacAddress { get; private set; } = "";
    public string HardwareId { get; private set; } = "";
    public string ServiceId { get; private set; } = "";
    public string SerialNumber { get; private set; } = "";

    /// <summary>
    /// Only ever replaced as a whole by UpdateScannerList, never edited in place. Until that runs
    /// it is the Empty result.
    /// </summary>
    public EnumerationResult<string> ScannerList { get; private set; } = EnumerationResult<string>.Empty;
    public EnumerationResult<int> ScannerHandleList { get; private set; } = EnumerationResult<int>.Empty;
    
    //-------------------------------------------------
    // Constructor

    public ScannerInterface(TELSALIA.Logic.TaskWrapper.ManagedTask task, Events events, SynchronizationContext guiContext)
    {
        this.task = task;
        this.guiContext = guiContext;
        this.scannerProperty = new EnumerationProperty<string>(task, events, "ctxScannerProp_propScanner", null);
        this.scannerHandleProperty = new EnumerationProperty<int>(task, events, "ctxScannerProp_propScannerHandle", null);
        this.moveBridgeHelper = new MoveBridgeHelper(this);
        this.moveTableHelper = new MoveTableHelper(this);
    }

    public void Dispose()
    {
        moveBridgeHelper.Dispose();
        moveTableHelper.Dispose();
        GC.SuppressFinalize(this);
    }

    //-------------------------------------------------
    // More properties
    
    public bool IsDemoScanner { get; private set; }
    public int MaxWidth { get; private set; }
    public int MaxLength { get; private set; }
    /// <summary>
    /// Update sets this to 7200 for the demo scanner. For a physical device it is the larger of the
    /// grayscale and color speed limits.
    /// </summary>
    public int MaxMoveSpeedLimit1200Ips { get; private set; }

    public bool IsManualLoadSupported { get; private set; }
    /// <summary>
    /// Raw capability level from the device, always 0 for the demo. Above 0 the bridge can move,
    /// and above 1 bridge timeouts are also supported.
    /// </summary>
    public int BridgeMovementSupport { get; private set; }
    public bool IsBridgeMovementSupported => BridgeMovementSupport > 0;
    public bool IsBridgeMovementTimeoutSupported => BridgeMovementSupport > 1;
    /// <summary>
    /// Returns true if a physical scanner was found.
    /// </summary>
    public bool PhysicalScannerFound => ScannerList.Hardcoded.Count >= 2;

    /// <summary>
    /// Both table positions stay 0 unless the mechanical type is a table scanner; see Update.
    /// </summary>
    public int CenterTablePosition { get; private set; }
    public int RightTablePosition { get; private set; }
    public MechanicalScannerType MechanicalType { get; private set; }
    public int MaxExposuresPerLine { get; private set; }
    public ConnectionType Connection { get; private set; }

    //-------------------------------------------------
    // Refresh and close

    public async Task RefreshScannerList(ScannerType scannerType)
    {
        // Order matters: the device list must be refreshed before the enumerations are re-read,
        // and SelectScanner indexes the new handle list.
        await SendCommand(ScannerCommandType.RefreshDevices).ConfigureAwait(true);
        await UpdateScannerList().ConfigureAwait(true);
        await SelectScanner(scannerType).ConfigureAwait(true);
    }

    public async Task TryReopenScanner()
    {
        // Uses the demo flag set by the last Update. The overload taking a bool lets callers pass
        // a flag captured earlier.
        await TryReopenScanner(IsDemoScanner).ConfigureAwait(true);
    }

    public async Task TryReopenScanner(bool isDemoScanner)
    {
        Log.WriteLine(Log.Level.Torriro, $"Enter, {CurrentScannerInfo}");
        // Reopening is a no-op for the demo scanner, so nothing is closed or refreshed.
        if (isDemoScanner)
        {
            return;
        }
        // Closes the device first, then refreshes and always selects the physical scanner type.
        await Close(isDemoScanner).ConfigureAwait(true);
        await RefreshScannerList(ScannerType.Physical).ConfigureAwait(true);
    }

    public async Task ReopenScanner(Window owner, SharedState state)
    {
        await ReopenScanner(owner, state, IsDemoScanner).ConfigureAwait(true);
    }

    public async Task ReopenScanner(Window owner, SharedState state, bool isDemoScanner)
    {
        // The dialog call runs after the reopen attempt, so it sees the scanner list that the
        // reopen produced.
        await TryReopenScanner(isDemoScanner).ConfigureAwait(true);
        await ScannerSearchDialog.ShowIfNeeded(owner, state, isDemoScanner).ConfigureAwait(true);
    }

    public async Task ReopenScannerAfterUnloadingLibrary(Window owner, SharedState state, bool isDemoScanner)
    {
        // Does not call Close first, because UnloadLibrary has already sent CloseDevice before
        // UnloadDevice. The scanner type comes from the flag passed in.
        await RefreshScannerList(isDemoScanner ? ScannerType.Demo : ScannerType.Physical).ConfigureAwait(true);
        await ScannerSearchDialog.ShowIfNeeded(owner, state, isDemoScanner).ConfigureAwait(true);
    }

    public async Task Close()
    {
        await Close(IsDemoScanner).ConfigureAwait(true);
    }

    public async Task Close(bool isDemoScanner)
    {
        // The demo scanner has no device to close, so no CloseDevice command is sent.
        if (isDemoScanner)
        {
            return;
        }
        await SendCommand(ScannerCommandType.CloseDevice).ConfigureAwait(true);
    }

    public async Task SelectScanner(ScannerType scannerType)
    {
        Log.AlwaysWriteLine(Log.Level.Torriro, $"Enter, {CurrentScannerInfo}");
        // The ScannerType value is used directly as the index into the handle list, so the
        // enumeration order must follow the enum order. For example, type value 1 with a one-entry
        // handle list is out of range, gets logged, and falls back to index 0.
        int selectIndex = (int)scannerType;
        Log.AlwaysWriteLine(Log.Level.Torriro, $"Select index: {selectIndex}, ScannerList: {string.Join("; ", ScannerList.Localized)}");
        if (selectIndex >= ScannerHandleList.Hardcoded.Count)
        {
            Log.WriteLine(Log.Level.Error, $"Invalid index: {selectIndex}, ScannerList.Hardcoded: {string.Join(";", ScannerList.Hardcoded)}, ScannerHandleList.Hardcoded: {string.Join(";", ScannerHandleList.Hardcoded)}");
            selectIndex = 0;
        }
        int newHandle = ScannerHandleList.Hardcoded[selectIndex];
        // Writing the handle property switches the active device. On failure the error is
        // reported, the program-shutdown helper is called, and Update still runs afterwards.
        CtxResult result = await task.SetPropertyValue(scannerHandleProperty.Tag, newHandle).ConfigureAwait(true);
        if (!result.IsOK())
        {
            Log.WriteLine(Log.Level.Error, $"Error setting: {scannerHandleProperty.Tag} = {result}");
            result.HandleError(task, guiContext);
            ShutdownHelper.CloseProgramNoScanner();
        }
        // Re-reads the scanner list and all capability properties for the handle just set.
        await Update().ConfigureAwait(true);
        Log.AlwaysWriteLine(Log.Level.Torriro, $"Exit, {CurrentScannerInfo}");
    }

    /// <summary>
    /// Snapshot of the identity fields, used only to make the enter and exit log lines readable.
    /// </summary>
    private string CurrentScannerInfo => $"CurrentScannerName: {CurrentScannerName}, SerialNumber: {SerialNumber}, FirmwareRelease: {FirmwareRelease}, FirmwareVersion: {FirmwareVersion}";

    /// <summary>
    /// Rebuilds both enumerations in the same order: clear, update, then get. The public lists are
    /// replaced only after each get has completed.
    /// </summary>
    private async Task UpdateScannerList()
    {
        scannerProperty.ClearEnumeration();
        scannerHandleProperty.ClearEnumeration();

        await scannerProperty.UpdateEnumeration().ConfigureAwait(true);
        await scannerHandleProperty.UpdateEnumeration().ConfigureAwait(true);

        EnumerationResult<string> scannerList = await scannerProperty.GetEnumeration().ConfigureAwait(true);
        ScannerList = scannerList;

        EnumerationResult<int> scannerHandleList = await scannerHandleProperty.GetEnumeration().ConfigureAwait(true);
        ScannerHandleList = scannerHandleList;
    }

    public async Task Update()
    {
        // Needs to be first since below code requires the library
        await UpdateScannerList().ConfigureAwait(true);

        // Calls Shutdown when even the demo entry is missing, but execution continues into the
        // code below.
        if (ScannerList.Hardcoded.Count == 0)
        {
            Log.WriteLine(Log.Level.Error, "Critical error. No scanners found, not even demo scanner.");
            Application.Current.Shutdown();
        }
        if (ScannerList.Hardcoded.Count != ScannerHandleList.Hardcoded.Count)
        {
            Log.WriteLine(Log.Level.Error, "ScannerList.Hardcoded.Count != ScannerHandleList.Hardcoded.Count, ScannerList.Hardcoded: "+string.Join(";", ScannerList.Hardcoded)+", ScannerHandleList.Hardcoded: " + string.Join(";", ScannerHandleList.Hardcoded));
        }

        // Is the scanner a demo scanner or physical scanner?
        bool supported = await task.IsPropertySupported("ctxScannerProp_naIsRealScanner").ConfigureAwait(true);
        if (supported)
        {
            PropertyValueResult<int> result = await task.GetPropertyValue<int>("ctxScannerProp_naIsRealScanner").ConfigureAwait(true);
            supported = (result.Value == 0);
        }
        IsDemoScanner = supported;

        // Name
        if (IsDemoScanner)
        {
            // Demo values are fixed or taken from install settings. Only the maximum width and
            // length are read through the task.
            CurrentScannerName = Resources.ScannerInterface_DemoScanner;
            CurrentScannerHandle = -1;
            IsDemoScanner = true;
            FirmwareRelease = InstallSettings.Version;
            FirmwareVersion = InstallSettings.Build;
            PropertyValueResult<int> widthResult = await task.GetPropertyValue<int>("ctxScannerProp_naMaxScanWidth").ConfigureAwait(true);
            MaxWidth = widthResult.Value;
            PropertyValueResult<int> lengthResult = await task.GetPropertyValue<int>("ctxScannerProp_naMaxScanLength").ConfigureAwait(true);
            MaxLength = lengthResult.Value;
            MaxMoveSpeedLimit1200Ips = 7200;
            IsManualLoadSupported = false;
            BridgeMovementSupport = 0;
            Family = ScannerFamilyHelper.CreateDemo();
            MacAddress = "---";
            HardwareId = "---";
            ServiceId = "---";
            SerialNumber = "---";
            MechanicalType = MechanicalScannerType.TableCCD;
            CenterTablePosition = 0;
            RightTablePosition = 0;
            MaxExposuresPerLine = SettingsHelper.ExposuresPerLineMax;
            Connection = ConnectionType.Usb3;
        }
        else
        {
            // A null result falls back to an empty name and a -1 handle instead of throwing.
            ValueResult<string> scannerResult = await scannerProperty.Get().ConfigureAwait(true);
            CurrentScannerName = scannerResult?.Hardcoded ?? "";
            ValueResult<int> scannerHandleResult = await scannerHandleProperty.Get().ConfigureAwait(true);
            CurrentScannerHandle = scannerHandleResult?.Hardcoded ?? -1;
            
            // FirmwareRelease and FirmwareVersion
            PropertyValueResult<string> firmwareReleaseResult = await task.GetPropertyValue<string>("ctxScannerProp_saFirmwareRelease").ConfigureAwait(true);
            // Trailing NUL characters are removed from the fixed-length firmware strings before
            // they are stored. The same is done for the serial number.
            FirmwareRelease = firmwareReleaseResult.Value.TrimEnd('\0');
            PropertyValueResult<string> firmwareRevisionResult = await task.GetPropertyValue<string>("ctxScannerProp_saFirmwareRevision").ConfigureAwait(true);
            FirmwareVersion = firmwareRevisionResult.Value.TrimEnd('\0');
            
            PropertyValueResult<int> widthResult = await task.GetPropertyValue<int>("ctxScannerProp_naMaxScanWidth").ConfigureAwait(true);
            MaxWidth = widthResult.Value;
            PropertyValueResult<int> lengthResult = await task.GetPropertyValue<int>("ctxScannerProp_naMaxScanLength").ConfigureAwait(true);
            MaxLength = lengthResult.Value;
            PropertyValueResult<int> limitGrayscaleResult = await task.GetPropertyValue<int>("ctxScannerProp_naMaxSpeedGrayscale").ConfigureAwait(true);
            int limitGrayscale = limitGrayscaleResult.Value;
            PropertyValueResult<int> limitColorResult = await task.GetPropertyValue<int>("ctxScannerProp_naMaxSpeedColor").ConfigureAwait(true);
            int limitColor = limitColorResult.Value;
            // Use the higher limit, that way we can let Task handle color/grayscale adjustment
            MaxMoveSpeedLimit1200Ips = Math.Max(limitGrayscale, limitColor);
            
            PropertyValueResult<int> manualLoadResult = await task.GetPropertyValue<int>("ctxScannerProp_naManualLoadSupported").ConfigureAwait(true);
            // Only bit 0 is tested. For example, a value of 3 gives true and a value of 2 gives
            // false.
            IsManualLoadSupported = (manualLoadResult.Value & 1) == 1;

            PropertyValueResult<int> bridgeMovementResult = await task.GetPropertyValue<int>("ctxScannerProp_naSupportsBridgeMovement").ConfigureAwait(true);
            BridgeMovementSupport = bridgeMovementResult.Value;

            PropertyValueResult<int> familyResult = await task.GetPropertyValue<int>("ctxScannerProp_naScannerFamily").ConfigureAwait(true);
            int familyValue = familyResult.Value;
            Family = ScannerFamilyHelper.CreatePhysical(familyValue);
            
            PropertyValueResult<string> macAddressResult = await task.GetPropertyValue<string>("ctxScannerProp_saMacAddress").ConfigureAwait(true);
            // Hyphen separators become colons, so 00-11-22 is stored as 00:11:22.
            MacAddress = macAddressResult.Value.Replace('-', ':');
            PropertyValueResult<string> hardwareIdResult = await task.GetPropertyValue<string>("ctxScannerProp_propHardwareId").ConfigureAwait(true);
			HardwareId = hardwareIdResult.Value.FormatHardwareId();
            PropertyValueResult<string> ServiceIdResult = await task.GetPropertyValue<string>("ctxScannerProp_propBornOnDate").ConfigureAwait(true);
            // Filled from the propBornOnDate tag without any change.
            ServiceId = ServiceIdResult.Value;
            PropertyValueResult<string> serialNumberResult = await task.GetPropertyValue<string>("ctxScannerProp_saSerialNumber").ConfigureAwait(true);
            SerialNumber = serialNumberResult.Value.TrimEnd('\0');

            PropertyValueResult<int> mechanicalTypeResult = await task.GetPropertyValue<int>("ctxScannerProp_naType").ConfigureAwait(true);
            MechanicalType = (MechanicalScannerType)mechanicalTypeResult.Value;
            // Depends on MaxLength having been read above. Example: a table scanner with MaxLength
            // 1001 gets RightTablePosition 1001 and, by integer division, CenterTablePosition 500.
            // Other types get 0 for both.
            RightTablePosition = MechanicalType.IsTableScanner() ? MaxLength : 0;
            CenterTablePosition = RightTablePosition / 2;

            // For the ScanTableConfiguration            
            PropertyValueResult<int> maxExposuresPerLineResult = await task.GetPropertyValue<int>("ctxScannerProp_naMaxExposuresPerLine").ConfigureAwait(true);
            MaxExposuresPerLine = maxExposuresPerLineResult.Value;
            ConnectionType connection = await GetConnection().ConfigureAwait(true);
            Connection = connection;
        }
    }

    /// <summary>
    /// Maps the native connection type to ConnectionType. Only the USBCY connection needs a second
    /// read, to tell USB 3 from USB 2. Plain USB always maps to Usb2, and any value not handled
    /// maps to Unsupported.
    /// </summary>
    private async Task<ConnectionType> GetConnection()
    {
        PropertyValueResult<ctxConnectionType> connectionResult = await task.GetPropertyValue<ctxConnectionType>("ctxScannerProp_naHardwareConnectionType").ConfigureAwait(true);
        switch (connectionResult.Value)
        {
            case ctxConnectionType.CTX_CONNECTION_USB:
                {
                    return ConnectionType.Usb2;
                }
            case ctxConnectionType.CTX_CONNECTION_ETHERNET:
                {
                    return ConnectionType.Ethernet;
                }
            case ctxConnectionType.CTX_CONNECTION_USBCY:
                {
                    PropertyValueResult<int> usb3Result = await task.GetPropertyValue<int>("ctxScannerProp_naIsUsb3Connection").ConfigureAwait(true);
                    return (usb3Result.Value != 0) ? ConnectionType.Usb3 : ConnectionType.Usb2;
                }
            default:
                {
                    return ConnectionType.Unsupported;
                }
        }
    }

    public async Task<string> GetIpAddress()
    {
        // The demo scanner returns the same "---" placeholder that Update uses for its identity
        // fields.
        if (IsDemoScanner)
        {
            return "---";
        }
        PropertyValueResult<string> ipAddressResult = await task.GetPropertyValue<string>("ctxScannerProp_saIpAddress").ConfigureAwait(true);
        return ipAddressResult.Value;
    }

    public async Task<LaserMetaData> GetLaserMetaData()
    {
        return await task.GetLaserMetaData().ConfigureAwait(true);
    }

    public async Task<bool> IsScanRunning()
    {
        LaserMetaData metaData = await GetLaserMetaData().ConfigureAwait(true);
        // Reads the whole laser metadata block just to return its scanRunning flag.
        return metaData.scanRunning;
    }

    /// <summary>
    /// Returns CommunicationError when the read fails. handleError chooses whether the error is
    /// also passed to the error handler or only logged, so pollers can call this quietly.
    /// </summary>
    public async Task<OriginalStatusType> GetOriginalStatus(bool handleError = true)
    {
        if (IsDemoScanner)
        {
            // So when ScanWindow is opened it can goto ToStopReady without issues
            return OriginalStatusType.ReadyLoaded;
        }
        PropertyValueResult<OriginalStatusType> originalStatusResult = await task.GetPropertyValue<OriginalStatusType>(propOriginalStatus).ConfigureAwait(true);
        Log.WriteLine(Log.Level.Detail, $"{originalStatusResult.Value}");
        if (!originalStatusResult.Result.IsOK())
        {
            Log.WriteLine(Log.Level.Error, $"Error getting {propOriginalStatus}: {originalStatusResult.Result}");
            if (handleError)
            {
                originalStatusResult.Result.HandleErrorAsync(task, guiContext);
            }
            return OriginalStatusType.CommunicationError;
        }
        return originalStatusResult.Value;
    }

    /// <summary>
    /// The monitor checks if we are ready, however any user interaction such as manually moving the table
    /// renders <code>OriginalStatus</code> to ready unsafe unloaded. It's also possible the user have manually moved
    /// the table and moved it back since last check.
    /// </summary>
    /// <remarks>
    /// The monitor sets <code>OriginalStatus</code> to <code>Unknown</code> for such cases.
    /// </remarks>
    public async Task<ReadyStatusType> GetReadyStatus(IsReadyOptions options)
    {
        OriginalStatusType originalStatus = await GetOriginalStatus().ConfigureAwait(true);
        // Checked in order: moving first, then ready under the caller's options. If the scanner is
        // not ready but manual load is supported, the same status is tested again with AllowMoved
        // and AllowUnknown. A pass there means a reload can fix it, and otherwise the user must
        // act.
        if (originalStatus.IsMoving())
        {
            return ReadyStatusType.Moving;
        }
        else if (originalStatus.IsReady(options))
        {
            return ReadyStatusType.Ready;
        }
        if (IsManualLoadSupported && originalStatus.IsReady(IsReadyOptions.AllowMoved | IsReadyOptions.AllowUnknown))
        {
            return ReadyStatusType.ReloadNeeded;
        }
        return ReadyStatusType.UserNeeded;
    }

    /// <summary>
    /// Blocks until scanner is ready or we get an error.
    /// </summary>
    public async Task<bool> WaitForScannerReady(CancellationToken cancellationToken = default)
    {
        return await moveTableHelper.WaitForReady(cancellationToken).ConfigureAwait(true);
    }

    public async Task<LampLeverPosition> GetLampLeverPosition()
    {
        // Families without lamp levers always report UpUp, and no sensor read is made.
        if (!Family.IsLampLeversSupported)
        {
            return LampLeverPosition.UpUp;
        }
        // Bits of the sensor 97 word name the front and back levers; a set bit means that lamp is
        // down. Example: only FrontLampDown set gives DownUp.
        Sensor97Type sensorStatus = await GetSensor97Flags().ConfigureAwait(true);
        bool front = sensorStatus.HasFlag(Sensor97Type.FrontLampDown);
        bool back = sensorStatus.HasFlag(Sensor97Type.BackLampDown);
        if (front && back)
        {
            return LampLeverPosition.DownDown;
        }
        if (front)
        {
            return LampLeverPosition.DownUp;
        }
        if (back)
        {
            return LampLeverPosition.UpDown;
        }
        return LampLeverPosition.UpUp;
    }

    public async Task<bool> HasLampLeverPosition(LampLeverPosition wanted)
    {
        LampLeverPosition current = await GetLampLeverPosition().ConfigureAwait(true);
        Log.WriteLine(Log.Level.Detail, $"current: {current}, wanted: {wanted}");
        // Logs both positions before the equality test, so mismatches show up in the detail log.
        return wanted == current;
    }

    public async Task<Tuple<CtxResult, bool>> HasCalibration(IlluminationMode mode)
    {
        // Passes through the task's result code together with the calibration flag. The mode is
        // converted to the task's own type first.
        return await task.IsCalibrated(mode.ToTask()).ConfigureAwait(true);
    }

    public async Task ClearMoveTableQueue()
    {
        await moveTableHelper.Clear().ConfigureAwait(true);
    }

    public async Task QueueMoveTable(TableMoveType move, int position = 0)
    {
        await moveTableHelper.QueueMoveTable(move, position).ConfigureAwait(true);
    }

    public async Task<bool> MoveTable(TableMoveType move, int position = 0, CancellationToken cancellationToken = default)
    {
        return await moveTableHelper.MoveTable(move, position, cancellationToken).ConfigureAwait(true);
    }

    public async Task QueueMoveBridge(BridgeMoveType move, int position = 0, int speed = 2, int timeoutMs = 0)
    {
        await moveBridgeHelper.QueueMoveBridge(move, position, speed, timeoutMs).ConfigureAwait(true);
    }

    public async Task<CtxResult> MoveBridge(BridgeMoveType move, int position = 0, int speed = 2, int timeoutMs = 0)
    {
        return await moveBridgeHelper.MoveBridge(move, position, speed, timeoutMs).ConfigureAwait(true);
    }

    public async Task<CtxResult> SendCommand(ScannerCommandType command)
    {
        // When the device lacks wake-up support, ConditionalSleep is skipped and reported as OK,
        // so callers cannot tell it was not sent.
        if (command == ScannerCommandType.ConditionalSleep)
        {
            if (!await IsConditionalSleepSupported().ConfigureAwait(true))
            {
                return CtxResult.OK;
            }
        }
        // Only this overload logs failures. The overloads that take parameters return the task
        // result unlogged.
        CtxResult result = await task.SendScannerCommand(command).ConfigureAwait(true);
        if (!result.IsOK())
        {
            Log.WriteLine(Log.Level.Error, $"Error, command: {command}, result: {result}");
        }

        return result;
    }

    public async Task<CtxResult> SendCommand(ScannerCommandType command, int param1)
    {
        return await task.SendScannerCommand(command, param1).ConfigureAwait(true);
    }

    public async Task<CtxResult> SendCommand(ScannerCommandType command, int param1, int param2)
    {
        return await task.SendScannerCommand(command, param1, param2).ConfigureAwait(true);
    }

    public async Task<CtxResult> SendCommand(ScannerCommandType command, int param1, int param2, int param3)
    {
        return await task.SendScannerCommand(command, param1, param2, param3).ConfigureAwait(true);
    }

    private async Task<bool> IsConditionalSleepSupported()
    {
        PropertyValueResult<int> sleepSupportedResult = await task.GetPropertyValue<int>("ctxScannerProp_naWakeUpSupported").ConfigureAwait(true);
        // Only an exact value of 1 counts as supported; 2 or any other non-zero value does not.
        return sleepSupportedResult.Value == 1;
    }

    //--------------------------------------------------------------------------
    // Advanced Setup

    public async Task<int> GetMaxMoveSpeed1200Ips(bool flash)
    {
        // One pair of accessors serves both stores; flash selects the flash tag instead of the RAM
        // tag.
        string command = flash ? propMaxMoveSpeedFlash : propMaxMoveSpeedRam;
        PropertyValueResult<int> maxMoveSpeedResult = await task.GetPropertyValue<int>(command).ConfigureAwait(true);
        if (!maxMoveSpeedResult.Result.IsOK())
        {
            Log.WriteLine(Log.Level.Error, $"Error getting {command}: {maxMoveSpeedResult.Result}");
            maxMoveSpeedResult.Result.HandleErrorAsync(task, guiContext);
            // -1 is the error result, so callers must check for it before treating the value as a
            // speed.
            return -1;
        }
        return maxMoveSpeedResult.Value;
    }

    public async Task<bool> SetMaxMoveSpeed1200Ips(int speed, bool flash)
    {
        string command = flash ? propMaxMoveSpeedFlash : propMaxMoveSpeedRam;
        CtxResult result = await task.SetPropertyValue(command, speed).ConfigureAwait(true);
        if (!result.IsOK())
        {
            Log.WriteLine(Log.Level.Error, $"Error setting {command}: {result}");
            result.HandleErrorAsync(task, guiContext);
        }
        // The result code is re-checked for the return value; on failure the error has already
        // been logged and passed to the handler.
        return result.IsOK();
    }

    /// <summary>
    /// Returns -1 on error.
    /// </summary>
    public async Task<int> GetPowerDownTimerMinutes()
    {
        PropertyValueResult<int> sleepTimerResult = await task.GetPropertyValue<int>(propSleepTimerMinutes).ConfigureAwait(true);
        if (!sleepTimerResult.Result.IsOK())
        {
            Log.WriteLine(Log.Level.Error, $"Error getting {propSleepTimerMinutes}: {sleepTimerResult.Result}");
            sleepTimerResult.Result.HandleErrorAsync(task, guiContext);
            return -1;
        }
        return sleepTimerResult.Value;
    }

    /// <summary>
    /// Should not set zero or negative values.
    /// </summary>
    public async Task<bool> SetPowerDownTimerMinutes(int minutes)
    {
        // The value is passed to the device as given, with no range check here.
        CtxResult result = await task.SetPropertyValue(propSleepTimerMinutes, minutes).ConfigureAwait(true);
        if (!result.IsOK())
        {
            Log.WriteLine(Log.Level.Error, $"Error setting {propSleepTimerMinutes}: {result}");
            result.HandleErrorAsync(task, guiContext);
        }
        return result.IsOK();
    }

    public async Task<bool> IsActivated()
    {
        PropertyValueResult<int> result = await task.GetPropertyValue<int>("ctxScannerProp_naCobraSupport").ConfigureAwait(true);
        int value = result.Value;
        // Bit 0 and bit 2 are read from the same word. Examples: 0 gives true (no eValid and
        // Cobra), 1 gives false (not activated), and 5 gives true (activated).
        bool evalidAndCobra = value.GetBit(0); // eValid + Cobra
        bool activated = value.GetBit(2); // COBRA_CTRL_EVALUE
        // Returns <code>true</code> if:
        // * eValid and Cobra support --> activation dialog is never shown --> no need for privileged mode
        // * or, has been activated
        return activated || !evalidAndCobra;
    }

    public async Task<BridgePositionType> GetBridgePosition()
    {
        Sensor97Type sensorStatus = await GetSensor97Flags().ConfigureAwait(true);

        // Bottom needs both bottom sensors, while Top needs only one top sensor. Bottom is tested
        // first, so it wins when both are set, and no match gives Unknown.
        if (sensorStatus.HasFlag(Sensor97Type.BridgeLeftBottom) && sensorStatus.HasFlag(Sensor97Type.BridgeRightBottom))
        {
            return BridgePositionType.Bottom;
        }
        else if (sensorStatus.HasFlag(Sensor97Type.BridgeLeftTop) || sensorStatus.HasFlag(Sensor97Type.BridgeRightTop))
        {
            return BridgePositionType.Top;
        }
        return BridgePositionType.Unknown;
    }

    public async Task<Sensor27Type> GetSensor27Flags()
    {
        PropertyValueResult<int> sensorStatusResult = await task.GetPropertyValue<int>("ctxScannerProp_propSensorStatus27").ConfigureAwait(true);
        // The raw integer is cast straight to the flags enum, so bits the enum does not name are
        // kept.
        return (Sensor27Type)sensorStatusResult.Value;
    }

    public async Task<Sensor97Type> GetSensor97Flags()
    {
        PropertyValueResult<int> sensorStatusResult = await task.GetPropertyValue<int>("ctxScannerProp_propSensorStatus97").ConfigureAwait(true);
        return (Sensor97Type)sensorStatusResult.Value;
    }

    public async Task<OriginalStatus102Type> GetOriginalStatus102Flags()
    {
        // This status is read as a byte, unlike the sensor words, which are read as int.
        PropertyValueResult<byte> originalStatus102Result = await task.GetPropertyValue<byte>("ctxScannerProp_propOriginalStatus102").ConfigureAwait(true);
        return (OriginalStatus102Type)originalStatus102Result.Value;
    }

    public async Task SetSequenceNumber(ushort sequenceNumber)
    {
        Log.WriteLine(Log.Level.Detail, $"sequenceNumber: {sequenceNumber}");
        // The number is encoded by SequenceNumberHelper and sent as the command's single
        // parameter.
        await SendCommand(ScannerCommandType.SaveSequenceNumber, SequenceNumberHelper.Encode(sequenceNumber)).ConfigureAwait(true);
    }

    //--------------------------------------------------------------------------
    // Calibration Loader

    public async Task UnloadLibrary()
    {
        await UnloadLibrary(IsDemoScanner).ConfigureAwait(true);
    }

    public async Task UnloadLibrary(bool isDemoScanner)
    {
        Log.WriteLine(Log.Level.Detail, $"CurrentScannerName: {CurrentScannerName}");
        // The demo scanner has no device library to unload. For a physical one, the device is
        // closed before the unload command is sent.
        if (isDemoScanner)
        {
            return;
        }
        await Close(isDemoScanner).ConfigureAwait(true);
        await SendCommand(ScannerCommandType.UnloadDevice).ConfigureAwait(true);
    }

    public string GetErrorMessage(uint ctxResultCode)
    {
        // Uses the handle from the last Update, so it is -1 for the demo scanner or before any
        // selection.
        return NativeMethods.GetErrorMessage(CurrentScannerHandle, ctxResultCode);
    }
}
