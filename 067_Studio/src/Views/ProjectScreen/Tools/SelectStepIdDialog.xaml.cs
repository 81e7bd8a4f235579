/*
 * Code-behind for a page whose content is defined entirely in its XAML; the constructor only loads
 * that markup through InitializeComponent.
 */
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;
using ReactiveUI;
using Studio.ViewModels.ProjectScreen.Tools;
using System.Reactive.Linq;
using System.Reactive.Subjects;

namespace Studio.Views.ProjectScreen.Tools
{
    /// <summary>
    /// Interaction logic for SelectStepIdDialog.xaml
    /// </summary>
    public partial class SeletctStepId : Page
    {
        public SeletctStepId()
        {
            InitializeComponent();
        }
    }
}
