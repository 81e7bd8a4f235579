/*
 * StepPropertyValue holds one step property's setting in one of three modes: a fixed value, a C#
 * expression or XPath settings. SetValue, SetExpression and SetXPathSettings each switch the mode,
 * clear the fields of the other two modes, raise property-changed notifications and then fire
 * OnValueExpressionChange with the previous state. ValueRepresentation turns the current mode into
 * C#-compilable text, and assigning it stores the text as an expression. The Errors and Warnings
 * collections are watched so that the derived flags and strings refresh. Instances are persisted
 * with DataContract serialization, and OnDeserialized rebuilds what the serializer leaves unset
 * and infers a missing mode.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using VALVINOR.Core;
using VALVINOR.Enums;
using VALVINOR.Logic.StepPropertyValues;
using VALVINOR.XPath;
using NLog;
using System.Diagnostics.CodeAnalysis;

namespace VALVINOR.Logic
{
    /// <summary>
    /// Data is stored under the contract name "PropertyValue", so renaming the class does not
    /// change the serialized form.
    /// </summary>
    [DataContract(Name = "PropertyValue")]
    public class StepPropertyValue : PropertyChangedCatcher, IDisposable, IScriptExpression, IScriptValue
    {
        /// <summary>
        /// DataContractSerializer skips field initializers, so after deserialization this holds
        /// only what the stored data contained.
        /// </summary>
        [DataMember]
        private string _expression = "";

        /// <summary>
        /// Message if this value is not valid.
        /// </summary>
        private ObservableCollection<string> _errors = new();

        /// <summary>
        /// Message if this value has warnings (this value may still be valid).
        /// </summary>
        private ObservableCollection<string> _warnings = new();
        /// <summary>
        /// The Property object itself is not serialized; only its name is, through PropertyName,
        /// and nothing in this class sets it again on deserialization.
        /// </summary>
        private Property property;
        private string propertyName;

        /// <summary>
        /// Is this a fixed value, a C# expression or an XPath?
        /// </summary>
        [DataMember(IsRequired = false)]
        private StepPropertyValueDataType? _dataType;

        /// <summary>
        /// XPath value.
        /// </summary>
        [DataMember(IsRequired = false)]
        private XPathSettings _xpathSettings;

        /// <summary>
        /// The fixed value.
        /// </summary>
        [DataMember]
        private object _value;

        /// <summary>
        /// Base64 screenshot stored together with the expression.
        /// </summary>
        [DataMember]
        private string _screenShotBase64;

        /// <summary>
        /// Initializes a new instance of the <see cref="StepPropertyValue"/> class.
        /// </summary>
        /// <param name="property">The property.</param>
        public StepPropertyValue(Property property)
        {
            // The Property is assigned before its Name is read, and a null property throws here.
            Property = property;
            PropertyName = property.Name;

            // These subscriptions keep HaveErrors, ErrorString, HasWarnings and WarningsString in
            // step with edits to the collections; Dispose removes them.
            Errors.CollectionChanged += HandleErrorsCollectionChanged;
            Warnings.CollectionChanged += HandleWarningsCollectionChanged;

            // A new instance starts in Value mode holding the property's default, so
            // IsDefaultValue is initially true; no change event is fired for this.
            _dataType = StepPropertyValueDataType.Value;
            _value = property.DefaultValue;
        }

        public Property Property
        {
            get => property;
            internal set
            {
                if (Equals(property, value))
                    return;

                property = value;
                // IsDefaultValue is raised because it compares against the new property's
                // DefaultValue and DefaultExpression.
                RaisePropertyChanged(nameof(IsDefaultValue));
                RaisePropertyChanged(nameof(Property));
            }
        }

        /// <summary>
        /// This is the serialized link back to the property, because the Property object itself is
        /// not a data member.
        /// </summary>
        [DataMember]
        public string PropertyName
        {
            get => propertyName;
            private set
            {
                if (string.Equals(propertyName, value))
                    return;

                propertyName = value;
                RaisePropertyChanged(nameof(PropertyName));
            }
        }

        /// <summary>
        /// This is null only when a deserialized instance had no stored mode and OnDeserialized
        /// could not infer one.
        /// </summary>
        public virtual StepPropertyValueDataType? DataType => _dataType;

        public bool IsDefaultValue
        {
            get
            {
                switch (DataType)
                {
                    case StepPropertyValueDataType.Value:
                        // Boxed values are compared with Equals, so a default of int 0 matches
                        // Value int 0, but not long 0.
                        return Property.DefaultValue is null ? Value is null : Property.DefaultValue.Equals(Value);
                    case StepPropertyValueDataType.Expression:
                        // With no default expression, both null and "" count as the default.
                        return Property.DefaultExpression is null ? string.IsNullOrEmpty(Expression) : Property.DefaultExpression.Equals(Expression);
                    case StepPropertyValueDataType.XPath:
                        return XPathSettings == null;
                }
                // This is reached only when DataType is null.
                throw new NotSupportedException();
            }
        }


        /// <summary>
        /// Handlers receive the previous expression, value and settings, plus the GlobalEvent flag
        /// passed by the caller.
        /// </summary>
        internal event EventHandler<StepPropertyValueEventArgs> OnValueExpressionChange;


        public virtual XPathSettings XPathSettings
        {
            get => _xpathSettings;
            set => SetXPathSettings(value, true);
        }

        /// <summary>
        /// sets the XPath settings together with an option to raise the changed event.
        /// </summary>
        /// <param name="value">new settings</param>
        /// <param name="globalEvent">should a changed event be raised?</param>
        public void SetXPathSettings(XPathSettings value, bool globalEvent)
        {
            // Only the same instance counts as unchanged, so an equal but separate XPathSettings
            // object still causes a switch and an event.
            if (_dataType == StepPropertyValueDataType.XPath
                && ReferenceEquals(_xpathSettings, value))
            {
                return;
            }

            _dataType = StepPropertyValueDataType.XPath;

            // The event arguments are built before the fields are overwritten, so they record the
            // state being replaced.
            var ea = new StepPropertyValueEventArgs(StepPropertyValueChangeMode.NewXpath)
            {
                StepPropertyValue = this,
                OldExpression = _expression,
                OldValue = _value,
                OldXPathSettings = _xpathSettings,
                GlobalEvent = globalEvent
            };

            _xpathSettings = value;
            _value = null;
            _expression = null;
            RaisePropertyChanged(nameof(Value));
            RaisePropertyChanged(nameof(Expression));
            RaisePropertyChanged(nameof(ValueRepresentation));
            RaisePropertyChanged(nameof(DataType));

            // The event fires after every property-changed notification, so handlers already see
            // the new state.
            OnValueExpressionChange?.Invoke(this, ea);
        }
        public void SetXPathSettings(string value)
        {
            // Whatever TryParse returns is stored, and the success flag is discarded; going
            // through the setter means a global event is raised.
            XPathSettings =  XPathSettings.TryParse(value, out _);
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public virtual object Value
        {
            get => _value;
            set => SetValue(value, true);
        }

        /// <summary>
        /// Sets the stored value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="globalEvent">
        /// if set to <c>true</c> this change will generate a global event.
        /// </param>
        public void SetValue(object value, bool globalEvent)
        {
            // Null equals null: with _value null and value null both sides give null, and null !=
            // false returns early. With _value 5 and value null, 5.Equals(null) is false, so the
            // change goes ahead.
            if (_dataType == StepPropertyValueDataType.Value && (_value?.Equals(value) ?? value?.Equals(_value)) != false)
            {
                return;
            }

            _dataType = StepPropertyValueDataType.Value;

            // The event arguments capture the current expression and value before they are
            // replaced.
            var ea = new StepPropertyValueEventArgs(StepPropertyValueChangeMode.NewValue)
            {
                StepPropertyValue = this,
                OldExpression = _expression,
                OldValue = _value,
                GlobalEvent = globalEvent
            };

            _xpathSettings = null;
            _value = value;
            _expression = null;
            RaisePropertyChanged(nameof(Expression));
            RaisePropertyChanged(nameof(Value));
            RaisePropertyChanged(nameof(ValueRepresentation));
            RaisePropertyChanged(nameof(DataType));

            OnValueExpressionChange?.Invoke(this, ea);
        }

        /// <summary>
        /// Manually raises the event that would normally be raised when the
        /// value of <see cref="Value"/> is changed.
        /// </summary>
        /// <param name="globalEvent">
        /// Should an event be raised that applies to all step property values?
        /// </param>
        public void NotifyValueChanged(bool globalEvent)
        {
            // Neither the state nor the mode changes here, so the "old" values in the arguments
            // equal the current ones; this lets listeners react to changes made inside a mutable
            // value.
            var ea = new StepPropertyValueEventArgs(StepPropertyValueChangeMode.NewValue)
            {
                StepPropertyValue = this,
                OldExpression = _expression,
                OldValue = _value,
                GlobalEvent = globalEvent
            };

            RaisePropertyChanged(nameof(Expression));
            RaisePropertyChanged(nameof(Value));
            RaisePropertyChanged(nameof(ValueRepresentation));
            RaisePropertyChanged(nameof(DataType));

            OnValueExpressionChange?.Invoke(this, ea);
        }
        /// <summary>
        /// Set only through SetExpression.
        /// </summary>
        public string ScreenShotBase64 { get => _screenShotBase64; }


        /// <summary>
        /// Gets or sets the expression.
        /// </summary>
        public virtual string Expression
        {
            get => _expression;
            set => SetExpression(value, true);
        }

        /// <summary>
        /// A screenshot forces the update even when the expression is unchanged. Any change stores
        /// the given screenshot, so the Expression setter, which passes null, clears a stored one.
        /// </summary>
        public void SetExpression(string value, bool globalEvent, [AllowNull] string screenShotBase64 = null)
        {
            // == on strings compares by content, not by reference.
            if (_dataType == StepPropertyValueDataType.Expression
                && _expression == value && string.IsNullOrEmpty(screenShotBase64))
            {
                return;
            }

            _dataType = StepPropertyValueDataType.Expression;

            var ea = new StepPropertyValueEventArgs(StepPropertyValueChangeMode.NewExpression)
            {
                StepPropertyValue = this,
                OldExpression = _expression,
                OldValue = _value,
                OldXPathSettings = _xpathSettings,
                GlobalEvent = globalEvent
            };

            _xpathSettings = null;
            _expression = value;
            _value = null;
            _screenShotBase64 = screenShotBase64;
            RaisePropertyChanged(nameof(Expression));
            RaisePropertyChanged(nameof(Value));
            RaisePropertyChanged(nameof(XPathSettings));
            RaisePropertyChanged(nameof(ValueRepresentation));
            RaisePropertyChanged(nameof(DataType));

            OnValueExpressionChange?.Invoke(this, ea);
        }


        /// <summary>
        /// ValueRepresentation gets the expression, raw value, or xpath, depending on
        /// which mode the property is in, formatted so that it can be directly compiled
        /// as C#: strings are written as C# string literals, booleans are written as
        /// <c>true</c> or <c>false</c>, and doubles use the invariant format, so 3.14 is
        /// shown as '3.14' rather than '3,14' [de-DE]. Enums are shown by their display
        /// value.
        ///
        /// Setting it sets the expression to the specified text, which will be
        /// interpreted as C# code.
        /// </summary>
        public string ValueRepresentation
        {
            get
            {
                // Empty checks come first, so a null Value or blank expression gives "" and not
                // the text "null".
                if (IsEmpty)
                    return "";

                switch (DataType)
                {
                    case StepPropertyValueDataType.Value:
                    {
                        // Every branch below overwrites this, because IsEmpty already ruled out a
                        // null Value.
                        var valueRepresentation = "null";

                        // The string He said "hi" becomes "He said \"hi\"", including the
                        // surrounding quotes.
                        if (Value is bool b)
                        {
                            valueRepresentation = b ? "true" : "false";
                        }
                        else if(Value is string)
                        {
                            // Written as a C# string literal, its quotes and backslashes escaped.
                            valueRepresentation = Microsoft.CodeAnalysis.CSharp.SymbolDisplay.FormatLiteral((string)Value, true);
                        }
                        else if(Value is double d)
                        {
                            // Other numeric types such as float or decimal fall to the last branch
                            // and use the current culture.
                            valueRepresentation = d.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                        else if (Value is DateTime dateTime)
                        {
                            // DateTime's default value shows as empty; other dates use ToString
                            // with the current culture.
                            if (dateTime == default)
                            {
                                valueRepresentation = string.Empty;
                            }
                            else
                            {
                                valueRepresentation = Value.ToString();
                            }
                        }
                        else if (Value is Enum e)
                        {
                            // The display text comes from EnumHelper.
                            valueRepresentation = EnumHelper.GetDisplayValue(e);
                        }
                        else if (Value is System.Drawing.Rectangle r)
                        {
                            // Rectangle.ToString gives {X=1,Y=2,Width=3,Height=4}, so the result
                            // has the form of an object initializer.
                            valueRepresentation = "new System.Drawing.Rectangle " + r;
                        }
                        else
                        {
                            valueRepresentation = Value.ToString();
                        }

                        return valueRepresentation;
                    }

                    case StepPropertyValueDataType.Expression:
                        return Expression;
                    case StepPropertyValueDataType.XPath:
                        // IsEmpty was false, so XPathSettings is non-null here.
                        return XPathSettings.XPath;
                }

                // Reached only when DataType is null and a value or expression is present.
                return string.Empty;
            }
            set
            {
                // Assigning the text already shown is a no-op: with Value 5, assigning "5" stays
                // in Value mode and does not become an expression.
                if (string.Equals(ValueRepresentation, value))
                    return;

                // The Expression setter switches to Expression mode and fires a global change
                // event.
                Expression = value;

                RaisePropertyChanged(nameof(ValueRepresentation));
            }
        }

        /// <summary>The expression's text, shown as the tooltip of the property's expression editor.</summary>
        public string GetExpressionDisplayValue => Expression;

        /// <summary>
        /// Not serialized, so it is false on every new or deserialized instance until set
        /// internally.
        /// </summary>
        private bool isVisible;
        /// <summary>
        /// Gets a value indicating whether this value is visible.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this value is visible; otherwise, <c>false</c>.
        /// </value>
        public bool IsVisible
        {
            get => isVisible;
            internal set
            {
                if (isVisible == value)
                    return;

                isVisible = value;
                RaisePropertyChanged(nameof(IsVisible));
            }
        }

        public bool IsEmpty
        {
            get
            {
                switch (DataType)
                {
                    case StepPropertyValueDataType.Value:
                        // In Value mode only null counts as empty; 0, false and "" do not.
                        return Value == null;
                    case StepPropertyValueDataType.Expression:
                        // A whitespace-only expression such as "  " counts as empty.
                        return string.IsNullOrWhiteSpace(Expression);
                    case StepPropertyValueDataType.XPath:
                        return XPathSettings?.IsEmpty ?? true;
                }

                // With no mode, the value is empty only when all three stores are unset or empty.
                if (_value == null && string.IsNullOrWhiteSpace(_expression))
                {
                    return XPathSettings?.IsEmpty ?? true;
                }

                return false;
            }
        }

        /// <summary>
        /// Errors can be replaced through the public setter, so this check also handles null.
        /// </summary>
        public bool HaveErrors => Errors?.Any() == true;

        /// <summary>
        /// Gets or sets the errors.
        /// </summary>
        /// <value>The errors.</value>
        public ObservableCollection<string> Errors
        {
            get => _errors;
            set
            {
                if (Equals(Errors, value))
                    return;

                // The setter does not attach HandleErrorsCollectionChanged to the new collection;
                // OnDeserialized does that itself after assigning.
                _errors = value;
                RaisePropertyChanged(nameof(HaveErrors));
                RaisePropertyChanged(nameof(ErrorString));
                RaisePropertyChanged(nameof(Errors));
            }
        }

        public bool HasWarnings => Warnings.Any();

        /// <summary>
        /// Gets the warnings.
        /// </summary>
        /// <value>The warnings.</value>
        public ObservableCollection<string> Warnings
        {
            get => _warnings;
            private set
            {
                if (Equals(Warnings, value))
                    return;

                // As with Errors, the collection-changed handler has to be attached by the caller
                // after replacing the collection.
                _warnings = value;
                RaisePropertyChanged(nameof(HasWarnings));
                RaisePropertyChanged(nameof(WarningsString));
                RaisePropertyChanged(nameof(Warnings));
            }
        }

        public string ErrorString
        {
            get
            {
                // Each message ends with a line break, and no messages give "".
                var sb = new StringBuilder();
                foreach (var s in Errors)
                {
                    sb.AppendLine(s);
                }

                return sb.ToString();
            }
        }

        public string WarningsString
        {
            get
            {
                // Same format as ErrorString: one message per line, and an empty string when there
                // are no warnings.
                var sb = new StringBuilder();
                foreach (var s in Warnings)
                {
                    sb.AppendLine(s);
                }

                return sb.ToString();
            }
        }

        public void Dispose()
        {
            // Only the collections currently assigned are unsubscribed.
            Errors.CollectionChanged -= HandleErrorsCollectionChanged;
            Warnings.CollectionChanged -= HandleWarningsCollectionChanged;
        }

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            // The serializer runs neither constructors nor field initializers, so the collections
            // and their handlers are created here.
            Errors = new ObservableCollection<string>();
            Errors.CollectionChanged += HandleErrorsCollectionChanged;

            Warnings = new ObservableCollection<string>();
            Warnings.CollectionChanged += HandleWarningsCollectionChanged;

            // Older data without a stored mode is inferred in the order Value, XPath, Expression,
            // so a stored value wins even if an expression is also present; if all three are null
            // the mode stays null.
            if (_dataType == null)
            {
                if (Value != null)
                {
                    _dataType = StepPropertyValueDataType.Value;
                }
                else if (XPathSettings != null)
                {
                    _dataType = StepPropertyValueDataType.XPath;
                }
                else if (Expression != null)
                {
                    _dataType = StepPropertyValueDataType.Expression;
                }
            }
        }

        private void HandleErrorsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset in Errors refreshes the two derived error properties.
            RaisePropertyChanged(nameof(HaveErrors));
            RaisePropertyChanged(nameof(ErrorString));
        }

        private void HandleWarningsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged(nameof(HasWarnings));
            RaisePropertyChanged(nameof(WarningsString));
        }
    }
}
