/*
 * Drives a scanner module view with five laser panels. Each panel's checkbox marks a laser as
 * selected, and a selection change refreshes the line extensions and raises LaserSelectionChanged.
 * UpdateLaserGui colours each laser's lines, label and arrow from per-laser height data and
 * returns average and maximum heights. Panel order AB to EF defines the laser index used both by
 * GetLaserSelection and by the heightData array, so the two must stay aligned. The side-view image
 * depends on the installed skin, and design-mode checks skip runtime-only work.
 */
using TELSALIA.Logic.OS;
using Scan.DataTypes;
using Scan.DataTypes.Enums;
using Scan.ExtensionMethods;
using Scan.Helpers;
using Scan.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Path = System.Windows.Shapes.Path;

namespace Scan.UserControls;

public partial class ScanModulePanel
{
    public event EventHandler LaserSelectionChanged;

    private readonly Color greenLine = (Color)ColorConverter.ConvertFromString("#118F16");

    /// <summary>
    /// The fixed order AB, BC, CD, DE, EF gives indices 0 to 4, and a new array is built on every
    /// access.
    /// </summary>
    private LaserPanel[] LaserPanels => [this.LaserABPanel, this.LaserBCPanel, this.LaserCDPanel, this.LaserDEPanel, this.LaserEFPanel];

    public ScanModulePanel()
    {
        this.InitializeComponent();
        this.InitializeBridgePositionImage();
        // Sets extension visibility once for the checkbox states loaded from XAML, since no change
        // event has fired yet.
        this.UpdateLineExtensionsVisibility();

        foreach (LaserPanel laserPanel in this.LaserPanels)
        {
            laserPanel.CheckedChanged += this.Laser_OnCheckedChanged;
        }
    }

    private void InitializeBridgePositionImage()
    {
        if (this.InDesignMode())
        {
            return;
        }

        string imageName = InstallSettings.Skin == SkinType.Belmetor ? "Scanner_HD-Torriro-42_sideview.png" : "Scanner_SmartLF-ivo-6000_sideview.png";
        string imageUrl = $"pack://application:,,,/Resources/{imageName}";
        this.BridgePositionImage.Source = new BitmapImage(new Uri(imageUrl, UriKind.Absolute));
    }

    public void ClearLaserSelection()
    {
        foreach (LaserPanel laserPanel in this.LaserPanels)
        {
            laserPanel.LaserCheckBox.IsChecked = false;
        }
    }

    public List<int> GetLaserSelection()
    {
        LaserPanel[] allLasers = this.LaserPanels;
        // Returns zero-based indices of checked panels in panel order; for example, only BC and DE
        // checked gives [1, 3]. An unset checkbox counts as unchecked.
        return Enumerable.Range(0, allLasers.Length).Where(x => allLasers[x].LaserCheckBox.IsChecked.GetValueOrDefault(defaultValue: false)).ToList();
    }

    public void UpdateEnabling(bool autoFocusRunning)
    {
        foreach (LaserPanel laserPanel in this.LaserPanels)
        {
            // Selection is frozen while autofocus runs and unlocked again when called with false.
            laserPanel.LaserCheckBox.IsEnabled = !autoFocusRunning;
        }
    }

    private void UpdateLineExtensionsVisibility()
    {
        if (this.InDesignMode())
        {
            return;
        }

        LaserPanel[] allLasers = this.LaserPanels;
        for (int i = 0; i < allLasers.Length; i++)
        {
            // An extension line shows only for checked lasers.
            allLasers[i].LaserRectangleExtension.Visibility = allLasers[i].LaserCheckBox.IsChecked.GetValueOrDefault(defaultValue: false) ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    public MeasuredHeightStatisticsInch UpdateLaserGui(bool running, HeightData[] heightData)
    {
        LaserPanel[] allLaserPanels = this.LaserPanels;
        // With no laser checked, every laser is treated as selected below, so the selected
        // statistics then cover all lasers.
        bool noLasersSelected = this.GetLaserSelection().Count == 0;
        // Max fields start at float.MinValue so the first trusted height always replaces them.
        MeasuredHeightStatisticsInch measuredHeight = new()
        {
            Average = 0f,
            AverageSelected = 0f,
            Max = float.MinValue,
            MaxSelected = float.MinValue
        };

        int validCount = 0, validCountSelected = 0;
        for (int i = 0; i < allLaserPanels.Length; i++)
        {
            // heightData is read by the same index as the panel, so it needs at least five
            // entries.
            bool selected = noLasersSelected || allLaserPanels[i].LaserCheckBox.IsChecked.GetValueOrDefault(defaultValue: false);
            // Data counts only while running, so when not running no laser is highlighted and
            // nothing is accumulated.
            bool trusted = running && heightData[i].Trusted;
            bool hasMetaData = selected && trusted;
            float heightInch = heightData[i].HeightInch;
            float absoluteHeightMm = UnitsHelper.ChangeUnits(Math.Abs(heightInch), UnitType.inch, UnitType.mm);
            // Close means within 1 mm either way: 0.03 in is 0.762 mm and turns green, while 0.05
            // in is 1.27 mm and gets an arrow.
            bool isClose = hasMetaData && absoluteHeightMm <= 1f;
            this.UpdateLine(allLaserPanels[i].LaserRectangle, isClose);
            this.UpdateLine(allLaserPanels[i].LaserRectangleExtension, isClose);
            this.UpdateLabel(allLaserPanels[i].LaserLabel, hasMetaData, isClose);
            UpdateArrow(allLaserPanels[i].LaserArrowPath, hasMetaData, heightInch, absoluteHeightMm, isClose);

            // The overall average and max use every trusted laser regardless of selection, while
            // the selected fields add only selected lasers.
            if (trusted)
            {
                measuredHeight.Average += heightInch;
                measuredHeight.Max = Math.Max(measuredHeight.Max, heightInch);
                validCount++;

                if (selected)
                {
                    measuredHeight.AverageSelected += heightInch;
                    measuredHeight.MaxSelected = Math.Max(measuredHeight.MaxSelected, heightInch);
                    validCountSelected++;
                }
            }
        }

        // Sums become means here; for example, trusted heights 0.1 and 0.3 give an Average of 0.2.
        measuredHeight.Average /= validCount;
        measuredHeight.AverageSelected /= validCountSelected;
        return measuredHeight;
    }

    private static void UpdateArrow(Path arrow, bool hasMetaData, float heightInch, float absoluteHeightMm, bool isClose)
    {
        // The arrow shows only for selected, trusted readings outside the 1 mm band.
        arrow.Visibility = hasMetaData && !isClose ? Visibility.Visible : Visibility.Collapsed;
        if (hasMetaData)
        {
            // Arrow size grows with the distance in mm: 3 mm gives 7, and the result always stays
            // between 5 and 20.
            float arrowSize = Math.Clamp(absoluteHeightMm + 4, 5f, 20f);
            // Negative heights draw the triangle at positive y and positive heights at negative y.
            // For example, +3 mm gives a base at y -20 spanning x -7 to 7, with its apex at y -27.
            float yNear = 20 * (heightInch < 0 ? 1 : -1);
            float yFar = (arrowSize + 20) * (heightInch < 0 ? 1 : -1);

            string geometry = Culture.AsNeutral(() => $"M 0,{yNear} L {arrowSize},{yNear} 0,{yFar} {-arrowSize},{yNear} 0,{yNear}");
            arrow.Data = Geometry.Parse(geometry);
        }
    }

    private void UpdateLabel(Label label, bool hasMetaData, bool isClose)
    {
        // Label colours are black without data, green when close, and white otherwise.
        if (!hasMetaData)
        {
            label.Foreground = new SolidColorBrush(Colors.Black);
        }
        else if (isClose)
        {
            label.Foreground = new SolidColorBrush(this.greenLine);
        }
        else
        {
            label.Foreground = new SolidColorBrush(Colors.White);
        }
    }

    private void UpdateLine(Rectangle line, bool isClose) => line.Fill = new SolidColorBrush(isClose ? this.greenLine : Colors.Black);
    private void Laser_OnCheckedChanged(object sender, EventArgs e)
    {
        // Ignores check changes raised before the control reports itself initialized.
        if (!this.IsInitialized)
        {
            return;
        }

        this.UpdateLineExtensionsVisibility();

        this.LaserSelectionChanged?.Invoke(this, EventArgs.Empty);
    }
}
