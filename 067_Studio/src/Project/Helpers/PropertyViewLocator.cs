/*
 * Resolves editor views for step property values in ReactiveUI. It uses the contract string to
 * pick a view from a PropertyViewResolver delegate obtained through Splat. The resolved view gets
 * the editor view model attached, and a warning is logged when no view is found.
 */
using ReactiveUI;
using Splat;
using VALVINOR.Extensions;
using static Studio.App;
using Studio.ViewModels.ProjectScreen.Panels;
using System;

namespace Studio.Project.Helpers
{
    public class PropertyViewLocator : IViewLocator, IEnableLogger
    {
        /// <summary>
        /// Returns null unless a non-empty contract is given and the view model is a
        /// StepPropertyValueEditorViewModel.
        /// </summary>
        public IViewFor? ResolveView<T>(T viewModel, string? contract = null)
        {
            if (string.IsNullOrEmpty(contract)
                || viewModel is not StepPropertyValueEditorViewModel stepPropertyValueEditorViewModel)
                return null;

            // For Nullable<T>, the contract becomes T's name. For example, int? becomes "Int32",
            // so nullable and plain properties share one editor.
            if (IsNullableType(stepPropertyValueEditorViewModel.StepPropertyValue.Property.Type))
                contract = stepPropertyValueEditorViewModel.StepPropertyValue.Property.Type.GenericTypeArguments[0].Name;

            var viewResolver = Locator.Current.GetRequiredService<PropertyViewResolver>();
            var viewFor = viewResolver(contract);

            if (viewFor is not null)
            {
                viewFor.ViewModel = stepPropertyValueEditorViewModel;
                return viewFor;
            }

            // Null from the resolver is logged with the view model's type rather than the
            // contract.
            this.Log().Warn(System.Globalization.CultureInfo.InvariantCulture, "Failed to resolve view for view model type '{0}'.", typeof(T).FullName!);

            return null;
        }

        public static bool IsNullableType(Type type)
        {
            return Nullable.GetUnderlyingType(type) != null;
        }
    }
}
