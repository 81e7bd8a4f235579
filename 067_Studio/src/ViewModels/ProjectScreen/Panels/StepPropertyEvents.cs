using VALVINOR.Logic;

namespace Studio.Assistive.StepProperties
{
	/// <summary>Published (IEventService) when the expression of a step's property changes in the property panel.</summary>
	public class StepPropertyChangedInfo
	{
		public StepPropertyValue StepPropertyValue { get; init; } = null!;

		public string? NewExpression { get; init; }
	}

	/// <summary>Asks the sheet selector to load the sheets of the workbook the expression names.</summary>
	public class ExcelContextVariablesDataArg
	{
		public StepPropertyValue StepPropertyValue { get; init; } = null!;

		public string? PathToBookExpression { get; init; }
	}

	public static class ExcelActivitiesConstants
	{
		/// <summary>The properties of the Excel activities that name the workbook their sheet name belongs to.</summary>
		public static readonly string[] AvailableFileNameProperties = { "PathToFile", "ExcelDestinationPath" };
	}
}
