using System;
using System.Linq;
using System.Windows.Markup;
using VALVINOR.Enums;

namespace Studio.Converters
{
	/// <summary>The members of an enum as items for a list: Value and its display text (Description).</summary>
	public class EnumerationExtension : MarkupExtension
	{
		public EnumerationExtension(Type enumType) => EnumType = enumType;

		public Type EnumType { get; }

		public override object ProvideValue(IServiceProvider serviceProvider) =>
			Enum.GetValues(EnumType).Cast<Enum>().Select(value => new EnumerationMember(value, value.GetDisplayValue())).ToArray();
	}

	public record EnumerationMember(Enum Value, string Description);
}
