using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using ReactiveUI;
using RoslynPad.Roslyn;
using Studio.Assistive;
using Studio.Project.Controls.Editors;

namespace Studio.Views.Extensions
{
	/// <summary>A view holding a C# code editor whose document lives in the shared Roslyn host.</summary>
	public interface IViewForCodeEditorWithHost
	{
		bool IsEditorDocumentClosed { get; }

		CodeEditorNew? CodeEditor { get; }

		IRoslynPadHostProvider HostProvider { get; }

		/// <summary>(Re)opens the editor's document in the host with the view's current settings.</summary>
		void UpdateCodeEditorWithHost(IRoslynHost host);
	}

	public static class CodeEditorWithHostExtensions
	{
		/// <summary>Updates the editor once the provider's host is ready (it is built off the UI thread on first use).</summary>
		public static IDisposable BindCodeEditorUpdateOnHostProviderNotification(this IViewForCodeEditorWithHost view) =>
			Observable.Start(() => view.HostProvider.Host, RxApp.TaskpoolScheduler)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Where(_ => !view.IsEditorDocumentClosed)
				.Subscribe(view.UpdateCodeEditorWithHost);

		/// <summary>Updates the editor each time the keyboard focus enters the view, so completion sees the current host.</summary>
		public static IDisposable BindCodeEditorUpdateOnFocus(this IViewForCodeEditorWithHost view)
		{
			if (view is not UIElement element)
				return Disposable.Empty;
			return Observable.FromEventPattern<KeyboardFocusChangedEventHandler, KeyboardFocusChangedEventArgs>(
					h => element.GotKeyboardFocus += h, h => element.GotKeyboardFocus -= h)
				.Where(_ => !view.IsEditorDocumentClosed)
				.Subscribe(_ => view.UpdateCodeEditorWithHost(view.HostProvider.Host));
		}
	}
}
