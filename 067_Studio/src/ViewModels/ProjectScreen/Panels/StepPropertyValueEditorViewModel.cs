using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Images.Core;
using ReactiveUI;
using Splat;
using Studio.Assistive.StepProperties;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Excel;
using VALVINOR.Engine;
using VALVINOR.Enums;
using VALVINOR.Logic;
using VisualProvider;

namespace Studio.ViewModels.ProjectScreen.Panels
{
	/// <summary>What the element picker is opened with: the provider that picks and how it picks.</summary>
	public record VisualElementSelectionRequest(IVisualProvider Provider, ElementSelectorOptions SelectorOptions);

	/// <summary>
	/// The editor of one property of a step in the property panel: the pickers (file, folder, date, image, link,
	/// hotkey) write their choice into the property as its value, and EditProperty opens the full editor. Every
	/// change is an undo point of the script document. While the property is open in an editor (IsBeingEdited) the
	/// pickers are off.
	/// </summary>
	public class StepPropertyValueEditorViewModel : ReactiveObject
	{
		private StepPropertyValue _stepPropertyValue;
		private IReadOnlyList<string> _possibleContextVariables;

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
			_possibleContextVariables = scriptContext.Select(v => v.Name).Distinct().ToList();
			SelectUiOrWebElement = ReactiveCommand.CreateFromObservable(PickElement, Observable.Return(!isBeingEdited && stepPropertyValue.Property.IsVisualProviderEnabled));
			ShowExcelCellRange = ReactiveCommand.CreateFromObservable(() => ShowExcelCellRangeSelector.Handle(Unit.Default), canPick);
			LoadExcelContextVariables = ReactiveCommand.CreateFromTask<ExcelContextVariablesDataArg>(LoadSheetNames);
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

		/// <summary>What the value list offers: names of the variables in the step's context, or the sheets of the step's workbook once loaded.</summary>
		public IReadOnlyList<string> PossibleContextVariables
		{
			get => _possibleContextVariables;
			private set => this.RaiseAndSetIfChanged(ref _possibleContextVariables, value);
		}

		public ReactiveCommand<Unit, Unit> EditProperty { get; }

		public ReactiveCommand<Unit, Unit> SelectFilePath { get; }

		public ReactiveCommand<Unit, Unit> SelectDirectoryPath { get; }

		public ReactiveCommand<Unit, Unit> SelectDateTime { get; }

		public ReactiveCommand<Unit, Unit> SelectImage { get; }

		public ReactiveCommand<Unit, Unit> ReadHotKey { get; }

		public ReactiveCommand<Unit, Unit> SelectLink { get; }

		public ReactiveCommand<Unit, Unit> SelectUiOrWebElement { get; }

		public ReactiveCommand<Unit, Unit> ShowExcelCellRange { get; }

		/// <summary>Loads the sheet names of the workbook a path property of this step names into PossibleContextVariables.</summary>
		public ReactiveCommand<ExcelContextVariablesDataArg, Unit> LoadExcelContextVariables { get; }

		public Interaction<StepPropertyValueEditorViewModel, Unit> ShowEditorDialog { get; } = new();

		public Interaction<Unit, FileInfo?> ShowFileDialog { get; } = new();

		public Interaction<Unit, DirectoryInfo?> ShowDirectoryDialog { get; } = new();

		public Interaction<Unit, DateTime> ShowDateTimePicker { get; } = new();

		public Interaction<Unit, Picture?> ShowScreenRegionSelector { get; } = new();

		/// <summary>Output: the keys read, null when cancelled.</summary>
		public Interaction<Unit, object?> ShowHotKeyReader { get; } = new();

		public Interaction<string, Unit> ClickLink { get; } = new();

		public Interaction<Exception, Unit> ShowElementSelectorError { get; } = new();

		/// <summary>Output: the picked element, null when cancelled.</summary>
		public Interaction<VisualElementSelectionRequest, VisualElementData?> ShowVisualElementSelector { get; } = new();

		public Interaction<Unit, Unit> ShowExcelCellRangeSelector { get; } = new();

		public Interaction<Unit, Unit> ShowStepIdDialog { get; } = new();

		/// <summary>Writes a picked value into the property (null: nothing picked) as one undo point.</summary>
		public void SetValue(object? value)
		{
			if (value == null)
				return;
			ScriptDocument.Change(() => StepPropertyValue.SetValue(value, true));
		}

		/// <summary>
		/// Picks an element with the property's visual provider (named by its attribute, or chosen by its converter from
		/// the step's values) and writes its XPath into the property; a failure is shown, not thrown.
		/// </summary>
		private IObservable<Unit> PickElement()
		{
			IVisualProvider provider;
			ElementSelectorOptions options;
			try
			{
				var property = StepPropertyValue.Property.PropertyInfo;
				var converter = property.GetCustomAttribute<VisualProviderConverterAttribute>();
				var providerType = converter != null
					? (Type)((IPropertyValueConverter)Activator.CreateInstance(converter.Value)!).Convert(Step.PropertyValues)
					: property.GetCustomAttribute<VisualProviderAttribute>()!.Value;
				provider = (IVisualProvider)Activator.CreateInstance(providerType)!;
				options = converter?.SelectorOptions ?? ElementSelectorOptions.None;
			}
			catch (Exception ex)
			{
				return ShowElementSelectorError.Handle(ex);
			}

			return ShowVisualElementSelector.Handle(new VisualElementSelectionRequest(provider, options))
				.Do(data =>
				{
					if (data != null)
						ScriptDocument.Change(() => StepPropertyValue.SetXPathSettings(provider.ConvertElementDataToXPath(data), true));
				})
				.Select(_ => Unit.Default)
				.Catch<Unit, Exception>(ex => ShowElementSelectorError.Handle(ex));
		}

		/// <summary>
		/// Evaluates the workbook path expression of a path property of this step (others are ignored) and offers the
		/// workbook's sheets as string literals; a path that does not evaluate to an existing file leaves the list as is.
		/// </summary>
		private async Task LoadSheetNames(ExcelContextVariablesDataArg argument)
		{
			if (Step?.PropertyValues == null || !Step.PropertyValues.Contains(argument.StepPropertyValue)
				|| Locator.Current.GetService<IExcelActivityHelper>() is not { } excel)
				return;
			var sheets = await Task.Run(() =>
			{
				try
				{
					return Coder.ExecuteExpression(argument.PathToBookExpression, Coder.DefaultNamespaces, ScriptContext) is string path && File.Exists(path)
						? excel.GetSheetNames(path)
						: null;
				}
				catch (Exception)
				{
					return null;
				}
			});
			if (sheets != null)
				PossibleContextVariables = sheets.Select(name => "\"" + name.Replace("\"", "\\\"") + "\"").ToList();
		}

		private ReactiveCommand<Unit, Unit> PickerCommand<T>(Interaction<Unit, T> interaction, Func<T, object?> toValue, IObservable<bool> canExecute) =>
			ReactiveCommand.CreateFromObservable(() => interaction.Handle(Unit.Default).Do(picked => SetValue(toValue(picked))).Select(_ => Unit.Default), canExecute);
	}
}
