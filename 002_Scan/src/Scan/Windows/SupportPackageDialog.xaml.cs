/*
 * Guides the user through building a support package as a small state machine: Initial,
 * MovingTable, LoadCalibrationPlate, CreatingPackage and Done. Each button handler changes
 * dialogState and then calls Update, which hides every button and the image and shows only those
 * for the current state. Package creation has native code write service files into a temporary
 * folder and exports them to a named file. It then reopens the scanner and returns the table to
 * its neutral position. Cancel sets a flag, cancels the shared token source and asks the native
 * side to stop, and the flag is checked between the awaited steps.
 */
using Ctx.Errors;
using TELSALIA.Logic.IO.FileSystem;
using Scan.DataTypes.CtxResultTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.PropertyInterface;
using Scan.State;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Scan.PInvoke.CalibrateLoader;

namespace Scan.Windows;

public partial class SupportPackageDialog : IDisposable
{
    private readonly bool isRD;
    private readonly SharedState? state;

    private DialogState dialogState;
    private bool cancel;
    /// <summary>
    /// Reset to Default before each native call and passed to it by ref.
    /// </summary>
    private ART_CALIBRATE_API_GENERATE_SERVICE_FILES_SETUP apiSetup =
        ART_CALIBRATE_API_GENERATE_SERVICE_FILES_SETUP.Default;
    /// <summary>
    /// One token source serves the dialog's whole lifetime and is never replaced. Once CancelButton
    /// cancels it, any later wait that uses its token ends at once.
    /// </summary>
    private readonly CancellationTokenSource moveTableCancellationTokenSource = new();
    /// <summary>
    /// Starts true, so the Done text reports success unless a table move returned false.
    /// </summary>
    private bool moveSuccess = true;
    /// <summary>
    /// Set by ExportPackage and shown in the Done text. It is empty until an export runs.
    /// </summary>
    private string filename = "";

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="state">The state.</param>
    /// <param name="isRD">True if is remote diagnostics.</param>
    private SupportPackageDialog(SharedState state, bool isRD)
    {
        this.state = state;
        this.isRD = isRD;

        InitializeComponent();
        InitializeCalibrationPlatePositionImage();
    }

    /// <inheritdoc/>
    public void Dispose()
    {
        moveTableCancellationTokenSource.Dispose();
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Show calibrate support package dialog.
    /// </summary>
    /// <param name="owner">The parent window.</param>
    /// <param name="state">The state.</param>
    /// <param name="isRD">True if is remote diagnostics.</param>
    public static bool Show(Window owner, SharedState state, bool isRD)
    {
        // Returns false before the dialog is created when the low-disk check returns false.
        if (!LowDiskSpaceDialog.ShowIfNeeded(owner, ServicePackageHelper.GetDefaultDirectory()))
        {
            return false;
        }

        // The using statement disposes the token source after the modal call returns.
        using var dialog = new SupportPackageDialog(state, isRD)
        {
            Owner = owner,
        };

        return dialog.ShowDialogWithDisabledMainWindow() == true;
    }

    private void InitializeCalibrationPlatePositionImage()
    {
        // Skipped in the designer, so the image is only loaded when the application runs.
        if (this.InDesignMode())
        {
            return;
        }

        // The Belmetor skin gets its own illustration; every other skin uses the second one.
        var fileName = Settings.InstallSettings.Skin == DataTypes.Enums.SkinType.Belmetor
            ? "Calibration-illustration_ctx.png"
            : "Calibration-illustration_clt.png";
        var uri = $"pack://application:,,,/Resources/{fileName}";
        CalibrationPlatePositionImage.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(uri));
    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        Owner.Center(this);
        Update(true);
    }

    private void Update(bool logState = true)
    {
        if (logState)
        {
            CtxLog.Log.WriteLine(CtxLog.Log.Level.Detail, $"dialogState: {dialogState}");
        }

        // Everything is hidden first, so each state only has to show its own controls. The raw
        // state name stays as the text only when the state is unknown.
        CalibrationPlatePositionImage.Visibility = Visibility.Hidden;
        MoveTableButton.SetButtonState(ButtonState.Collapsed);
        CreatePackageButton.SetButtonState(ButtonState.Collapsed);
        CancelButton.SetButtonState(ButtonState.Collapsed);
        CloseButton.SetButtonState(ButtonState.Collapsed);

        InfoTextBox.Text = $"{dialogState}";

        switch (dialogState)
        {
            case DialogState.Initial:
                InfoTextBox.Text = Properties.Resources.SupportPackageDialog_InitialText;
                MoveTableButton.SetButtonState(ButtonState.Primary);
                CloseButton.SetButtonState(ButtonState.Secondary);
                break;
            case DialogState.MovingTable:
                InfoTextBox.Text = Properties.Resources.CalibrateDialog_MovingTableText;
                CancelButton.SetButtonState(ButtonState.Secondary);
                break;
            case DialogState.LoadCalibrationPlate:
                InfoTextBox.Text = Properties.Resources.CalibrateDialog_LoadPaperText;
                CalibrationPlatePositionImage.Visibility = Visibility.Visible;
                CreatePackageButton.SetButtonState(ButtonState.Primary);
                CloseButton.SetButtonState(ButtonState.Secondary);
                break;
            case DialogState.CreatingPackage:
                InfoTextBox.Text = Properties.Resources.SupportPackageDialog_CreatingPackageText;
                CancelButton.SetButtonState(ButtonState.Secondary);
                break;
            // Cancel is checked before the move result, so a cancelled move reports cancellation
            // rather than a load failure.
            case DialogState.Done:
                if (cancel)
                {
                    InfoTextBox.Text = Properties.Resources.SupportPackageDialog_CancelledText;
                }
                else if (!moveSuccess) // not successful if table not loaded
                {
                    CtxResult result = CtxLogicErrors.CreateCtxResult(CtxLogicErrors.CtxLogicErrorValue.CalibrateSP_LoadPaper);
                    InfoTextBox.Text = result.FormatText(Properties.Resources.SupportPackageDialog_LoadPaperFailedText);
                }
                else // everything went fine
                {
                    InfoTextBox.Text = Properties.Resources.SupportPackageDialog_DoneText + Environment.NewLine + Environment.NewLine + filename;
                }

                CloseButton.SetButtonState(ButtonState.Primary);
                break;
            default:
                CtxLog.Log.WriteLine(CtxLog.Log.Level.Error, $"Unknown state: {dialogState}");
                break;
        }
    }

    /// <summary>
    /// Simulate scanning.
    /// </summary>
    /// <returns>True if not cancelled.</returns>
    private static async Task<bool> DemoScannerDelay(TimeSpan timeSpan, CancellationToken cancelToken)
    {
        // Task.Delay with a cancelled token throws TaskCanceledException, which becomes false
        // here. A demo wait therefore reports cancellation the same way a real move does.
        try
        {
            await Task.Delay(timeSpan, cancelToken).ConfigureAwait(true);
        }
        catch (TaskCanceledException)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns whether the move finished. Demo scanners just wait five seconds instead of moving.
    /// </summary>
    private async Task<bool> MoveTableTo(ScannerInterface scanner, TableMoveType toPosition)
    {
        try
        {
            if (scanner.IsDemoScanner)
            {
                return await DemoScannerDelay(TimeSpan.FromSeconds(5), moveTableCancellationTokenSource.Token).ConfigureAwait(true);
            }
            else
            {
                return await scanner.MoveTable(toPosition, 0, moveTableCancellationTokenSource.Token).ConfigureAwait(true);
            }
        }
        finally
        {
            // After a cancel, the table is sent to the configured neutral position using
            // state.Scanner. Because this is in the finally block, it runs whether the move
            // returned or threw.
            if (moveTableCancellationTokenSource.Token.IsCancellationRequested)
            {
                await state.Scanner.MoveTable(state.Settings.System.NeutralTablePosition.ToTableMoveType()).ConfigureAwait(true);
            }
        }
    }

    private async void MoveTableButton_Click(object sender, RoutedEventArgs e)
    {
        if (state == null)
        {
            return;
        }

        // Reset so that an earlier failed move does not carry over into this attempt.
        moveSuccess = true;
        dialogState = DialogState.MovingTable;
        Update();

        moveSuccess = await MoveTableTo(state.Scanner, TableMoveType.ToMiddle).ConfigureAwait(true);

        // A failed or cancelled move skips the plate step and goes straight to Done.
        if (moveSuccess && !cancel)
        {
            dialogState = DialogState.LoadCalibrationPlate;
        }
        else
        {
            dialogState = DialogState.Done;
        }

        Update();
    }

    private async void CreatePackageButton_Click(object sender, RoutedEventArgs e)
    {
        // Clears any cancel left from the move step so that package creation can run.
        cancel = false;
        dialogState = DialogState.CreatingPackage;
        Update();
        var outputPath = PathHelper.TemporarySupportFiles();
        // Emptied first, so the package only holds files produced by this run.
        FileUtility.CleanFolder(outputPath);

        if (state.Scanner.IsDemoScanner)
        {
            // In demo mode the delay's return value is not used; only the cancel flag decides
            // whether to export.
            if (!cancel)
            {
                await DemoScannerDelay(TimeSpan.FromSeconds(5), moveTableCancellationTokenSource.Token).ConfigureAwait(true);
            }

            if (!cancel)
            {
                await ExportPackage().ConfigureAwait(true);
            }
        }
        else
        {
            if (!cancel)
            {
                await CreateScannerFiles(outputPath).ConfigureAwait(true);
            }

            if (!cancel)
            {
                await ExportPackage().ConfigureAwait(true);
            }

            // Reopening the scanner and returning the table to neutral run even after a cancel.
            await state.Scanner.ReopenScanner(this, state).ConfigureAwait(true);
            TableMoveType toPosition = state.Settings.System.NeutralTablePosition.ToTableMoveType();
            await MoveTableTo(state.Scanner, toPosition).ConfigureAwait(true);
        }

        // The temporary folder is removed whatever happened above, and the return value is
        // discarded.
        _ = FileUtility.RemoveFolder(outputPath, true);
        dialogState = DialogState.Done;
        Update();
    }

    private async Task CreateScannerFiles(string outputPath)
    {
        CtxLog.Log.WriteLine(CtxLog.Log.Level.Detail, "outputPath: " + outputPath);
        apiSetup = ART_CALIBRATE_API_GENERATE_SERVICE_FILES_SETUP.Default;
        apiSetup.iniPath = "";
        apiSetup.logPath = outputPath;
        apiSetup.scanner = state.Scanner.CurrentScannerHandle;
        // Runs the blocking native call on a thread-pool thread, so the UI keeps responding and
        // Cancel can still be clicked. The native result is only logged.
        var result = await Task.Run(()
            => NativeMethods.GenerateServiceFiles(ref apiSetup)).ConfigureAwait(true);
        CtxLog.Log.WriteLine(CtxLog.Log.Level.Detail, $"result: {result}");
    }

    private async Task ExportPackage()
    {
        filename = ServicePackageHelper.GetDefaultFileName();
        // The package is written to the default directory under a newly generated name, and the
        // remote-diagnostics flag is passed through.
        await ServicePackageHelper.Export(Path.Combine(ServicePackageHelper.GetDefaultDirectory(), filename), isRD).ConfigureAwait(true);
    }

    /// <summary>
    /// Sets all three cancel signals, because the click may arrive during a table move, a native
    /// file generation or a demo wait.
    /// </summary>
    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        cancel = true;
        moveTableCancellationTokenSource.Cancel();
        NativeMethods.Cancel();
    }

    private void HeaderPanel_CloseClick(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Declared in flow order. Initial is the zero value, so a new dialog starts there.
    /// </summary>
    private enum DialogState
    {
        Initial,
        MovingTable,
        LoadCalibrationPlate,
        CreatingPackage,
        Done,
    }
}
