/*
 * Keeps a comment step's text box bound two-way to the view model's Text, and focuses that box
 * whenever the step-title focus signal fires. Both subscriptions belong to the activation scope
 * and are disposed when the view deactivates.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Windows;
using System.Windows.Controls;

using VALVINOR.Logic;

using ReactiveUI;

using Studio.Extensions;

using UI;
using UI.Controls;

namespace Studio.Views.ProjectScreen.Panels;

[ViewContract( "StepProperties" )]
public partial class CommentStepPropertiesView
{
  public CommentStepPropertiesView()
  {
    InitializeComponent();
    this.WhenActivated(
      d =>
      {
        // A 500 ms span and the UI-thread scheduler are passed to the binding along with the two
        // properties.
        this.Bind( ViewModel, vm => vm.Text, v => v.CommentTextBox.Text, TimeSpan.FromMilliseconds( 500 ), RxApp.MainThreadScheduler )
            .DisposeWith( d );

        this.GetStepTitleFocusObservable()
            .Subscribe(_=>
                         {
                           // The box is found by name in the logical tree, and if no TextBox is
                           // found the signal is ignored.
                           if( this.FindLogicalChild( "CommentTextBox" ) is System.Windows.Controls.TextBox textBox )
                           {
                             textBox.FocusAndMoveCaret();
                           }
                         })
              .DisposeWith( d );
      } );
  }
}
