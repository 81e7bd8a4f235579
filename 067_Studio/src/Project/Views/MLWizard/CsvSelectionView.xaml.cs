/*
 * Lets the user pick a single CSV file through a dialog with a localized filter. The chosen path
 * is written into the view model's FilePath.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Studio.ViewModels.MLWizard;
using LocalizationUI = Studio.LocalizationUI;

namespace Studio.Project.Views.MLWizard;

/// <summary>
/// Interaction logic for CsvSelectionView.xaml
/// </summary>
public partial class CsvSelectionView : UserControl
{
    public CsvSelectionView()
    {
        this.InitializeComponent();
    }

    public CsvSelectionViewModel ViewModel
    {
        get => (CsvSelectionViewModel)this.DataContext;
        set => this.DataContext = value;
    }

    private void HandleSelectFileClick(object sender, EventArgs e)
    {
        var openFileDialog = new OpenFileDialog
        {
            Filter = LocalizationUI.UIElements.MLWizard_CsvSelectionFilter,
            Multiselect = false
        };
        // ShowDialog returns a nullable bool, so only an explicit OK sets the path. Canceling
        // keeps the earlier path.
        if (openFileDialog.ShowDialog() == true)
        {
            this.ViewModel.FilePath = openFileDialog.FileName;
        }
    }
}
