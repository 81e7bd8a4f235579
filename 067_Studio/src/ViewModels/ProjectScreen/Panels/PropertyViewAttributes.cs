using System;

namespace Studio.ViewModels.ProjectScreen.Panels
{
	/// <summary>Marks a step property editor view with the contracts (type names or description keys) it edits.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class PropertyViewAttribute : Attribute
	{
		public PropertyViewAttribute(params string[] propertyViewTypes) => PropertyViewTypes = propertyViewTypes;

		public string[] PropertyViewTypes { get; }
	}

	/// <summary>Marks the editor view used for a contract no PropertyView names.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class PropertyDefaultViewAttribute : Attribute
	{
	}

	/// <summary>Contracts of properties whose value is edited in a dialog (a button in the property panel).</summary>
	public enum StepPropertyDescriptionKey
	{
		ExpressionArguments,
		Classifier,
		TeachMLInputModel,
		FormFieldModel,
		DictionarySettings,
		DataTableSettings,
		FilteringSettings,
		HotkeyArguments,
	}
}
