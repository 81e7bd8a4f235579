/*
 * Shows the editor for an enum step property by passing its view model to an inner view host and
 * picking the child view through a view contract chosen by whether the property allows several
 * options.
 */
using VALVINOR.Enums;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Panels;
using Studio.Views.ProjectScreen.Panels.StepProperties;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows.Controls;
using VALVINOR.Core.Attributes;

namespace Studio.Views.ProjectScreen.Panels.StepProperties.Properties.Item
{
    [PropertyView("Enum")]
    public partial class EnumStepHostView : ReactiveUserControl<StepPropertyValueEditorViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EnumStepHostView"/> class.
        /// </summary>
        public EnumStepHostView()
        {
            this.InitializeComponent();
            // The bindings live only while the control is active; disposing d on deactivation
            // detaches them.
            this.WhenActivated(d =>
            {
                this.WhenAnyValue(v => v.ViewModel)
                    .BindTo(this, v => v.ViewHost.ViewModel)
                    .DisposeWith(d);
                // The contract name must match a child view's ViewContract attribute; for example,
                // false gives "EnumStepListItemView", the single-choice combo box.
                this.WhenAnyValue(v => v.ViewModel.StepPropertyValue.Property.IsMultipleEnumOptionsPicker,
                                  isMultipleEnum => isMultipleEnum ? nameof(MultipleEnumStepView) : nameof(EnumStepListItemView))
                    .BindTo(this, v => v.ViewHost.ViewContract)
                    .DisposeWith(d);
            });
        }
    }
}
