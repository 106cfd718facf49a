/*
 * Passes changes of the laser check box on as the panel's own CheckedChanged event, with empty
 * event arguments.
 */
using System;
using System.Windows;

namespace Scan.UserControls;

public partial class LaserPanel
{
    public event EventHandler CheckedChanged;

    public LaserPanel()
    {
        this.InitializeComponent();
    }

    private void LaserCheckBox_CheckedChanged(object sender, RoutedEventArgs e) => this.CheckedChanged?.Invoke(this, EventArgs.Empty);
}
