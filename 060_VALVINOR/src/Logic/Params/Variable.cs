/*
 * Holds a named script variable with its description, default-value expression, current value and
 * type, and raises property-change notifications so bound views refresh. Name, Description,
 * DefaultValueExpression and the type's full name are the data-contract members; Value,
 * ContainerGuid and the two error lists are not persisted. Each error list is an observable
 * collection whose changes are relayed as changes of the matching Have...Errors and ...ErrorString
 * properties. For that reason the relay handlers are attached at construction and again after
 * deserialization, and detached by Dispose.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Runtime.Serialization;
using CodeContractor;
using VALVINOR.Core;
using System.Linq;
using System.Text;

namespace VALVINOR.Logic.Params
{
    [DataContract]
    public class Variable : PropertyChangedCatcher, IDisposable, IScriptVariable
    {
        #region fields

        private object _value;
        private string _name;
        private string _description;
        private string _defaultValueExpression;
        /// <summary>
        /// DataContractSerializer creates objects without running constructors or field
        /// initializers, so after a load Type comes only from TypeString.
        /// </summary>
        private Type _type = typeof(object);
        private ObservableCollection<string> _nameErrors = new ObservableCollection<string>();
        private ObservableCollection<string> _defaultValueErrors = new ObservableCollection<string>();
        private string _containerGuid;

        #endregion

        #region constructors
        public Variable()
        {
            Name = "NewVariable";

            NameErrors.CollectionChanged += NameErrors_CollectionChanged;
            DefaultValueErrors.CollectionChanged += DefaultValueErrors_CollectionChanged;

            // Empty strings rather than null, so a new variable's text properties start out empty.
            Description = string.Empty;
            DefaultValueExpression = string.Empty;
        }
        #endregion

        #region properties
        [DataMember]
        public string Name
        {
            get { return _name; }
            set
            {
                // string.Equals treats two nulls as equal, so assigning the current value, null
                // included, raises no notification; the other setters follow the same rule.
                if (string.Equals(_name, value))
                    return;

                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        [DataMember]
        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value))
                    return;

                _description = value;
                RaisePropertyChanged("Description");
            }
        }

        public object Value
        {
            get { return _value; }
            set
            {
                // object.Equals compares boxed values by value, so assigning 5 when the value is
                // already 5 raises nothing and leaves Type untouched.
                if (object.Equals(_value, value))
                    return;

                _value = value;
                RaisePropertyChanged("Value");

                // Type follows the runtime type of each new value; a null value keeps the current type.
                Type = _value?.GetType() ?? Type;
            }
        }

        [DataMember]
        public string DefaultValueExpression
        {
            get { return _defaultValueExpression; }
            set
            {
                if (string.Equals(_defaultValueExpression, value))
                    return;

                _defaultValueExpression = value;
                RaisePropertyChanged("DefaultValueExpression");
            }
        }

        public Type Type
        {
            get { return _type; }
            set
            {
                if (_type == value)
                {
                    return;
                }

                _type = value;

                // TypeRepresentation and TypeString are computed from Type, so they are notified
                // along with it.
                RaisePropertyChanged("TypeRepresentation");
                RaisePropertyChanged("TypeString");
                RaisePropertyChanged("Type");
            }
        }

        public string TypeRepresentation
        {
            get
            {
                return Type.Representation();
            }
        }
        public string ContainerGuid
        {
            get
            {
                return _containerGuid;
            }
            set
            {
                if (string.Equals(_containerGuid, value))
                    return;

                _containerGuid = value;
                RaisePropertyChanged("ContainerGuid");
            }
        }

        public bool HaveNameErrors
        {
            get
            {
                // Null-conditional because the collection is null between deserialization and
                // OnDeserialized; a null list counts as no errors.
                return NameErrors?.Any() ?? false;
            }
        }

        public bool HaveDefaultValueErrors
        {
            get
            {
                return DefaultValueErrors?.Any() ?? false;
            }
        }

        public ObservableCollection<string> NameErrors
        {
            get { return _nameErrors; }
            set
            {
                // ObservableCollection does not override Equals, so this is a reference check:
                // only a different instance raises the notifications.
                if (object.Equals(NameErrors, value))
                    return;

                _nameErrors = value;
                RaisePropertyChanged("HaveNameErrors");
                RaisePropertyChanged("NameErrorString");
                RaisePropertyChanged("NameErrors");
            }
        }

        public ObservableCollection<string> DefaultValueErrors
        {
            get { return _defaultValueErrors; }
            set
            {
                if (object.Equals(DefaultValueErrors, value))
                    return;

                _defaultValueErrors = value;
                RaisePropertyChanged("HaveDefaultValueErrors");
                RaisePropertyChanged("DefaultValueErrorString");
                RaisePropertyChanged("DefaultValueErrors");
            }
        }

        /// <summary>
        /// A private data member that persists Type as its full name, for example "System.Int32"
        /// for int; on load, the setter rebuilds Type through TypeHelper.GetTypeByFullName.
        /// </summary>
        [DataMember]
        private string TypeString
        {
            get
            {
                if (Type == null)
                {
                    return null;
                }

                return Type.FullName;
            }

            set
            {
                // Compared with the name derived from the current Type. On load, Type starts null,
                // so any non-null stored name goes through.
                if (string.Equals(TypeString, value))
                {
                    return;
                }

                if (value == null)
                {
                    Type = null;
                }
                else
                {
                    Type = TypeHelper.GetTypeByFullName(value);
                }

                RaisePropertyChanged("TypeString");
            }
        }

        public string NameErrorString
        {
            get
            {
                // Each error is followed by a line break, so errors "a" and "b" give two lines
                // ending in a newline, and an empty list gives an empty string.
                var errors = new StringBuilder();

                foreach (var item in NameErrors)
                {
                    errors.AppendLine(item);
                }

                return errors.ToString();
            }
        }

        public string DefaultValueErrorString
        {
            get
            {
                var errors = new StringBuilder();

                foreach (var item in DefaultValueErrors)
                {
                    errors.AppendLine(item);
                }

                return errors.ToString();
            }
        }

        #endregion

        #region methods
        /// <summary>
        /// Detaches the relay handlers from the collections currently held, so those collections'
        /// events no longer reference this variable.
        /// </summary>
        public void Dispose()
        {
            NameErrors.CollectionChanged -= NameErrors_CollectionChanged;
            DefaultValueErrors.CollectionChanged -= DefaultValueErrors_CollectionChanged;
        }

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            // The error collections are not data members and come back null after deserialization.
            // Assigning fresh ones through the setters also raises the Have... and ...ErrorString
            // notifications.
            NameErrors = new ObservableCollection<string>();
            DefaultValueErrors = new ObservableCollection<string>();

            NameErrors.CollectionChanged += NameErrors_CollectionChanged;
            DefaultValueErrors.CollectionChanged += DefaultValueErrors_CollectionChanged;
        }

        /// <summary>
        /// Any add, remove, replace, move or reset in the name errors re-notifies HaveNameErrors
        /// and NameErrorString, whose getters recompute from the list.
        /// </summary>
        internal void NameErrors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("HaveNameErrors");
            RaisePropertyChanged("NameErrorString");
        }

        internal void DefaultValueErrors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("HaveDefaultValueErrors");
            RaisePropertyChanged("DefaultValueErrorString");
        }
        #endregion
    }
}
