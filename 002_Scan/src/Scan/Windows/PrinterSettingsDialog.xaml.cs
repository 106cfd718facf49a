/*
 * Runs a modal WPF dialog where the user picks a printer, paper source, media type, print quality,
 * copy count, margin compensation and CLC. Each choice is written into `state.Settings.Printer`,
 * and through `state.Printer` it is also sent to the printer when it differs from the printer's
 * current value. On load the dialog reads the printer list, then the printer settings, then the
 * bidirectional status. Reading the status refills paper sources, media types and qualities, then
 * recomputes which controls are enabled and which single warning shows. While bidir is supported,
 * a `DispatcherTimer` polls the status every five seconds and re-reads settings only when the
 * printer reports a change. Closing stops the timer and serializes the settings whether the user
 * prints or cancels.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Ctx.Errors;
using CtxLog;
using Scan.Controls;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.PropertyInterface.ResultTypes;
using Scan.State;

namespace Scan.Windows
{
  /// <summary>
  /// Interaction logic for PrinterSettingsDialog.xaml
  /// </summary>
  public partial class PrinterSettingsDialog
  {
    /// <summary>
    /// The constructor is private, so callers open the dialog through `Show`, which sets `Owner`
    /// before the window loads.
    /// </summary>
    private PrinterSettingsDialog( SharedState state, TransferHandler transferHandler )
    {
      this.state = state;

      this.transferHandler = transferHandler;

      InitializeComponent();

      // All three warnings start hidden; `UpdateEnabling` later shows at most one of them.
      BidirWarningTextBlock.Visibility = Visibility.Collapsed;
      WidthWarningTextBlock.Visibility = Visibility.Collapsed;
      FileClcNotAllowedTextBlock.Visibility = Visibility.Collapsed;

      // Binding to `this` lets the XAML bind the combo boxes to the four public entry collections
      // below.
      DataContext = this;
    }

    private readonly SharedState state;

    private readonly TransferHandler transferHandler;

    /// <summary>
    /// In every entry list, `Value` is an index into the `Hardcoded` list of the matching
    /// `EnumerationResult`, and `Text` is the `Localized` name at that same index. The selection
    /// handlers turn `SelectedValue` back into a `Hardcoded` string by that index.
    /// </summary>
    public ObservableCollection<ValueTextEntry<int>> PrinterEntries { get; } = new ObservableCollection<ValueTextEntry<int>>();
    public ObservableCollection<ValueTextEntry<int>> PaperSourceEntries { get; } = new ObservableCollection<ValueTextEntry<int>>();
    public ObservableCollection<ValueTextEntry<int>> MediaTypeEntries { get; } = new ObservableCollection<ValueTextEntry<int>>();
    public ObservableCollection<ValueTextEntry<int>> QualityEntries { get; } = new ObservableCollection<ValueTextEntry<int>>();

    /// <summary>
    /// Polls the bidirectional status; `StartBidirTimerIfNecessary` starts it and each tick stops
    /// it again.
    /// </summary>
    private readonly DispatcherTimer bidirTimer = new DispatcherTimer();
    /// <summary>
    /// Each `EnumerationResult` pairs a `Hardcoded` list with a `Localized` list, and the same
    /// index refers to the same item in both. Empty values stand in until the printer has been
    /// read.
    /// </summary>
    private EnumerationResult<string> printers = EnumerationResult<string>.Empty;
    private EnumerationResult<string> driverNames = EnumerationResult<string>.Empty;
    private EnumerationResult<string> sources = EnumerationResult<string>.Empty;
    private EnumerationResult<string> mediaTypesUnsorted = EnumerationResult<string>.Empty;
    /// <summary>
    /// A sorted copy of `mediaTypesUnsorted` built by `UpdateMediaType`; the indices in
    /// `MediaTypeEntries` refer to this copy, not to the unsorted one.
    /// </summary>
    private EnumerationResult<string> mediaTypes = EnumerationResult<string>.Empty;
    private EnumerationResult<string> qualities = EnumerationResult<string>.Empty;
    /// <summary>
    /// These hold the values last read back from the printer and act as fallbacks when the saved
    /// settings name an item that is not in a list.
    /// </summary>
    private ValueResult<string> currentPrinter = ValueResult<string>.Empty;
    private ValueResult<string> currentSource = ValueResult<string>.Empty;
    private ValueResult<string> currentMediaType = ValueResult<string>.Empty;
    private ValueResult<string> currentQuality = ValueResult<string>.Empty;

    private bool bidirSupported = true;
    private bool bidirUp;
    /// <summary>
    /// True only when bidir is supported and the link is not up. For example, supported with the
    /// link down gives true, so the source, media and quality controls and Print are disabled. When
    /// bidir is unsupported this is always false.
    /// </summary>
    private bool BidirDown { get { return this.bidirSupported && !this.bidirUp; } }

    /// <summary>
    /// Chosen by `ReadBidirSettings` in priority order: bidir source, then media name, then static
    /// source, else none.
    /// </summary>
    private SourceMethod sourceMethod;
    private bool mediaTypeSupported;
    private bool staticPaperSourceSupported;

    public static bool Show( Window owner, SharedState state, TransferHandler transferHandler )
    {
      PrinterSettingsDialog window = new PrinterSettingsDialog( state, transferHandler ) { Owner = owner };

      // A null `DialogResult` counts as false, so the method returns true only when
      // `PrintButton_Click` closed the dialog.
      return window.ShowDialogWithDisabledMainWindow() ?? false;
    }

    private async void Window_Loaded( object sender, RoutedEventArgs e )
    {
      Owner.Center( this );

      bidirTimer.Tick += BidirTimer_Tick;

      // Copies reset to 1 each time the dialog opens, so an earlier count is not carried over.
      state.Settings.Printer.Copies = 1;

      // `ResetBidir` marks bidir as down before anything has been read, which keeps the
      // printer-dependent controls disabled until the real status arrives.
      await ResetBidir().ConfigureAwait( true );

      await ReadPrinterList().ConfigureAwait( true );

      CompensateForMarginsCheckBox.IsChecked = state.Settings.Printer.CompensateForMargins;

      CopiesTextBox.Text = $"{state.Settings.Printer.Copies}";

      // While a file is open, CLC is forced off and locked. `UpdateEnabling` then shows the file
      // notice if no higher-priority warning applies.
      if ( state.Data.IsFileOpen() )
      {
        CLCLabel.IsEnabled = false;
        CLCCheckBox.IsChecked = false;
        CLCCheckBox.IsEnabled = false;
        CLCButton.SetButtonState( ButtonState.Disabled );
      }
      else
      {
        CLCCheckBox.IsChecked = state.Settings.Printer.CLC;
      }

      await UpdateEnabling().ConfigureAwait( true );
    }

    private async void BidirTimer_Tick( object sender, EventArgs e )
    {
      // The timer is stopped before awaiting so a slow printer query cannot overlap the next tick.
      // The timer restarts afterwards at five seconds, but only if bidir is still supported.
      bidirTimer.Stop();

      await UpdateBidir( doforce: false ).ConfigureAwait( true );

      StartBidirTimerIfNecessary( TimeSpan.FromSeconds( 5 ) );
    }

    private void StartBidirTimerIfNecessary( TimeSpan interval )
    {
      // When bidir is unsupported the timer is not restarted, so polling ends.
      if ( bidirSupported )
      {
        bidirTimer.Interval = interval;
        bidirTimer.Start();
      }
    }

    private void Window_SizeChanged( object sender, SizeChangedEventArgs e )
    {
      Owner.Center( this );
    }

    private async Task ReadPrinterList()
    {
      // Get printer data

      await state.Printer.UpdateIfNecessary().ConfigureAwait( true );

      // Falling back to `Empty` lets `UpdatePrinter` loop over `Count` without a null check.
      printers = state.Printer.Printers ?? EnumerationResult<string>.Empty;
      driverNames = state.Printer.DriverNames ?? EnumerationResult<string>.Empty;

      // Always call ReadPrinterSettings after read printer list, 
      // because ReadPrinterList will call StartBidirTimerIfNecessary,
      // which might call bidir threads (e.g., start new ones) in a bad order.
      // We don't want to end up with old bidir values being passed to GUI 
      // after ReadPrinterSettings has been called.

      bidirTimer.Stop();

      await ReadPrinterSettings().ConfigureAwait( true );

      // This runs after `ReadPrinterSettings` so that `currentPrinter` is known as a fallback
      // selection. Setting the combo selection raises `PrinterComboBox_SelectionChanged`, which
      // reselects the printer only if the name differs from `currentPrinter`.
      UpdatePrinter();
    }

    private async Task ReadPrinterSettings()
    {
      // Get printer data

      await state.Printer.UpdateIfNecessary().ConfigureAwait( true );

      currentPrinter = state.Printer.PrinterName ?? ValueResult<string>.Empty;

      // Whether bidir is supported is decided once per printer here; the timer, `BidirDown` and
      // the source method all depend on it.
      bidirSupported = await state.Printer.IsBidirCommunicationUp.IsSupported().ConfigureAwait( true );

      await UpdateEnabling().ConfigureAwait( true );

      // Forcing the read fills sources, media types and qualities even when the printer reports no
      // bidir change.
      await UpdateBidir( doforce: true ).ConfigureAwait( true );

      // A zero interval makes the first poll happen as soon as the dispatcher runs the timer;
      // later ticks use five seconds.
      StartBidirTimerIfNecessary( TimeSpan.Zero );
    }

    private async Task ResetBidir()
    {
      // Supported with the link not up makes `BidirDown` true, so the controls and Print stay
      // disabled while a printer is being read or switched.
      bidirSupported = true;
      bidirUp = false;

      await UpdateEnabling().ConfigureAwait( true );
    }

    private async Task UpdateBidir( bool doforce )
    {
      // `UpdateBidirInfo` is called first and always runs. Its result triggers a full re-read, and
      // so does `doforce`.
      if ( await state.Printer.UpdateBidirInfo().ConfigureAwait( true ) || doforce )
      {
        await ReadBidirSettings().ConfigureAwait( true );
      }
    }

    private async Task ReadBidirSettings()
    {
      if ( bidirSupported )
      {
        // `bidirUp` is only refreshed when bidir is supported; otherwise `BidirDown` is false
        // whatever it holds.
        bidirUp = await state.Printer.IsBidirCommunicationUp.Get().ConfigureAwait( true );

        await UpdateEnabling().ConfigureAwait( true );
      }

      mediaTypeSupported = await state.Printer.MediaType.IsSupported().ConfigureAwait( true );
      staticPaperSourceSupported = await state.Printer.StaticPaperSource.IsSupported().ConfigureAwait( true );

      if ( bidirSupported )
      {
        sourceMethod = SourceMethod.BidirSource;
        sources = await state.Printer.GetCombinedBidirSource( state.Settings.System.Units ).ConfigureAwait( true );

        currentSource = await state.Printer.BidirPaperSourceName.Get().ConfigureAwait( true );
      }
      else if ( mediaTypeSupported )
      {
        sourceMethod = SourceMethod.MediaName;
        // In media-name mode, `UpdatePaperSource` does not use `sources`; it shows one special
        // entry instead.
        sources = EnumerationResult<string>.Empty;
      }
      else if ( staticPaperSourceSupported )
      {
        sourceMethod = SourceMethod.StaticSource;
        sources = await state.Printer.StaticPaperSource.GetEnumeration().ConfigureAwait( true );

        currentSource = await state.Printer.StaticPaperSource.Get().ConfigureAwait( true );
      }
      else
      {
        sourceMethod = SourceMethod.None;
      }

      // The source list is filled before `ReadPaperSourceSettings` re-reads the current source,
      // media types and qualities, because a source change can change those values.
      UpdatePaperSource();
      await ReadPaperSourceSettings().ConfigureAwait( true );
      await UpdateEnabling().ConfigureAwait( true );
    }

    /// <summary>
    /// This re-reads every value that a source or media change can affect on the printer, then
    /// refreshes the media and quality combos and the enabling.
    /// </summary>
    private async Task ReadPaperSourceSettings()
    {
      if ( bidirSupported )
      {
        currentSource = await state.Printer.BidirPaperSourceName.Get().ConfigureAwait( true );
      }
      else if ( staticPaperSourceSupported )
      {
        currentSource = await state.Printer.StaticPaperSource.Get().ConfigureAwait( true );
      }

      if ( mediaTypeSupported )
      {
        mediaTypesUnsorted = await state.Printer.MediaType.GetEnumeration().ConfigureAwait( true );
        currentMediaType = await state.Printer.MediaType.Get().ConfigureAwait( true );
      }

      qualities = await state.Printer.Quality.GetEnumeration().ConfigureAwait( true );
      currentQuality = await state.Printer.Quality.Get().ConfigureAwait( true );

      UpdateMediaType();
      UpdateQuality();
      await UpdateEnabling().ConfigureAwait( true );
    }

    private async Task UpdateEnabling()
    {
      double mediaWidth = await state.Printer.SelectedMediaWidth.Get().ConfigureAwait( true );
      double cropWidth = state.Settings.Current.Viewer.Crop.Width.ToUnits( UnitType.inch );
      // A media width of 0 or less means unknown and never warns. The 0.000001 margin ignores
      // rounding: for media of 8 inches, a crop of 8.5 inches warns, but a crop of 8.0000005
      // inches does not.
      bool mediaWidthWarning = mediaWidth > 0.000001 && cropWidth - 0.000001 > mediaWidth;

      bool anySourceSupported = sourceMethod != SourceMethod.None;
      PaperSourceLabel.IsEnabled = anySourceSupported && !BidirDown;
      PaperSourceComboBox.IsEnabled = anySourceSupported && !BidirDown;

      // The media combo opens only when the paper source selection chose select-by-media, either
      // through the special entry or through entry 0 of the bidir sources.
      bool mediaSelectionEnabled = mediaTypeSupported && state.Settings.Printer.MediaSelection == MediaSelectionMethod.Media;
      MediaTypeLabel.IsEnabled = mediaSelectionEnabled && !BidirDown;
      MediaTypeComboBox.IsEnabled = mediaSelectionEnabled && !BidirDown;

      QualityLabel.IsEnabled = !BidirDown;
      QualityComboBox.IsEnabled = !BidirDown;

      bool requestedClc = CLCCheckBox.IsChecked ?? false;
      bool hasCalibration = CLCHelper.HasCalibration( state.Settings.Printer );
      // This is false only when CLC is requested and no calibration exists. In that case the CLC
      // button shows a warning state and Print stays disabled.
      bool allowedClc = !requestedClc || hasCalibration;

      if ( BidirDown || !requestedClc )
      {
        CLCButton.SetButtonState( ButtonState.Disabled );
      }
      else if ( !allowedClc )
      {
        CLCButton.SetButtonState( ButtonState.Warning );
      }
      else
      {
        CLCButton.SetButtonState( ButtonState.Secondary );
      }

      // All warnings are hidden first, then at most one is shown, with bidir down taking
      // precedence over width and width over an open file.
      BidirWarningTextBlock.Visibility = Visibility.Collapsed;
      WidthWarningTextBlock.Visibility = Visibility.Collapsed;
      FileClcNotAllowedTextBlock.Visibility = Visibility.Collapsed;

      if ( BidirDown )
      {
        BidirWarningTextBlock.Visibility = Visibility.Visible;
      }
      else if ( mediaWidthWarning )
      {
        WidthWarningTextBlock.Visibility = Visibility.Visible;
      }
      else if ( state.Data.IsFileOpen() )
      {
        FileClcNotAllowedTextBlock.Visibility = Visibility.Visible;
      }

      // Bidir and width warnings and CLC without calibration block printing; the open-file notice
      // does not.
      PrintButton.IsEnabled = !BidirWarningTextBlock.IsVisible && !WidthWarningTextBlock.IsVisible && allowedClc;
    }

    private void UpdatePrinter()
    {
      var list = new List<ValueTextEntry<int>>();

      // Add Printers
      for ( int i = 0; i < printers.Localized.Count; i++ )
      {
        list.Add( new ValueTextEntry<int> { Value = i, Text = printers.Localized[ i ] } );
      }

      PrinterEntries.SetRange( list );

      // The selection prefers the saved printer name, then the printer's current one, then the
      // first entry. For example, if the saved name is missing and the current printer is at index
      // 2, index 2 is selected; if neither is found, index 0 is.
      int select = printers.Hardcoded.IndexOf( state.Settings.Printer.Name );

      if ( select < 0 )
      {
        select = printers.Hardcoded.IndexOf( currentPrinter.Hardcoded ?? "" );
      }

      select = Math.Max( 0, select );

      PrinterComboBox.SelectedValue = select;
    }

    private async void PrinterComboBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {

      // The GUI synchronization context is passed on to `PrinterHelper.SelectPrinter`; without one
      // the handler does nothing.
      var guiContext = System.Threading.SynchronizationContext.Current;

      if (guiContext == null)
      {
        return;
      }

      if ( PrinterComboBox.SelectedValue is not int i )
      {
        return;
      }

      string printer = printers.Hardcoded[ i ];
      string driver = driverNames.Hardcoded[ i ];

      state.Settings.Printer.Name = printer;

      // The saved name is always updated, but the printer is reselected only when it differs from
      // the current one. Before that, polling stops and bidir is reset so that stale status is not
      // applied while the switch is in progress.
      if ( currentPrinter.Hardcoded != printer )
      {
        bidirTimer.Stop();
        await ResetBidir().ConfigureAwait( true );

        await PrinterHelper.SelectPrinter( printer, driver, state, guiContext  ).ConfigureAwait( true );
        
        await ReadPrinterSettings().ConfigureAwait( true );
      }
    }

    private void UpdatePaperSource()
    {
      // While bidir is down, the entries keep their previous contents.
      if ( BidirDown )
      {
        return;
      }

      var list = new List<ValueTextEntry<int>>();

      switch ( sourceMethod )
      {
        case SourceMethod.MediaName:
          // The special value -10 lies outside any list index, so the selection handler cannot
          // mistake it for a real source.
          list.Add( new ValueTextEntry<int> { Value = (int) SpecialPaperSourceEntry.MediaSelection, Text = MediaSelectionMethod.Media.Text() } );
          break;

        case SourceMethod.BidirSource:
        case SourceMethod.StaticSource:
          for ( int i = 0; i < sources.Hardcoded.Count; i++ )
          {
            list.Add( new ValueTextEntry<int> { Value = i, Text = sources.Localized[ i ] } );
          }
          break;

        case SourceMethod.None:
          break;

        default:
          Log.WriteLine( Log.Level.Error, $"Unknown source method: {sourceMethod}" );
          break;
      }

      PaperSourceEntries.SetRange( list );

      switch ( sourceMethod )
      {
        case SourceMethod.MediaName:
          PaperSourceComboBox.SelectedValue = (int) SpecialPaperSourceEntry.MediaSelection;
          break;

        case SourceMethod.BidirSource:
        case SourceMethod.StaticSource:
          // The selection prefers the saved source, then the printer's current source, then index
          // 0.
          int select = sources.Hardcoded.IndexOf( state.Settings.Printer.PaperSource );

          if ( select < 0 )
          {
            select = sources.Hardcoded.IndexOf( currentSource.Hardcoded ?? "" );
          }

          select = Math.Max( 0, select );

          // Assigning the index only when it changes avoids raising the selection handler again
          // for the same value.
          if ( PaperSourceComboBox.SelectedIndex != select )
          {
            PaperSourceComboBox.SelectedIndex = select;
          }
          break;

        case SourceMethod.None:
          break;

        default:
          Log.WriteLine( Log.Level.Error, $"Unknown source method: {sourceMethod}" );
          break;
      }
    }

    private async void PaperSourceComboBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      if ( PaperSourceComboBox.SelectedValue is not int selectedIndex )
      {
        return;
      }

      switch ( sourceMethod )
      {
        // `selectedIndex` is ignored here; the saved media type is simply reapplied to the
        // printer.
        case SourceMethod.MediaName:
          {
            state.Settings.Printer.MediaSelection = MediaSelectionMethod.Media;
            await state.Printer.MediaType.SetHardcoded( state.Settings.Printer.MediaType ).ConfigureAwait( true );
            await UpdateBidir( doforce: false ).ConfigureAwait( true );
          }
          break;

        case SourceMethod.BidirSource:
          {
            string bidirSource = sources.Hardcoded[ selectedIndex ];
            // Index 0 of the combined bidir list means select by media; any other index means an
            // explicit source. For example, index 0 sets the method to `Media` and enables the
            // media combo, while index 2 sets it to `Source`.
            var autoSelect = selectedIndex == 0 ? MediaSelectionMethod.Media : MediaSelectionMethod.Source;

            state.Settings.Printer.MediaSelection = autoSelect;
            state.Settings.Printer.PaperSource = bidirSource;

            // The printer is written to, and bidir re-polled, only when the chosen source differs
            // from the one last read.
            if ( currentSource.Hardcoded != bidirSource )
            {
              await state.Printer.BidirPaperSourceName.SetHardcoded( bidirSource ).ConfigureAwait( true );
              await UpdateBidir( doforce: false ).ConfigureAwait( true );
            }
          }
          break;

        case SourceMethod.StaticSource:
          {
            string source = sources.Hardcoded[ selectedIndex ];

            state.Settings.Printer.MediaSelection = MediaSelectionMethod.Source;
            state.Settings.Printer.PaperSource = source;
            
            if ( currentSource.Hardcoded != source )
            {
              await state.Printer.StaticPaperSource.SetHardcoded( source ).ConfigureAwait( true );
            }
          }
          break;
        
        case SourceMethod.None:
          break;
      }

      // This runs for every method, so the source, media and quality values shown always reflect
      // what the printer holds after the change.
      await ReadPaperSourceSettings().ConfigureAwait( true );
    }

    private void CompensateForMarginsCheckBox_CheckedChanged( object sender, RoutedEventArgs e )
    {
      state.Settings.Printer.CompensateForMargins = CompensateForMarginsCheckBox.IsChecked ?? false;
    }

    private void CopiesTextBox_PreviewTextInput( object sender, TextCompositionEventArgs e )
    {
      // Rejects typed characters that are not unsigned-integer input;
      // `CopiesTextBox_RequestValidation` parses the final text.
      e.Handled = !e.Text.IsUIntInput();
    }

    private void UpdateMediaType()
    {
      if ( BidirDown )
      {
        return;
      }

      if ( !mediaTypeSupported )
      {
        return;
      }

      // Both arrays are copied before sorting so that the unsorted source lists stay as they are.
      var sortable = mediaTypesUnsorted.Localized.ToArray();
      var dependent = mediaTypesUnsorted.Hardcoded.ToArray();

      // Sort both
      Array.Sort( sortable, dependent );

      // Also sort localized
      Array.Sort( sortable );

      mediaTypes = new EnumerationResult<string>( dependent, sortable );

      var list = new List<ValueTextEntry<int>>();

      // Add MediaTypes
      for ( int i = 0; i < mediaTypes.Hardcoded.Count; i++ )
      {
        list.Add( new ValueTextEntry<int> { Value = i, Text = mediaTypes.Localized[ i ] } );
      }

      MediaTypeEntries.SetRange( list );

      // The selection prefers the saved media type, then the printer's current one, then index 0.
      int select = mediaTypes.Hardcoded.IndexOf( state.Settings.Printer.MediaType );

      if ( select < 0 )
      {
        select = mediaTypes.Hardcoded.IndexOf( currentMediaType.Hardcoded ?? "" );
      }

      select = Math.Max( 0, select );

      // Check before set because this update can create a "ping-pong effect" affecting two printer settings

      if ( !select.Equals( MediaTypeComboBox.SelectedValue ) )
      {
        MediaTypeComboBox.SelectedValue = select;
      }
    }

    private async void MediaTypeComboBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      if ( !mediaTypeSupported )
      {
        return;
      }

      if ( MediaTypeComboBox.SelectedValue is not int i )
      {
        return;
      }

      // The index maps into the sorted `mediaTypes`, which keeps the same order as
      // `MediaTypeEntries`.
      string mediaType = mediaTypes.Hardcoded[ i ];

      state.Settings.Printer.MediaType = mediaType;

      if ( currentMediaType.Hardcoded != mediaType )
      {
        await state.Printer.MediaType.SetHardcoded( mediaType ).ConfigureAwait( true );

        // This probably changes paper source. Read it from printer.
        // But supress spam if we have a ping pong effect setting stuff

        await UpdateBidir( doforce: false ).ConfigureAwait( true );
        // Changing the media type can change the paper source and qualities on the printer, so
        // they are read back right away.
        await ReadPaperSourceSettings().ConfigureAwait( true );
      }

      await UpdateEnabling().ConfigureAwait( true );
    }

    private void UpdateQuality()
    {
      if ( BidirDown )
      {
        return;
      }

      var list = new List<ValueTextEntry<int>>();

      // Add Qualities
      for ( int i = 0; i < qualities.Localized.Count; i++ )
      {
        list.Add( new ValueTextEntry<int> { Value = i, Text = qualities.Localized[ i ] } );
      }

      QualityEntries.SetRange( list );

      // The selection prefers the saved quality, then the printer's current one, then index 0.
      int select = qualities.Hardcoded.IndexOf( state.Settings.Printer.Quality );

      if ( select < 0 )
      {
        select = qualities.Hardcoded.IndexOf( currentQuality.Hardcoded ?? "" );
      }

      select = Math.Max( 0, select );

      // Check before set because this update can create a "ping-pong effect" affecting two printer settings

      if ( !select.Equals( QualityComboBox.SelectedValue ) )
      {
        QualityComboBox.SelectedValue = Math.Max( 0, select );
      }
    }

    private async void QualityComboBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
    {
      if ( QualityComboBox.SelectedValue is not int i )
      {
        return;
      }

      string quality = qualities.Hardcoded[ i ];

      state.Settings.Printer.Quality = quality;

      // The printer is written to only when the chosen quality differs from the one last read.
      if ( currentQuality.Hardcoded != quality )
      {
        await state.Printer.Quality.SetHardcoded( quality ).ConfigureAwait( true );
      }

      await UpdateEnabling().ConfigureAwait( true );
    }

    private void CopiesTextBox_RequestValidation( object sender, EventArgs e )
    {
      // Text that does not parse, such as an empty box, becomes 1. The box is rewritten only when
      // the stored count changes, so if the count is already 1, empty text stays as typed.
      int copies = CopiesTextBox.Text.ParseInt().Default( 1 );

      if ( state.Settings.Printer.Copies != copies )
      {
        state.Settings.Printer.Copies = copies;

        CopiesTextBox.Text = $"{state.Settings.Printer.Copies}";
      }
    }

    private async void CLCButton_Click( object sender, RoutedEventArgs e )
    {
      CLCWizardDialog.Show( this, state, transferHandler );

      // The wizard can add a calibration, so the CLC button state and Print are re-evaluated
      // afterwards.
      await UpdateEnabling().ConfigureAwait( true );
    }

    private async void CLCCheckBox_CheckedChanged( object sender, RoutedEventArgs e )
    {
      // Toggling CLC changes `allowedClc`, so the Print button and CLC button state are
      // recomputed.
      state.Settings.Printer.CLC = CLCCheckBox.IsChecked ?? false;
      
      await UpdateEnabling().ConfigureAwait( true );
    }

    private void PrintButton_Click( object sender, RoutedEventArgs e )
    {
      HandleClose( true );
    }

    private void HeaderPanel_CloseClick( object sender, RoutedEventArgs e )
    {
      HandleClose( false );
    }

    private void CancelButton_Click( object sender, RoutedEventArgs e )
    {
      HandleClose( false );
    }

    private void HandleClose( bool success )
    {
      // The timer is stopped and unsubscribed so that no poll runs against a closed window.
      bidirTimer.Stop();
      bidirTimer.Tick -= BidirTimer_Tick;

      // Settings are serialized on both Print and Cancel, so choices made in the dialog persist
      // either way.
      state.Settings.Printer.Serialize();

      if ( CLCCheckBox.IsChecked.GetValueOrDefault() )
      {
        state.Settings.Printer.DeserializeCLCSettings();
      }

      // `DialogResult` is set before `Close` so that `Show` receives it.
      DialogResult = success;
      Close();
    }

    /// <summary>
    /// Selects how paper source entries are filled and applied; `ReadBidirSettings` sets it.
    /// </summary>
    private enum SourceMethod
    {
      None,
      BidirSource,
      MediaName,
      StaticSource
    };

    private enum SpecialPaperSourceEntry
    {
      /// <summary>
      /// The value is negative so it can never equal a list index, which is 0 or greater.
      /// </summary>
      MediaSelection = -10
    }
  }
}
