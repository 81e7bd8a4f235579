/*
 * Lets a TextBlock push one BaselineAlignment onto every inline it holds. Setting the attached
 * value applies it immediately and hooks the TextBlock's Text property through a property
 * descriptor, so the alignment is reapplied whenever Text changes. A feature flag picks between
 * two hook paths. One uses the cached descriptor and removes the hook on Unloaded; the other
 * fetches a descriptor on each change and keeps the hook.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;

namespace UI.AttachedProperties
{
    public static class TextBlockAttachedProperties
    {
        public static readonly DependencyProperty BaselineAlignmentProperty =
            DependencyProperty.RegisterAttached("BaselineAlignment", typeof(BaselineAlignment), typeof(TextBlockAttachedProperties),
                new PropertyMetadata(default(BaselineAlignment), BaselineAlignmentPropertyChanged));

        /// <summary>
        /// Descriptor used both to add the Text hook and to remove it on Unloaded.
        /// </summary>
        private static readonly System.ComponentModel.DependencyPropertyDescriptor _textBlockTextPropertyDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));

        public static BaselineAlignment GetBaselineAlignment(DependencyObject target) => (BaselineAlignment)target.GetValue(BaselineAlignmentProperty);

        public static void SetBaselineAlignment(DependencyObject target, BaselineAlignment value) => target.SetValue(BaselineAlignmentProperty, value);

        private static void BaselineAlignmentPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            // Non-TextBlock targets store the value but get no effect.
            if (dependencyObject is not TextBlock textBlock)
                return;

            if (RpaFeatureManager.Default.IsEnabled(Features.TextBlockBaselineAlignmentAttachedPropertyLeaksListeners))
                PropertyChangedWithUnsubscribe(e, textBlock);
            else
                PropertyChangedWithoutUnsubscribe(e, textBlock);
        }

        private static void PropertyChangedWithoutUnsubscribe(DependencyPropertyChangedEventArgs e, TextBlock textBlock)
        {
            var textBlockTextPropertyDescriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(TextBlock.TextProperty, typeof(TextBlock));
            // Removing before adding keeps a single handler per TextBlock when the attached value
            // is set more than once.
            textBlockTextPropertyDescriptor.RemoveValueChanged(textBlock, TextBlockTextPropertyChanged);
            textBlockTextPropertyDescriptor.AddValueChanged(textBlock, TextBlockTextPropertyChanged);

            ApplyBaselineAlignment(textBlock, (BaselineAlignment)e.NewValue);
        }

        private static void PropertyChangedWithUnsubscribe(DependencyPropertyChangedEventArgs e, TextBlock textBlock)
        {
            _textBlockTextPropertyDescriptor.RemoveValueChanged(textBlock, TextBlockTextPropertyChanged);
            _textBlockTextPropertyDescriptor.AddValueChanged(textBlock, TextBlockTextPropertyChanged);

            ApplyBaselineAlignment(textBlock, (BaselineAlignment)e.NewValue);

            // A weak subscription to Unloaded, so the handler list does not keep the TextBlock
            // alive. On Unloaded the Text hook is removed.
            WeakEventManager<TextBlock, RoutedEventArgs>.AddHandler(textBlock, "Unloaded", UnsubscribeTextPropertyDescriptor);
        }

        private static void TextBlockTextPropertyChanged(object sender, EventArgs e)
        {
            // Reads the current attached value rather than a captured one, so the latest setting
            // is applied.
            if (sender is TextBlock textBlock)
                ApplyBaselineAlignment(textBlock, (BaselineAlignment)textBlock.GetValue(BaselineAlignmentProperty));
        }

        private static void ApplyBaselineAlignment(TextBlock textBlock, BaselineAlignment baselineAlignment)
        {
            // Touches only the inlines present now. A later Text change replaces them, which is
            // why the Text hook calls back here.
            foreach (Inline inline in textBlock.Inlines)
                inline.BaselineAlignment = baselineAlignment;
        }

        private static void UnsubscribeTextPropertyDescriptor(object sender, RoutedEventArgs args)
        {
            if (sender is TextBlock textBlock)
                _textBlockTextPropertyDescriptor.RemoveValueChanged(textBlock, TextBlockTextPropertyChanged);
        }
    }
}
