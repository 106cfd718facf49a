/*
 * Runs a modal, step-by-step color calibration wizard: print a layout sheet, move the table, scan
 * the sheet, optionally print a gray-balance sheet, then save red and green balance values on
 * close. The current step lives in dialogState. Each click handler awaits the scanner or transfer
 * work for its step, stores the next state and calls Update, which rebuilds the visible buttons
 * and text for that state. The cancel flag and the last CtxResult together decide IsOK, which
 * picks the final text and whether closing saves the calibration.
 */
using Ctx.Errors;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.PropertyInterface;
using Scan.Settings;
using Scan.State;
using CtxLog;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace Scan.Windows {
  public partial class CLCWizardDialog : Window, IDisposable {

    private enum DialogState {
      PrintSheet,
      MoveTableBeforeScan,
      MovingTable,
      ScanSheet,
      Scanning,
      PrintGrayBalance,
      Done
    }

    private readonly SharedState state;

    private readonly TransferHandler transferHandler;

    private DialogState dialogState;

    /// <summary>
    /// Shared by MoveTableTo and the Cancel button, so a click during MovingTable can stop an
    /// in-flight table move; disposed in Dispose.
    /// </summary>
    private readonly System.Threading.CancellationTokenSource moveTableCancellationTokenSource = new();

    /// <summary>
    /// Set by any Cancel click and cleared only by RestartCalibrationButton_Click; while set, IsOK
    /// is false whatever result holds.
    /// </summary>
    private bool cancel;

    /// <summary>
    /// Holds the outcome of the last print or scan step; read by IsOK and formatted into the error
    /// text in GetDoneText.
    /// </summary>
    private CtxResult result = CtxResult.OK;

    private CLCWizardDialog(SharedState sharedState, TransferHandler transferHandler) {
      state = sharedState;
      this.transferHandler = transferHandler;
      InitializeComponent();
      InitializeSheetPositionImage();
    }

    private bool IsOK => !cancel && result.IsOK();


    #region IDisposable implementation

    public void Dispose() {
      moveTableCancellationTokenSource.Dispose();
      GC.SuppressFinalize(this);
    }
    #endregion

    private void InitializeSheetPositionImage() {
      if (this.InDesignMode()) {
        return;
      }
      var file = InstallSettings.Skin == SkinType.Belmetor ? "Placing-printed-color-sheet.png" : "Placing-printed-color-sheet.png";
      var uriString = "pack://application:,,,/Resources/" + file;
      this.SheetPositionImage.Source = new BitmapImage(new Uri(uriString, UriKind.Absolute));
    }

    public static bool Show(Window owner, SharedState state, TransferHandler transferHandler) {
      // The using declaration disposes the dialog, and with it the cancellation token source, once
      // the modal call returns.
      using var dialog = new CLCWizardDialog(state, transferHandler) { Owner = owner };
      var success = dialog.ShowDialogWithDisabledMainWindow();
      // A null dialog result counts as not successful.
      return success.GetValueOrDefault(false);
    }

    private void Window_Loaded(object sender, RoutedEventArgs e) {
      Owner.Center(this);

      // One options object feeds both controls: values run from 0.6 to 1.4 in 0.1 steps (9
      // values), starting at 1.0.
      var options = new SettingControlOptions() { Default = 1, Value = 1, Min = 0.6, Max = 1.4, Inc = 0.1, Decimals = 1 };
      RedControl.Init(options);
      GreenControl.Init(options);
      Update();
    }

    /// <summary>
    /// Collapses every button and the sheet image and disables the balance grid first, so each
    /// state shows only what its case turns back on.
    /// </summary>
    private void Update(bool logState = true) {
      if (logState) {
        Log.WriteLine(Log.Level.Info, $"{nameof(dialogState)}: {dialogState}");
      }
      PrintButton.SetButtonState(ButtonState.Collapsed);
      MoveTableButton.SetButtonState(ButtonState.Collapsed);
      ScanButton.SetButtonState(ButtonState.Collapsed);
      SkipButton.SetButtonState(ButtonState.Collapsed);
      CancelButton.SetButtonState(ButtonState.Collapsed);
      RestartCalibrationButton.SetButtonState(ButtonState.Collapsed);
      CloseButton.SetButtonState(ButtonState.Collapsed);
      SheetPositionGrid.Visibility = Visibility.Collapsed;
      BalanceGrid.IsEnabled = false;
      switch (dialogState) {
        case DialogState.PrintSheet:
          PrintButton.SetButtonState(ButtonState.Primary);
          SkipButton.SetButtonState(ButtonState.Secondary);
          CloseButton.SetButtonState(ButtonState.Secondary);
          InfoTextBox.Text = GetPrintSheetText();
          break;
        case DialogState.MoveTableBeforeScan:
          MoveTableButton.SetButtonState(ButtonState.Primary);
          CloseButton.SetButtonState(ButtonState.Secondary);
          InfoTextBox.Text = Properties.Resources.CLCWizardDialog_MoveTableBeforeScanText;
          break;
        case DialogState.MovingTable:
          CancelButton.SetButtonState(ButtonState.Secondary);
          InfoTextBox.Text = Properties.Resources.CLCWizardDialog_MovingTableText;
          break;
        case DialogState.ScanSheet:
          SheetPositionGrid.Visibility = Visibility.Visible;
          ScanButton.SetButtonState(ButtonState.Primary);
          CloseButton.SetButtonState(ButtonState.Secondary);
          InfoTextBox.Text = Properties.Resources.CLCWizardDialog_ScanSheetText;
          break;
        case DialogState.Scanning:
          CancelButton.SetButtonState(ButtonState.Secondary);
          InfoTextBox.Text = Properties.Resources.CLCWizardDialog_ScanningText;
          break;
        case DialogState.PrintGrayBalance:
          PrintButton.SetButtonState(ButtonState.Secondary);
          CloseButton.SetButtonState(ButtonState.Primary);
          InfoTextBox.Text = Properties.Resources.CLCWizardDialog_PrintGrayBalanceText;
          break;
        case DialogState.Done:
          // Restarting and editing the balance values are offered only after a successful,
          // uncancelled run.
          RestartCalibrationButton.SetButtonState(IsOK ? ButtonState.Primary : ButtonState.Collapsed);
          CloseButton.SetButtonState(ButtonState.Primary);
          BalanceGrid.IsEnabled = IsOK;
          InfoTextBox.Text = GetDoneText();
          break;
        default:
          Log.WriteLine(Log.Level.Error, $"Unknown state: {dialogState}");
          // An unknown state is shown as Done, which always offers Close.
          goto case DialogState.Done;
      }
    }

    private string GetPrintSheetText() {
      var units = state.Settings.System.Units;
      var sizeText = units.FormatSize2D(CLCHelper.LayoutSheetWidth(units), CLCHelper.LayoutSheetHeight(units));
      return Properties.Resources.CLCWizardDialog_PrintSheetText
        + Environment.NewLine + Properties.Resources.CLCWizardDialog_PrintSheetSizeText + ": " + sizeText;
    }

    private string GetDoneText() {
      if (IsOK) {
        return Properties.Resources.CLCWizardDialog_DoneText;
      }
      if (cancel) {
        return Properties.Resources.CLCWizardDialog_CancelText;
      }
      return Properties.Resources.CLCWizardDialog_ErrorText + Environment.NewLine + Environment.NewLine + result.FormatText(state.Task);
    }

    private async void PrintButton_Click(object sender, RoutedEventArgs e) {
      Log.WriteLine(Log.Level.Info, $"{nameof(dialogState)}: {dialogState}");
      // Disables the whole window while printing so no second click can start another step before
      // the state changes.
      IsEnabled = false;
      switch (dialogState) {
        case DialogState.PrintSheet:
          // A failed print sends the wizard straight to Done, where the error text is shown.
          dialogState = await PrintCLC().ConfigureAwait(true);
          break;
        case DialogState.PrintGrayBalance:
          dialogState = await PrintGrayBalance().ConfigureAwait(true);
          break;
        default:
          Log.WriteLine(Log.Level.Error, $"Invalid state: {dialogState}");
          break;
      }
      IsEnabled = true;
      Update();
    }

    private async void ScanButton_Click(object sender, RoutedEventArgs e) {
      Log.WriteLine(Log.Level.Info, $"{nameof(dialogState)}: {dialogState}");

      if (dialogState != DialogState.ScanSheet) {
        Log.WriteLine(Log.Level.Error, $"Invalid state: {dialogState}");
        return;
      }

      // Switching to Scanning first shows the Cancel button for the length of the scan.
      dialogState = DialogState.Scanning;
      Update();
      dialogState = await ScanCLC().ConfigureAwait(true);
      // Re-enables the window that CancelButton_Click disables while it stops a running transfer.
      IsEnabled = true;
      Update();
    }

    private void SkipButton_Click(object sender, RoutedEventArgs e) {
      Log.WriteLine(Log.Level.Info, $"{nameof(dialogState)}: {dialogState}");
      switch (dialogState) {
        case DialogState.PrintSheet:
          dialogState = DialogState.MoveTableBeforeScan;
          break;
        case DialogState.PrintGrayBalance:
          dialogState = DialogState.Done;
          break;
        default:
          Log.WriteLine(Log.Level.Error, $"Invalid state: {dialogState}");
          break;
      }
      Update();
    }

    private async void CancelButton_Click(object sender, RoutedEventArgs e) {
      Log.WriteLine(Log.Level.Info, $"{nameof(dialogState)}: {dialogState}");
      // Set before the switch so every path ends with IsOK false, including the asynchronous ones
      // that finish in other handlers.
      cancel = true;
      switch (dialogState) {
        case DialogState.PrintSheet:
        case DialogState.MoveTableBeforeScan:
        case DialogState.ScanSheet:
        case DialogState.PrintGrayBalance:
        case DialogState.Done:
          dialogState = DialogState.Done;
          Update();
          break;
        case DialogState.MovingTable:
          // Only signals the token; MoveTableButton_Click sees the cancel flag and moves on to
          // Done.
          moveTableCancellationTokenSource.Cancel();
          break;
        case DialogState.Scanning:
          IsEnabled = false;
          // Stops the transfer; ScanCLC then returns, and because cancel is set it yields Done.
          await transferHandler.StopTransfer().ConfigureAwait(true);
          break;
        default:
          Log.WriteLine(Log.Level.Error, $"Unknown state: {dialogState}");
          goto case DialogState.PrintSheet;
      }
    }

    /// <summary>
    /// Clears both the cancel flag and the result so IsOK is true again before the wizard starts
    /// over at PrintSheet.
    /// </summary>
    private void RestartCalibrationButton_Click(object sender, RoutedEventArgs e) {
      cancel = false;
      result = CtxResult.OK;
      dialogState = DialogState.PrintSheet;
      Update();
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e) {
      Log.WriteLine(Log.Level.Info, $"{nameof(dialogState)}: {dialogState}");
      // States before the gray-balance step close without saving; the running move or scan is not
      // stopped here.
      switch (dialogState) {
        case DialogState.PrintSheet:
        case DialogState.MoveTableBeforeScan:
        case DialogState.MovingTable:
        case DialogState.ScanSheet:
        case DialogState.Scanning:
          break;
        case DialogState.PrintGrayBalance:
        case DialogState.Done:
          // Saves the red and green control values only when the run ended without cancel or
          // error.
          if (IsOK) {
            CLCHelper.SaveCalibration(state.Settings.Printer, RedControl.Value, GreenControl.Value, 1);
          }
          break;
        default:
          Log.WriteLine(Log.Level.Error, $"Unknown state: {dialogState}");
          goto case DialogState.PrintSheet;
      }
      Close();
    }

    private async Task<DialogState> PrintCLC() {
      if (state.Scanner.IsDemoScanner) {
        // Passing default gives CancellationToken.None, so the demo delay cannot be cancelled.
        await DemoScannerDelay(TimeSpan.FromSeconds(5), default);
        result = CtxResult.OK;
      }
      else {
        result = await transferHandler.PrintClcLayoutFile().ConfigureAwait(true);
      }
      return IsOK ? DialogState.MoveTableBeforeScan : DialogState.Done;
    }

    /// <summary>
    /// Always moves on to Done; the result only decides the Done text and whether Close saves.
    /// </summary>
    private async Task<DialogState> PrintGrayBalance() {
      if (state.Scanner.IsDemoScanner) {
        await DemoScannerDelay(TimeSpan.FromSeconds(5), default);
        result = CtxResult.OK;
      }
      else {
        result = await transferHandler.PrintClcGrayBalanceFile().ConfigureAwait(true);
      }
      return DialogState.Done;
    }

    private async Task<DialogState> ScanCLC() {
      if (state.Scanner.IsDemoScanner) {
        await DemoScannerDelay(TimeSpan.FromSeconds(5), default);
        result = CtxResult.OK;
      }
      else {
        // Force table to the left before the scan
        await state.Scanner.MoveTable(TableMoveType.ToLeft, 0).ConfigureAwait(true);
        // Ensure bridges are in CLC position before scan
        await state.Scanner.MoveBridge(BridgeMoveType.ToPosition, 0, 2, 0).ConfigureAwait(true);
        result = await transferHandler.ScanClc().ConfigureAwait(true);
      }
      // A good scan leads to the optional gray-balance print; anything else ends in Done.
      return IsOK ? DialogState.PrintGrayBalance : DialogState.Done;
    }

    /// <summary>
    /// Returns true if the delay wasn't cancelled.
    /// </summary>
    private static async Task<bool> DemoScannerDelay(TimeSpan timeSpan, System.Threading.CancellationToken cancelToken) {
      // Task.Delay throws TaskCanceledException when the token is cancelled, which is turned into
      // a false return rather than passed to the caller.
      try {
        await Task.Delay(timeSpan, cancelToken).ConfigureAwait(true);
      }
      catch (TaskCanceledException) {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Returns the outcome of the move, or of the demo delay, with both using the shared token so
    /// the Cancel button can stop them.
    /// </summary>
    private async Task<bool> MoveTableTo(ScannerInterface scanner, TableMoveType toPosition) {
      try {
        if (scanner.IsDemoScanner) {
          return await DemoScannerDelay(TimeSpan.FromSeconds(5), moveTableCancellationTokenSource.Token).ConfigureAwait(true);
        }
        else {
          return await scanner.MoveTable(toPosition, 0, moveTableCancellationTokenSource.Token).ConfigureAwait(true);
        }
      }
      finally {
        // The finally block runs on every exit, so a cancelled move is always followed by a new,
        // uncancellable move to the middle.
        if (moveTableCancellationTokenSource.Token.IsCancellationRequested) {
          // Cancel the table move -> restart move to right position
          await state.Scanner.MoveTable(TableMoveType.ToMiddle, 0).ConfigureAwait(true);
        }
      }
    }

    private async void MoveTableButton_Click(object sender, RoutedEventArgs e) {
      if (state == null) {
        return;
      }

      dialogState = DialogState.MovingTable;
      Update();
      // The scan step is reached only when the move reported true and no Cancel click came in
      // meanwhile; otherwise the wizard ends in Done.
      if (await MoveTableTo(state.Scanner, TableMoveType.ToMiddle).ConfigureAwait(true) && !cancel) {
        dialogState = DialogState.ScanSheet;
      }
      else {
        dialogState = DialogState.Done;
      }
      Update();
    }
  }
}
