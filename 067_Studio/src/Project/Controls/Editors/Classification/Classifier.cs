using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Activities.Strings.Classification.Enums;
using VALVINOR.Core;

// The classification model the classification editor edits (no strings-activities part in the tree holds it).
namespace Activities.Strings.Classification.Enums
{
	public enum ClassificationConditionOperator
	{
		Contains,
		NotContains,
		Equals,
		StartsWith,
		EndsWith,
	}

	public enum ClassificationGroupConditionOperator
	{
		And,
		Or,
	}
}

namespace Activities.Strings.Classification
{
	/// <summary>Named categories, each with a tree of conditions. Categories is a snapshot; adding or removing raises its change.</summary>
	public class Classifier : PropertyChangedCatcher
	{
		private readonly List<ClassificationCategory> _categories = new();
		private bool _isCategoriesChanged;

		public IReadOnlyList<ClassificationCategory> Categories => _categories.ToList();

		public bool IsCategoriesChanged
		{
			get => _isCategoriesChanged;
			set
			{
				if (_isCategoriesChanged == value)
					return;
				_isCategoriesChanged = value;
				RaisePropertyChanged(nameof(IsCategoriesChanged));
			}
		}

		public void AddCategory(ClassificationCategory category)
		{
			_categories.Add(category);
			OnCategoriesChanged();
		}

		public void RemoveCategory(ClassificationCategory category)
		{
			if (_categories.Remove(category))
				OnCategoriesChanged();
		}

		/// <summary>A deep copy: categories and their condition trees are new objects.</summary>
		public Classifier Clone()
		{
			var clone = new Classifier();
			clone._categories.AddRange(_categories.Select(c => new ClassificationCategory(c.Name, c.Condition.Clone(null)) { IsEnabled = c.IsEnabled }));
			return clone;
		}

		private void OnCategoriesChanged()
		{
			IsCategoriesChanged = true;
			RaisePropertyChanged(nameof(Categories));
		}
	}

	public class ClassificationCategory : PropertyChangedCatcher
	{
		private string _name;
		private bool _isEnabled = true;

		public ClassificationCategory(string name, AClassificationCondition condition)
		{
			_name = name;
			Condition = condition;
		}

		public string Name
		{
			get => _name;
			set
			{
				_name = value;
				RaisePropertyChanged(nameof(Name));
			}
		}

		public bool IsEnabled
		{
			get => _isEnabled;
			set
			{
				_isEnabled = value;
				RaisePropertyChanged(nameof(IsEnabled));
			}
		}

		/// <summary>The root condition (a group).</summary>
		public AClassificationCondition Condition { get; }
	}

	/// <summary>A node of a category's condition tree; Operator is the node's enum operator.</summary>
	public abstract class AClassificationCondition : PropertyChangedCatcher
	{
		private Enum _operator;

		protected AClassificationCondition(Enum @operator) => _operator = @operator;

		public Enum Operator
		{
			get => _operator;
			set
			{
				_operator = value;
				RaisePropertyChanged(nameof(Operator));
			}
		}

		public AClassificationCondition? Parent { get; set; }

		public ObservableCollection<AClassificationCondition> Children { get; } = new();

		internal AClassificationCondition Clone(AClassificationCondition? parent)
		{
			var clone = CloneNode();
			clone.Parent = parent;
			foreach (var child in Children)
				clone.Children.Add(child.Clone(clone));
			return clone;
		}

		protected abstract AClassificationCondition CloneNode();
	}

	public class ClassificationGroupCondition : AClassificationCondition
	{
		public ClassificationGroupCondition(ClassificationGroupConditionOperator @operator) : base(@operator)
		{
		}

		protected override AClassificationCondition CloneNode() => new ClassificationGroupCondition((ClassificationGroupConditionOperator)Operator);
	}

	public class ClassificationCondition : AClassificationCondition
	{
		private string _value;

		public ClassificationCondition(ClassificationConditionOperator @operator, string value) : base(@operator) => _value = value;

		public string Value
		{
			get => _value;
			set
			{
				_value = value;
				RaisePropertyChanged(nameof(Value));
			}
		}

		protected override AClassificationCondition CloneNode() => new ClassificationCondition((ClassificationConditionOperator)Operator, Value);
	}
}
