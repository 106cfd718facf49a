/*
 * Shows and edits the scan input size (width, length, their auto flags and oversize) and the ALE
 * flag, all held in the current task settings of SharedState. OnSettingsUpdated copies the current
 * settings into the controls and compares them with the preset to enable the reset buttons. The
 * user-event handlers write changes back into State.Settings.Current and call
 * State.Update.SendSettingsUpdated only when a value actually changes. State must be assigned
 * before the panel does anything; every handler that touches settings returns early while it is
 * null. The size combo box mixes negative special entries with indices into sizeList.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Scan.Settings;
using Scan.State;
using Scan.Helpers;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.UserControls.MainWindowPanels;
using Scan.Windows;

namespace Scan.UserControls.SettingPanels;

public partial class InputSizePanel : UserControl, IUpdatingPanel
{
	#region Constructors

	public InputSizePanel()
	{
		InitializeComponent();

		// XAML bindings, such as the combo box items bound to SizeEntries, resolve against this
		// panel.
		DataContext = this;

		// State is still null here, so after the design-mode check both update steps return
		// without touching the controls.
		OnSettingsUpdated(this, EventArgs.Empty);
	}

	#endregion

	#region Properties

	public SharedState? State { get; set; }

	public ObservableCollection<ValueTextEntry<int>> SizeEntries { get; } = [];

	/// <summary>
	/// Values are negative so they can never collide with sizeList indices 0..Count-1, which share
	/// the same int value space in the combo box.
	/// </summary>
	private enum SpecialEntry
	{
		Options = -10,
		Auto = -20,
		Full = -30,
	}

	/// <summary>
	/// Rebuilt on every UpdateInputSize; OnPaperSizeSelected indexes it by the selected combo
	/// value, so it must match the entries currently in SizeEntries.
	/// </summary>
	private List<PaperSize> sizeList = [];

	#endregion

	#region Methods

	#region UpdateControls

	public void OnSettingsUpdated(object? sender, EventArgs e)
	{
		if (this.InDesignMode())
		{
			return;
		}

		OnSettingsUpdatedInputSize();
		OnSettingsUpdatedAle();
	}

	private void OnSettingsUpdatedInputSize()
	{
		if (State == null)
		{
			return;
		}

		InputSizeSettings preset = State.Settings.Preset.Task.Scan.InputSize;
		InputSizeSettings current = State.Settings.Current.Task.Scan.InputSize;

		AutoWidthCheckBox.IsChecked = current.AutoWidth;
		AutoLengthCheckBox.IsChecked = current.AutoLength;

		// Stored sizes are converted to the user's display units and shown with two decimals in
		// the UI culture.
		float width = UnitsHelper.ToUnits(current.Width, State.Settings.System.Units);
		WidthTextBox.Text = width.ToString("F2", TELSALIA.Logic.OS.Culture.UICulture);

		float length = UnitsHelper.ToUnits(current.Length, State.Settings.System.Units);
		LengthTextBox.Text = length.ToString("F2", TELSALIA.Logic.OS.Culture.UICulture);

		// The preset oversize becomes the control's default, within the SettingsHelper range,
		// stepping by 0.1 and showing one decimal.
		OversizeControl.Init(new()
		{
			Default = preset.Oversize,
			Value = current.Oversize,
			Min = SettingsHelper.OversizeMin,
			Max = SettingsHelper.OversizeMax,
			Inc = 0.1,
			Decimals = 1,
		});

		// UpdateEnabling reads the auto check boxes, so they must already be set, as they are
		// above.
		UpdateUnit(State.Settings.System.Units);
		UpdateEnabling(current, State.Settings.Preset.Task.Scan.InputSize);
		UpdateInputSize(State.PaperSizes, current);
	}

	private void OnSettingsUpdatedAle()
	{
		if (State == null)
		{
			return;
		}

		ScanSettings preset = State.Settings.Preset.Task.Scan;
		ScanSettings current = State.Settings.Current.Task.Scan;

		AleCheckBox.IsChecked = current.ALE;

		ResetAleButton.IsEnabled = current.ALE != preset.ALE;
	}

	private void UpdateUnit(UnitType units)
	{
		string text = units.Text();
		WidthUnitLabel.Text = text;
		LengthUnitLabel.Text = text;
	}

	private void UpdateEnabling(InputSizeSettings current, InputSizeSettings preset)
	{
		// A size text box is editable only while its auto flag is off.
		WidthTextBox.IsEnabled = !(AutoWidthCheckBox.IsChecked ?? false);
		LengthTextBox.IsEnabled = !(AutoLengthCheckBox.IsChecked ?? false);
		// Reset is enabled when the auto flag differs from the preset, or when both are manual and
		// the width differs; for example, if both sides have AutoWidth on, differing widths leave
		// the button disabled.
		ResetWidthButton.IsEnabled = current.AutoWidth != preset.AutoWidth || (!current.AutoWidth && current.Width != preset.Width);
		ResetLengthButton.IsEnabled = current.AutoLength != preset.AutoLength || (!current.AutoLength && current.Length != preset.Length);
		ResetInputButton.IsEnabled = ResetWidthButton.IsEnabled || ResetLengthButton.IsEnabled;
	}

	private void UpdateInputSize(PaperSizeHandler paperSizes, InputSizeSettings current)
	{
		if (State == null)
		{
			return;
		}

		// Programmatic selection below raises SelectionChanged; the equality checks in the
		// selection handlers keep that from sending another settings update.
		sizeList = paperSizes.Get();
		List<ValueTextEntry<int>?> list =
		[
			new() { Value = (int)SpecialEntry.Options, Text = Properties.Resources.InputSizePanel_OptionsText },
			null,
			new() { Value = (int)SpecialEntry.Auto, Text = Properties.Resources.InputSizePanel_AutoText },
			new() { Value = (int)SpecialEntry.Full, Text = Properties.Resources.InputSizePanel_FullText },
		];

		for (int i = 0; i < sizeList.Count; i++)
		{
			list.Add(new() { Value = i, Text = sizeList[i].Name });
		}

		SizeEntries.SetNullableRange(list);

		// Auto wins only when both flags are on; with just one on, neither Auto nor Full can match
		// and only a paper size can.
		if (current.AutoLength && current.AutoWidth)
		{
			InputComboBox.SelectedValue = (int)SpecialEntry.Auto;
			return;
		}
		// Full needs both sides manual, width equal to the scanner's maximum width and length
		// equal to FullLength.
		if (!current.AutoLength && !current.AutoWidth && current.Width.DistanceEquals1200(State.Scanner.MaxWidth) && current.Length.DistanceEquals1200(FullLength))
		{
			InputComboBox.SelectedValue = (int)SpecialEntry.Full;
			return;
		}
		for (int i = 0; i < sizeList.Count; i++)
		{
			if (current.IsPaperSize(sizeList[i]))
			{
				InputComboBox.SelectedValue = i;
				return;
			}
		}

		// No entry matches custom sizes, so the selection is cleared; SelectionChanged then sees
		// no int value and returns.
		InputComboBox.SelectedIndex = -1;
	}

	#endregion

	#region Events

	#region Selection

	private void InputComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (State == null)
		{
			return;
		}
		// Guards against a cleared selection, where SelectedValue is not an int.
		if (InputComboBox.SelectedValue is not int selected)
		{
			return;
		}

		InputSizeSettings current = State.Settings.Current.Task.Scan.InputSize;

		// Any value that is not one of the special entries is treated as an index into sizeList.
		switch ((SpecialEntry)selected)
		{
			case SpecialEntry.Full:
				OnFullSizeSelected(current);
				break;
			case SpecialEntry.Auto:
				OnAutoSizeSelected(current);
				break;
			case SpecialEntry.Options:
				OnOptionsSelected();
				break;
			default:
				OnPaperSizeSelected(selected, current);
				break;
		}
	}

	private void OnOptionsSelected()
	{
		if (State == null)
		{
			return;
		}

		SizeOptionsDialog.ShowInput(Application.Current.MainWindow, State);
		// Refreshing the controls also re-selects the entry matching the settings, or clears it,
		// so Options does not stay selected.
		OnSettingsUpdated(this, EventArgs.Empty);
	}

	private void OnAutoSizeSelected(InputSizeSettings current)
	{
		if (State == null)
		{
			return;
		}

		// An update is sent only if at least one flag was off.
		if (!current.AutoWidth || !current.AutoLength)
		{
			current.AutoWidth = true;
			current.AutoLength = true;
			
			State.Update.SendSettingsUpdated(UpdateType.Setting, "Input");
		}
	}

	// Length of Full size: twice the width on a feed scanner
	private int FullLength => State.Scanner.MechanicalType.IsFeedScanner() ? 2 * State.Scanner.MaxWidth : State.Scanner.MaxLength;

	private void OnFullSizeSelected(InputSizeSettings current)
	{
		if (State == null)
		{
			return;
		}

		int fullLength = FullLength;

		// Already at full size, so no update is sent.
		if (!current.AutoWidth && !current.AutoLength && current.Width.DistanceEquals1200(State.Scanner.MaxWidth) && current.Length.DistanceEquals1200(fullLength))
		{
			return;
		}

		current.AutoWidth = false;
		current.Width = State.Scanner.MaxWidth;
		current.AutoLength = false;
		current.Length = fullLength;
		
		State.Update.SendSettingsUpdated(UpdateType.Setting, "Input");
	}

	private void OnPaperSizeSelected(int selected, InputSizeSettings current)
	{
		if (State == null)
		{
			return;
		}
		
		if (current.IsPaperSize(sizeList[selected]))
		{
			return;
		}

		current.SetPaperSize(sizeList[selected]);
		
		State.Update.SendSettingsUpdated(UpdateType.Setting, "Input");
	}

	#endregion

	/// <summary>
	/// Restores both sizes and both auto flags from the preset; oversize and ALE are left
	/// unchanged.
	/// </summary>
	private void ResetInputButton_Click(object sender, RoutedEventArgs e)
	{
		if (State == null)
		{
			return;
		}

		InputSizeSettings current = State.Settings.Current.Task.Scan.InputSize;
		InputSizeSettings preset = State.Settings.Preset.Task.Scan.InputSize;

		current.AutoWidth = preset.AutoWidth;
		current.Width = preset.Width;
		current.AutoLength = preset.AutoLength;
		current.Length = preset.Length;

		State.Update.SendSettingsUpdated(UpdateType.Setting, "ResetInput");
	}

	#region Width

	private void WidthTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
	{
		// Typed text that is not decimal input is marked handled and so never reaches the box.
		e.Handled = !e.Text.IsDecimalInput();
	}

	private void AutoWidthCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
	{
		if (State == null)
		{
			return;
		}

		bool selected = AutoWidthCheckBox.IsChecked ?? false;
		if (State.Settings.Current.Task.Scan.InputSize.AutoWidth != selected)
		{
			State.Settings.Current.Task.Scan.InputSize.AutoWidth = selected;
			
			State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(InputSizeSettings.AutoWidth));
		}
	}

	private void WidthTextBox_RequestValidation(object sender, EventArgs e)
	{
		if (State == null)
		{
			return;
		}

		// The text is parsed, with 0 used when parsing yields no value, then converted from
		// display units back to stored units.
		float width = UnitsHelper.FromUnits(WidthTextBox.Text.ParseFloat().Default(0), State.Settings.System.Units);
		// The DistanceEquals1200 comparison keeps a value that round-trips through the two-decimal
		// display from counting as a change.
		if (!State.Settings.Current.Task.Scan.InputSize.Width.DistanceEquals1200(width))
		{
			State.Settings.Current.Task.Scan.InputSize.Width = width;
			
			State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(InputSizeSettings.Width));
		}
	}

	private void ResetWidthButton_Click(object sender, RoutedEventArgs e)
	{
		if (State == null)
		{
			return;
		}

		InputSizeSettings current = State.Settings.Current.Task.Scan.InputSize;
		InputSizeSettings preset = State.Settings.Preset.Task.Scan.InputSize;

		// Only the width pair is reset; the length keeps its current values.
		current.AutoWidth = preset.AutoWidth;
		current.Width = preset.Width;

		State.Update.SendSettingsUpdated(UpdateType.Setting, "ResetWidth");
	}

	#endregion

	#region Length

	private void LengthTextBox_PreviewTextInput(object sender, System.Windows.Input.TextCompositionEventArgs e)
	{
		e.Handled = !e.Text.IsDecimalInput();
	}

	private void AutoLengthCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
	{
		if (State == null)
		{
			return;
		}

		bool selected = AutoLengthCheckBox.IsChecked ?? false;
		if (State.Settings.Current.Task.Scan.InputSize.AutoLength != selected)
		{
			State.Settings.Current.Task.Scan.InputSize.AutoLength = selected;
			
			State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(InputSizeSettings.AutoLength));
		}
	}

	private void LengthTextBox_RequestValidation(object sender, EventArgs e)
	{
		if (State == null)
		{
			return;
		}

		// Same parsing and unit conversion as for width.
		float length = UnitsHelper.FromUnits(LengthTextBox.Text.ParseFloat().Default(0), State.Settings.System.Units);
		if (!State.Settings.Current.Task.Scan.InputSize.Length.DistanceEquals1200(length))
		{
			State.Settings.Current.Task.Scan.InputSize.Length = length;
			
			State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(InputSizeSettings.Length));
		}
	}

	private void ResetLengthButton_Click(object sender, RoutedEventArgs e)
	{
		if (State == null)
		{
			return;
		}

		InputSizeSettings current = State.Settings.Current.Task.Scan.InputSize;
		InputSizeSettings preset = State.Settings.Preset.Task.Scan.InputSize;

		// Only the length pair is reset; the width keeps its current values.
		current.AutoLength = preset.AutoLength;
		current.Length = preset.Length;

		State.Update.SendSettingsUpdated(UpdateType.Setting, "ResetLength");
	}

	#endregion

	#region Oversize

	private void ResetOversizeButton_Click(object sender, RoutedEventArgs e)
	{
		if (State == null)
		{
			return;
		}

		State.Settings.Current.Task.Scan.InputSize.Oversize = State.Settings.Preset.Task.Scan.InputSize.Oversize;
		
		State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(InputSizeSettings.Oversize));
	}

	private void OversizeControl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
	{
		if (State == null)
		{
			return;
		}

		// The control holds a double and the setting a float, so a tolerance is used; for example
		// 0.1f differs from 0.1 by about 1.5e-9, below 1e-6, so no redundant update is sent.
		if (Math.Abs(State.Settings.Current.Task.Scan.InputSize.Oversize - OversizeControl.Value) > 1e-6)
		{
			State.Settings.Current.Task.Scan.InputSize.Oversize = (float)OversizeControl.Value;
			
			State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(InputSizeSettings.Oversize));
		}
	}
	#endregion

	#region Ale

	private void AleCheckBox_CheckedChanged(object sender, RoutedEventArgs e)
	{
		if (State == null)
		{
			return;
		}

		// An indeterminate check box counts as off.
		bool selected = AleCheckBox.IsChecked.Default(false);

		if (State.Settings.Current.Task.Scan.ALE != selected)
		{
			State.Settings.Current.Task.Scan.ALE = selected;
			
			State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(ScanSettings.ALE));
		}
	}

	private void ResetAleButton_Click(object sender, RoutedEventArgs e)
	{
		if (State == null)
		{
			return;
		}

		// The update is sent even when ALE already equals the preset.
		State.Settings.Current.Task.Scan.ALE = State.Settings.Preset.Task.Scan.ALE;

		State.Update.SendSettingsUpdated(UpdateType.Setting, nameof(ScanSettings.ALE));
	}

	#endregion
	#endregion
	#endregion
}
