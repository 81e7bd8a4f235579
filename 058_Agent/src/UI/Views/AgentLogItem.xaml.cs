/*
 * Shows one log entry. On activation it binds the message text to a text block and sets the text
 * colour from a brush chosen by level in application resources. Both bindings are disposed on
 * deactivation.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Media;
using Agent.UI.ViewModels;
using ReactiveUI;
using VALVINOR.Core.Base;

namespace Agent.UI.Views
{
    public partial class AgentLogItem : ReactiveUserControl<LogItemViewModel>
    {
        public AgentLogItem()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                this.OneWayBind(ViewModel, viewModel => viewModel.Message, v => v.LogMessageTextBlock.Text)
                    .DisposeWith(d);

                this.OneWayBind(ViewModel, vm => vm.Level, v => v.LogMessageTextBlock.Foreground, LogLevelToBrush)
                    .DisposeWith(d);
            });
        }

        /// <summary>
        /// Looks up the brush by resource key on each conversion. Info and any other unlisted level
        /// share the Info brush.
        /// </summary>
        private static Brush LogLevelToBrush(LogLevel level)
        {
            return level switch
            {
                LogLevel.Debug => (Brush)Application.Current.Resources["LogData_Color_Debug"],
                LogLevel.Error => (Brush)Application.Current.Resources["LogData_Color_Error"],
                LogLevel.Fatal => (Brush)Application.Current.Resources["LogData_Color_Fatal"],
                LogLevel.Trace => (Brush)Application.Current.Resources["LogData_Color_Trace"],
                LogLevel.Warn => (Brush)Application.Current.Resources["LogData_Color_Warn"],
                _ => (Brush)Application.Current.Resources["LogData_Color_Info"],
            };
        }
    }
}
