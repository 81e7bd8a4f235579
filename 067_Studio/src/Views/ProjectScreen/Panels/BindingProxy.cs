using System.Windows;

namespace Studio
{
	/// <summary>Carries a binding's value (Data) into places outside the visual tree, such as a template's resources.</summary>
	public class BindingProxy : Freezable
	{
		public static readonly DependencyProperty DataProperty = DependencyProperty.Register(nameof(Data), typeof(object), typeof(BindingProxy));

		public object? Data
		{
			get => GetValue(DataProperty);
			set => SetValue(DataProperty, value);
		}

		protected override Freezable CreateInstanceCore() => new BindingProxy();
	}
}
