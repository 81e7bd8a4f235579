/*
 * Builds the editor for one script parameter each time the view activates. It reads the
 * parameter's runtime type from the data context and places a matching child editor into
 * parameterContainer. That child gets the same object as its view model. If no type check matches,
 * the container stays empty.
 */
using System;
using Avalonia.Controls;
using Avalonia.ReactiveUI;
using Runner.Core.ViewModels.Parameters;
using ReactiveUI;

namespace Runner.Controls;

public partial class ParameterItem : ReactiveUserControl<ParameterItemViewModel>
{
    public ParameterItem()
    {
        InitializeComponent();
        this.WhenActivated(d =>
        {
            // Activation assumes DataContext already holds a script parameter; any other type
            // makes this cast throw.
            var viewModel = (Core.Models.Parameters.ScriptParameter)DataContext!;

            // Clearing first stops repeated activations from stacking a second editor beside the
            // first.
            parameterContainer.Children.Clear();

            // Type checks use exact equality, so int? or derived types match none of these
            // branches.
            if (viewModel.Parameter.Type == typeof(string) ||
                viewModel.Parameter.Type == typeof(double) ||
                viewModel.Parameter.Type == typeof(int))
            {
                parameterContainer.Children.Add(
                    new Parameters.TextParameterItem
                    {
                        ViewModel = viewModel
                    });
            }

            // File and directory paths share one path editor.
            if (viewModel.Parameter.Type == typeof(VALVINOR.Core.FilePath) ||
                viewModel.Parameter.Type == typeof(VALVINOR.Core.DirectoryPath))
            {
                parameterContainer.Children.Add(
                    new Parameters.PathParameterItem
                    {
                        ViewModel = viewModel
                    });
            }

            if (viewModel.Parameter.Type == typeof(bool))
            {
                parameterContainer.Children.Add(new CheckBoxParameterItem
                {
                    ViewModel = viewModel
                });
            }

            if (viewModel.Parameter.Type == typeof(DateTime))
            {
                parameterContainer.Children.Add(new DateTimeParameterItem
                {
                    ViewModel = viewModel
                });
            }
        });
    }
}
