/*
 * Models one attribute condition of an XPath node and renders it as an XPath predicate fragment.
 * Each settable property returns early when the new value equals the old one, and otherwise raises
 * change notifications. When the value is a C# expression, Compile caches the evaluated text, and
 * Build and ToString use it; before Compile, Build wraps the raw value in braces. A position
 * attribute reports a fixed name and, with its feature flag on, builds its value without braces.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using VALVINOR.Logic;
using VALVINOR.Core;
using BR.Collections;
using VALVINOR.Enums;
using CodeContractor.FeatureManagement;
using CodeContractor.Helpers;
using VALVINOR.XPath.Enums;

namespace VALVINOR.XPath
{
    /// <summary>
    /// Класс, описывающий XPath-атрибут
    /// </summary>
    [DataContract(Name = "XPathAttribute")]
    public class XPathAttribute : PropertyChangedCatcher, ICompilableType<string>, IScriptExpression
    {
        /// <summary>
        /// ToString prefixes names made only of letters, digits, underscore and hyphen with "@";
        /// "text()" fails this pattern and is left as written.
        /// </summary>
        private static readonly Lazy<Regex> _attribNameRegex = new Lazy<Regex>(
            () =>
                new Regex(@"^[\p{L}\p{N}_-]+$", RegexOptions.Compiled));

        /// <summary>
        /// Stays null until Compile runs, and Build falls back to the raw Value while it is null.
        /// </summary>
        [IgnoreDataMember] private string _compiledValue;

        /// <summary>
        /// Отображает ли данный атрибут XPath-выражение, задающее позицию.
        /// </summary>
        private bool _isPositionAttribute = false;

        /// <summary>
        /// The attribute starts disabled, so CheckAttributeErrors skips it until it is turned on.
        /// </summary>
        internal static XPathAttribute CreatePositionAttribute() =>
            new XPathAttribute(string.Empty)
            {
                IsPositionAttribute = true,
                IsEnabled = false
            };

        [DataMember]
        public bool IsPositionAttribute
        {
            get => _isPositionAttribute;
            private set
            {
                if (_isPositionAttribute == value)
                    return;

                _isPositionAttribute = value;
                // Name is raised as well because the Name getter depends on this flag.
                RaisePropertyChanged(nameof(Name));
                RaisePropertyChanged(nameof(IsPositionAttribute));
            }
        }

        /// <summary>
        /// Отображает, включен ли данный атрибут в XPath-выражение соответствующего узла.
        /// </summary>
        private bool _isEnabled = true;

        /// <summary>
        /// Возвращает или задает, включен ли данный атрибут в XPath-выражение соответствующего узла.
        /// </summary>
        [DataMember]
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (_isEnabled == value)
                    return;

                _isEnabled = value;
                RaisePropertyChanged();
            }
        }

        [DataMember]
        private string _name;
        /// <summary>
        /// Возвращает и задает имя атрибута.
        /// </summary>
        public string Name
        {
            // A position attribute reports "PositionID" whatever the stored field holds.
            get => this.IsPositionAttribute
                ? "PositionID"
                : this._name;

            set
            {
                if (string.Equals(this._name, value, StringComparison.Ordinal))
                    return;

                // The equality check above compares against the stored field, not the getter; for
                // a position attribute any incoming name is discarded and the field is cleared.
                if (this.IsPositionAttribute)
                {
                    this._name = string.Empty;

                    RaisePropertyChanged(nameof(Name));
                }
                else
                {
                    this._name = value;

                    RaisePropertyChanged(nameof(Name));
                }
            }
        }

        private XPathAttributeOperator _operator;

        /// <summary>
        /// Возвращает или задает XPath-оператор атрибута.
        /// </summary>
        [DataMember]
        public XPathAttributeOperator Operator
        {
            get => _operator;
            set
            {
                if (_operator == value)
                    return;

                _operator = value;
                RaisePropertyChanged(nameof(Operator));
            }
        }

        private string _value;
        /// <summary>
        /// Возвращает или задает значение атрибута.
        /// </summary>
        [DataMember]
        public string Value
        {
            get => _value;
            set
            {
                if (string.Equals(_value, value, StringComparison.Ordinal))
                    return;

                _value = value;
                // Raised under the explicit interface member's full name so listeners bound
                // through IScriptExpression.Expression refresh too.
                RaisePropertyChanged("BR.Logic.IScriptExpression.Expression");
                RaisePropertyChanged(nameof(Value));
            }
        }

        [DataMember]
        private bool _isCSharpExpression;
        public bool IsCSharpExpression
        {
            get => _isCSharpExpression;
            set
            {
                if (_isCSharpExpression == value)
                return;

                if (SetProperty(ref _isCSharpExpression, value))
                {
                    // When the flag changes, Value is rewritten into the other form: turning it on
                    // translates code to an expression, and turning it off translates back.
                    var transFunc = value
                        ? (Func<string, string>) CodeEditorHelper.TranslateCodeToExpression
                        : CodeEditorHelper.TranslateExpressionToCode;

                    this.Value = transFunc(this.Value)!;
                }
            }
        }

        /// <summary>
        /// Reads and writes go through Value, so edits made through the interface raise the same
        /// notifications.
        /// </summary>
        string IScriptExpression.Expression { get => this.Value; set => this.Value = value; }

        /// <summary>
        /// Создает в памяти новый объект <see cref="XPathAttribute"/>.
        /// </summary>
        /// <param name="name">Имя атрибута.</param>
        public XPathAttribute(string name) => this.Name = name;

        /// <summary>
        /// Evaluates Value with the supplied function and caches its text; Convert.ToString maps a
        /// null result to an empty string, so the cache is non-null afterwards.
        /// </summary>
        public void Compile(Func<string, object?> compileFunc) =>
            this._compiledValue = Convert.ToString(compileFunc(this.Value));

        public string Build()
        {
            // With the feature enabled, a position attribute's value is emitted bare, e.g. "2"
            // builds as "2" rather than "{ 2 }".
            if 
            (
                RpaFeatureManager
                    .Default
                    .IsEnabled(Features.XPathPositionAttribute)
                && this.IsPositionAttribute
            )
                return _compiledValue ?? this.Value;

            // Any other uncompiled value is wrapped in braces, e.g. "x" becomes "{ x }".
            return _compiledValue ?? "{ " + this.Value + " }";
        }

        /// <summary>
        /// Получает строковое представление атрибута.
        /// </summary>
        /// <returns>Строковое представление атрибута.</returns>
        public override string ToString()
        {
            var name = this.Name;
            // Blank names become empty; others are trimmed and may get "@", e.g. " id " becomes
            // "@id".
            if (string.IsNullOrWhiteSpace(name))
                name = string.Empty;

            else
            {
                name = name.Trim();
                if (_attribNameRegex.Value.IsMatch(name))
                    name = "@" + name;
            }

            var @operator = this.Operator;
            var hasToNegate = false;

            // NotContains has no form of its own: it is rendered as the Contains form wrapped in
            // not(...).
            if (@operator == XPathAttributeOperator.NotContains)
            {
                @operator = XPathAttributeOperator.Contains;
                hasToNegate = true;
            }

            // C# expressions go through Build so the compiled or brace-wrapped value is used;
            // plain values are inserted as they are.
            var value = (this.IsCSharpExpression) ? this.Build() : this.Value;

            // Equal and NotEqual render infix as "name op value"; every other operator renders as
            // a call "op(name, value)" using the operator's display value.
            var result =
                @operator == XPathAttributeOperator.Equal
                || @operator == XPathAttributeOperator.NotEqual
                    ? $"{name} {EnumHelper<XPathAttributeOperator>.GetDisplayValue(@operator)} {value}"
                    : $"{EnumHelper<XPathAttributeOperator>.GetDisplayValue(@operator)}({name}, {value})";

            if (hasToNegate)
                result = "not(" + result + ")";

            return result;
        }
    }
}
