using System.Collections.Generic;

// The input of an ML training step and the CSV delimiter helpers the ML wizard uses (no ML part in the tree holds them).
namespace Activities.ML.Models
{
	/// <summary>What the ML wizard produces: the training CSV, its delimiter and how each column is used.</summary>
	public class TeachMLInputModel
	{
		public string? TrainingDataFilePath { get; set; }

		public char CsvDelimeter { get; set; } = ',';

		public List<ColumnDescription> ColumnDescriptions { get; set; } = new();
	}

	/// <summary>A CSV column: used as a feature (IsUsed) and/or as the label to predict (IsLabel, one column).</summary>
	public class ColumnDescription
	{
		public string Name { get; set; } = string.Empty;

		public bool IsUsed { get; set; }

		public bool IsLabel { get; set; }
	}
}

namespace Activities.CSV
{
	public enum TypeDelimiter
	{
		Comma,
		Semicolon,
		Tab,
		Pipe,
		Space,
	}

	public static class CsvHelper
	{
		public static char ConvertDelimiter(TypeDelimiter delimiter) => delimiter switch
		{
			TypeDelimiter.Semicolon => ';',
			TypeDelimiter.Tab => '\t',
			TypeDelimiter.Pipe => '|',
			TypeDelimiter.Space => ' ',
			_ => ',',
		};

		public static TypeDelimiter ConvertDelimiter(char delimiter) => delimiter switch
		{
			';' => TypeDelimiter.Semicolon,
			'\t' => TypeDelimiter.Tab,
			'|' => TypeDelimiter.Pipe,
			' ' => TypeDelimiter.Space,
			_ => TypeDelimiter.Comma,
		};
	}
}
