/*
 * Code-behind for the grid of CSV column descriptions. Each checkbox handler changes the
 * ColumnDescription under the clicked row directly. It then commits the grid edit and refreshes
 * the items so every row redraws, and flags the view model as changed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Studio.ViewModels.MLWizard;

namespace Studio.Project.Views.MLWizard;

/// <summary>
/// Interaction logic for ColumnSelectionView.xaml
/// </summary>
public partial class ColumnSelectionView : UserControl
{
    public ColumnSelectionView()
    {
        this.InitializeComponent();
    }

    public ColumnSelectionViewModel ViewModel
    {
        get => (ColumnSelectionViewModel)this.DataContext;
        set => this.DataContext = value;
    }

    /// <summary>
    /// A used column is switched off only if it is not the label and more than two columns are in
    /// use. With three used columns, a click on a feature column clears it. With two, the column
    /// stays used.
    /// </summary>
    private void IgnoreCheckBox_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement element && element.DataContext is Activities.ML.Models.ColumnDescription description)
        {
            if (description.IsUsed)
            {
                description.IsUsed = description.IsLabel || this.ViewModel.ColumnDescriptions.Count(c => c.IsUsed) <= 2;
            }
            else
            {
                description.IsUsed = true;
            }
            ColumnDescriptionsGrid.CommitEdit();
            ColumnDescriptionsGrid.Items.Refresh();
            e.Handled = true;
            ViewModel.IsChanged = true;
        }
    }

    private void TargetCheckBox_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement element && element.DataContext is Activities.ML.Models.ColumnDescription description)
        {
            // IsLabel is cleared on every other column, so only the clicked column is the label,
            // and that column is also marked as used.
            foreach (var item in this.ViewModel.ColumnDescriptions)
            {
                var isLabel = item == description;
                item.IsLabel = isLabel;
                description.IsUsed = isLabel || description.IsUsed;
            }
            ColumnDescriptionsGrid.CommitEdit();
            ColumnDescriptionsGrid.Items.Refresh();
            e.Handled = true;
            ViewModel.IsChanged = true;
        }
    }
}
