using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;

namespace Studio.ViewModels.Editors
{
	/// <summary>Hosts the classification editor; OK asks the view for the classifier it edited and stores it.</summary>
	public class ClassificationEditorHostViewModel : EditorViewModelBase
	{
		public ClassificationEditorHostViewModel(EditorCreationArguments arguments) : base(arguments)
		{
		}

		public bool IsChanged
		{
			get => IsDirty;
			set => IsDirty = value;
		}

		/// <summary>Output: the classifier the embedded editor holds now.</summary>
		public Interaction<Unit, object> GetActualClassifier { get; } = new();

		protected override object? GetEditedValue() => StepPropertyValue.Value;

		protected override IObservable<Unit> SaveChanges() =>
			GetActualClassifier.Handle(Unit.Default).Do(classifier => Apply(() => StepPropertyValue.SetValue(classifier, true))).Select(_ => Unit.Default);
	}
}
