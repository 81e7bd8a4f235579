using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Images.Core;
using ReactiveUI;
using VALVINOR.Engine;
using VALVINOR.Logic;

namespace Studio.ViewModels.ProjectScreen.Panels
{
	/// <summary>
	/// The editor of one property of a step in the property panel: the pickers (file, folder, date, image, link,
	/// hotkey) write their choice into the property as its value, and EditProperty opens the full editor. Every
	/// change is an undo point of the script document. While the property is open in an editor (IsBeingEdited) the
	/// pickers are off.
	/// </summary>
	public class StepPropertyValueEditorViewModel : ReactiveObject
	{
		private StepPropertyValue _stepPropertyValue;

		public StepPropertyValueEditorViewModel(StepPropertyValue stepPropertyValue, AbstractStep step, ScriptDocumentViewModel scriptDocument,
			Context scriptContext, bool isBeingEdited, IStudioPlatformOptions platformOptions)
		{
			_stepPropertyValue = stepPropertyValue;
			Step = step;
			ScriptDocument = scriptDocument;
			ScriptContext = scriptContext;
			IsBeingEdited = isBeingEdited;
			PlatformOptions = platformOptions;

			var canPick = Observable.Return(!isBeingEdited);
			EditProperty = ReactiveCommand.CreateFromObservable(() => ShowEditorDialog.Handle(this), canPick);
			SelectFilePath = PickerCommand(ShowFileDialog, file => file?.FullName, canPick);
			SelectDirectoryPath = PickerCommand(ShowDirectoryDialog, directory => directory?.FullName, canPick);
			SelectDateTime = PickerCommand(ShowDateTimePicker, dateTime => dateTime, canPick);
			SelectImage = PickerCommand(ShowScreenRegionSelector, picture => picture, canPick);
			ReadHotKey = PickerCommand(ShowHotKeyReader, hotKey => hotKey, canPick);
			SelectLink = ReactiveCommand.CreateFromObservable(
				() => StepPropertyValue.Value is string link && !string.IsNullOrWhiteSpace(link) ? ClickLink.Handle(link) : Observable.Return(Unit.Default));
		}

		public StepPropertyValue StepPropertyValue
		{
			get => _stepPropertyValue;
			set => this.RaiseAndSetIfChanged(ref _stepPropertyValue, value);
		}

		public AbstractStep Step { get; }

		public ScriptDocumentViewModel ScriptDocument { get; }

		/// <summary>The variables the property's expression can use.</summary>
		public Context ScriptContext { get; }

		public IStudioPlatformOptions PlatformOptions { get; }

		public bool IsBeingEdited { get; }

		/// <summary>Names of the variables in the step's context, for completion.</summary>
		public IReadOnlyList<string> PossibleContextVariables => ScriptContext.Select(v => v.Name).Distinct().ToList();

		public ReactiveCommand<Unit, Unit> EditProperty { get; }

		public ReactiveCommand<Unit, Unit> SelectFilePath { get; }

		public ReactiveCommand<Unit, Unit> SelectDirectoryPath { get; }

		public ReactiveCommand<Unit, Unit> SelectDateTime { get; }

		public ReactiveCommand<Unit, Unit> SelectImage { get; }

		public ReactiveCommand<Unit, Unit> ReadHotKey { get; }

		public ReactiveCommand<Unit, Unit> SelectLink { get; }

		public Interaction<StepPropertyValueEditorViewModel, Unit> ShowEditorDialog { get; } = new();

		public Interaction<Unit, FileInfo?> ShowFileDialog { get; } = new();

		public Interaction<Unit, DirectoryInfo?> ShowDirectoryDialog { get; } = new();

		public Interaction<Unit, DateTime> ShowDateTimePicker { get; } = new();

		public Interaction<Unit, Picture?> ShowScreenRegionSelector { get; } = new();

		/// <summary>Output: the keys read, null when cancelled.</summary>
		public Interaction<Unit, object?> ShowHotKeyReader { get; } = new();

		public Interaction<string, Unit> ClickLink { get; } = new();

		public Interaction<Exception, Unit> ShowElementSelectorError { get; } = new();

		/// <summary>Writes a picked value into the property (null: nothing picked) as one undo point.</summary>
		public void SetValue(object? value)
		{
			if (value == null)
				return;
			ScriptDocument.Change(() => StepPropertyValue.SetValue(value, true));
		}

		private ReactiveCommand<Unit, Unit> PickerCommand<T>(Interaction<Unit, T> interaction, Func<T, object?> toValue, IObservable<bool> canExecute) =>
			ReactiveCommand.CreateFromObservable(() => interaction.Handle(Unit.Default).Do(picked => SetValue(toValue(picked))).Select(_ => Unit.Default), canExecute);
	}
}
