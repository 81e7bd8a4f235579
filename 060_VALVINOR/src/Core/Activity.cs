using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using VALVINOR.BaseActivities;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using VALVINOR.Engine.ControlActions;
using VALVINOR.Engine.Helper;
using VALVINOR.Enums;
using VALVINOR.Extensions;
using VALVINOR.Helper;
using VALVINOR.Loggers;
using VALVINOR.Resources;

#if NETCOREAPP
using System.Text.Encodings.Web;
using QLicense.Base;
using ActivitiesFeature = EVVIVIO.FeatureFlags.Limitations.Activities; 
#endif

namespace VALVINOR.Core
{
    /// <summary>
    /// An abstract base class for all types of activities provided by the FoReAl system.
    /// </summary>
    public abstract class Activity : ICloneable
    {
        /// <summary>
        /// Approximate number of activities. Method - count file *.cs - VALVINOR.Core.*
        /// </summary>
        public const int ApproximatlyActivityCount = 300;
        
        /// <summary>
        /// A cache for default properties for activities. This is done so that the properties are not computed every time an activity is created.
        /// </summary>
        protected static ConcurrentDictionary<Type, ReadOnlyCollection<Property>> _defaultProperties = new(Environment.ProcessorCount, ApproximatlyActivityCount);

        private bool _allowsExceptionHandling;
        private byte[] _imageData;
        static Activity()
        {
            _ = CodePageEncodings.CP866;
        }

        /// <summary> Execute the Activity </summary>
        /// <param name="optionID">ID of the select option</param>
        public abstract void Execute(int? optionID);

        ///<summary> Gets the name of the activity </summary>
        public string Name { get; private set; }

        ///<summary> Gets the full name of the activity </summary>
        public string FullName { get; private set; }

        ///<summary> Gets the attribute ScreenName of the activity </summary>
        public string ScreenName { get; private set; }

        /// <summary> Gets the attribute Description of the activity </summary>
        public string Description { get; private set; } = "";

        /// <summary> Gets the attribute Path of the activity </summary>
        public string Path { get; private set; } = "";

        /// <summary> Gets the attribute PathIndex of the activity </summary>
        public int[] PathIndex { get; private set; }

        /// <summary> Gets the attribute OptionList of the activity </summary>
        public IReadOnlyList<string> OptionList { get; private set; } = new List<string>().AsReadOnly();

        /// <summary> Gets the attribute Tags of the activity </summary>
        public List<string> Tags { get; private set; }

        /// <summary> Gets if the activity is visible to the user. If true, then the activity can only be used as a child element. </summary>
        public bool NotForUser { get; private set; }

        /// <summary> Gets the attribute Deprecated of the activity. If true, then the activity tagged as deprecated. </summary>
        public bool Deprecated { get; private set; }

        /// <summary> Gets the attribute DefaultOption of the activity </summary>
        public int DefaultOptionIndex { get; private set; }

        /// <summary> Gets the attribute Childs of the activity </summary>
        public Type[] Childs { get; private set; } = new Type[0];

        /// <summary> Gets the attribute Childs of the activity </summary>
        public bool CanHasChilds { get; private set; }

        /// <summary> Gets the attribute IsGptAssisted of the activity </summary>
        public bool IsGptAssisted { get; private set; }

        /// <summary> Gets the activity's AllowedChildren </summary>
        public ReadOnlyCollection<Type> AllowedChildren { get; private set; }

        /// <summary> Gets the activity's AllowedParents </summary>
        public ReadOnlyCollection<Type> AllowedParents { get; private set; }

        /// <summary> Gets the activity's AllowedPrecedingSiblings </summary>
        public ReadOnlyCollection<Type> AllowedPrecedingSiblings { get; private set; }

        /// <summary> Gets the activity's AllowedSubsequentSiblings </summary>
        public ReadOnlyCollection<Type> AllowedSubsequentSiblings { get; private set; }

        /// <summary> Gets the attribute OptionsDescriptions of the activity </summary>
        public IReadOnlyList<string> OptionsDescriptions { get; private set; } = new List<string>().AsReadOnly();

        /// <summary> Gets the attribute Representation of the activity </summary>
        private string _representation { get; set; } = "";

        /// <summary> Gets the attribute Properties of the activity </summary>
        public IReadOnlyList<Property> Properties { get; protected set; } = new List<Property>().AsReadOnly();

        ///<summary> Gets the attribute Icon of the activity </summary>
        public Uri Icon { get; private set; }

        public byte[] ImageData
        {
            get
            {
                return _imageData ?? Images._default;
            }

            private set
            {
                _imageData = value;
            }
        }

        ///<summary> Gets the attribute ImageKind of the activity </summary>
        public ImageKind ImageKind { get; private set; }

        ///<summary> Gets the attribute IsLoop of the activity </summary>
        internal bool IsLoop { get; private set; }

        ///<summary> Gets the attribute IsManager of the activity </summary>
        public bool IsManager { get; private set; }

        /// <summary>
        /// Gets the link to a document describing the activity.
        /// </summary>
        public string PageAdress { get; private set; }

        /// <summary>
        /// Gets the attribute IsDisplayedAsTree of the activity.
        /// If true, then: less padding, childs containers have different background.
        /// </summary>
        public bool IsDisplayedAsTree { get; private set; }

        /// <summary>
        /// Gets the attribute HasObjectsToClose of the activity.
        /// If true, then the activity uses objects that must be closed at the end.
        /// </summary>
        public bool HaveObjectsToClose { get; private set; }

        /// <summary>
        /// Gets the attribute DisallowsHandlingAttribute of the activity.
        /// </summary>
        public bool AllowsExceptionHandling
        {
            get
            {
                return !CanHasChilds && _allowsExceptionHandling;
            }

            private set
            {
                _allowsExceptionHandling = value;
            }
        }

        ///<summary> Gets the attribute CancellationToken of the activity </summary>
        public CancellationToken CancellationToken { get; internal set; }

        /// <summary> Gets the attribute Pause Token of the activity </summary>
        public PauseToken PauseToken { get; internal set; }

        /// <summary> Gets the attribute BranchData, that might be used for IterativelyModificable logic </summary>
        protected internal object BranchData { get; internal set; }

        /// <summary> Gets the attribute Context of the activity </summary>
        protected internal Context Context { get; internal set; }

        /// <summary> Logger for loggin messages to the main application window </summary>
        protected internal EngineLogger Logger { get; internal set; }

        /// <summary>
        /// Gets the SupportedPlatforms
        /// </summary>
        public List<PlatformCompatibilityTypes> SupportedPlatforms { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Activity"/> class.
        /// </summary>
        protected Activity()
        {
            var type = GetType();
            FullName = type.FullName;
            Name = type.Name;
            AllowsExceptionHandling = true;
            PageAdress = "actions-" + type.Namespace.Split('.').Last() + "-" + Name;
            ReadAttr(type);
            ReadProps(type);
        }

        /// <summary>
        /// Gets the representation of the activity
        /// </summary>
        /// <param name="optionID">selected option</param>
        /// <returns>representation</returns>
        public virtual string GetRepresentation(int? optionID)
        {
            return _representation;
        }

        /// <summary>
        /// Gets the next ControlAction of the activity
        /// </summary>
        /// <returns>next ControlAction</returns>
        public virtual ControlAction Next()
        {
            return ControlAction.Default;
        }

        /// <summary>
        /// Pause until task finish or initiate cancellation.
        /// </summary>
        protected void CheckPauseOrCancel()
        {
            PauseToken.WaitWhilePausedAsync().Wait();
            CancellationToken.ThrowIfCancellationRequested();
        }

        private void ReadAttr(Type type)
        {
            bool TryGetCustomAttribute<T>(out T attribute) where T : Attribute
            {
                attribute = (T)Attribute.GetCustomAttribute(type, typeof(T));
                return attribute != null;
            }

            if (TryGetCustomAttribute<IsLoop>(out var isLoop))
            {
                IsLoop = isLoop.Value;
            }

            if (TryGetCustomAttribute<IsManager>(out var isManager))
            {
                IsManager = isManager.Value;
            }

            if (TryGetCustomAttribute<ScreenName>(out var screenName) && screenName.Value is not null)
            {
                ScreenName = screenName.Value;
            }
            else
            {
                ScreenName = Name; 
            }

            if (TryGetCustomAttribute<Description>(out var description))
            {
                Description = description.Value ?? string.Empty;
            }

            if (TryGetCustomAttribute<PathAttribute>(out var path))
            {
                Path = path.Value ?? string.Empty;
            }

            if (TryGetCustomAttribute<PathIndex>(out var pathIndex))
            {
                 PathIndex = pathIndex.Value;
            }

            if (TryGetCustomAttribute<Tags>(out var tags))
            {
                Tags = tags.Value;
            }

            if (TryGetCustomAttribute<IsStepIDChooser>(out var stepIdChooser))
            {
                Path = path?.Value ?? Path;
            }

            if (TryGetCustomAttribute<NotForUser>(out var notForUser))
            {
                NotForUser = notForUser.Value;
            }

            if(TryGetCustomAttribute<Deprecated>(out var deprecated))
            {
                Deprecated = deprecated.Value;
            }

            if (TryGetCustomAttribute<CanHasChilds>(out var canHasChilds))
            {
                CanHasChilds = canHasChilds.Value;
                AllowedChildren = canHasChilds.Types;
            }

            if (TryGetCustomAttribute<OnlyForParents>(out var onlyForParents))
            {
                AllowedParents = onlyForParents.Types;
            }
            
            if (TryGetCustomAttribute<IsGptAssisted>(out var gptAssisted))
            {
                IsGptAssisted = gptAssisted.Value;
            }

            if (TryGetCustomAttribute<AllowedPrecedingSiblingsAttribute>(out var precedingSiblings))
            {
                AllowedPrecedingSiblings = precedingSiblings.Types;
            }

            if (TryGetCustomAttribute<AllowedSubsequentSiblingsAttribute>(out var subsequentSiblings))
            {
                AllowedSubsequentSiblings = subsequentSiblings.Types;
            }
            
            if (TryGetCustomAttribute<OptionList>(out var options))
            {
                var optionList = options.Value;
                if (optionList.Length > 0)
                {
                     OptionList = Array.AsReadOnly(optionList);
                }
            }

            if (TryGetCustomAttribute<DefaultOptionAttribute>(out var defaultOption))
            {
                int i = defaultOption.Value;
                if (i >= 0 && i < OptionList.Count)
                {
                    DefaultOptionIndex = i;
                }
            }

            if (TryGetCustomAttribute<OptionsDescriptions>(out var descriptions))
            {
                var optionsDescriptions = descriptions.Value;
                if (optionsDescriptions.Length != 0)
                {
                    OptionsDescriptions = Array.AsReadOnly(optionsDescriptions);
                }
            }


            if (TryGetCustomAttribute<Childs>(out var childs))
                Childs = childs.Value;

            if (TryGetCustomAttribute<Representation>(out var representation))
                _representation = representation.Value ?? "";

            if (TryGetCustomAttribute<Icon>(out var icon))
                Icon = icon.IconUri;

            if (TryGetCustomAttribute<DisallowExceptionHandlingAttribute>(out var disallowExceptionHandling))
                AllowsExceptionHandling = !disallowExceptionHandling.DisallowsHandling;

            if (TryGetCustomAttribute<ImageAttribute>(out var image))
            {
                ImageData = image.ImageData;
                ImageKind = image.ImageKind;
            }

            if (TryGetCustomAttribute<PageAddress>(out var pageAddress) && !string.IsNullOrWhiteSpace(pageAddress.Value))
                PageAdress = pageAddress.Value;

            if (TryGetCustomAttribute<DisplayAsTreeAttribute>(out var displayAsTree))
                IsDisplayedAsTree = displayAsTree.Value;

            if (TryGetCustomAttribute<PlatformCompatibilityAttribute>(out var platformCompatibility))
                SupportedPlatforms = platformCompatibility.SupportedPlatforms;

            if (TryGetCustomAttribute<HaveObjectsToCloseAttribute>(out var haveObjectsToClose))
                HaveObjectsToClose = haveObjectsToClose.Value;
        }

        internal void Refresh()
        {
            Type type = GetType();
            Activity prototype = ActivityManager.List.Find(c => c.GetType() == type);
            foreach (var property in type.GetProperties())
            {
                if (property.CanRead && property.CanWrite && property.SetMethod.IsPublic && property.GetMethod.IsPublic)
                {
                    var value = property.GetValue(prototype);
                    property.SetValue(this, value);
                }
            }
        }
        
        /// <summary>
        /// Gets reflection properties of activity
        /// </summary>
        /// <param name="type">type of activity</param>
        protected virtual void ReadProps(Type type)
        {
            this.Properties = _defaultProperties.GetOrAdd(type, (t)=> {
                var allProps = t.GetProperties();
                var properties = new List<Property>(allProps.Length);
                foreach (var property in allProps)
                {
                    if (property.CanRead && property.CanWrite && property.SetMethod.IsPublic && property.GetMethod.IsPublic)
                    {
                        properties.Add(new Property(property, property.GetValue(this)));
                    }
                }
                return properties.AsReadOnly();
            });
        }

        /// <summary>
        /// Creates a copy of the activity.
        /// </summary>
        /// <returns>A new instance of Activity.</returns>
        public object Clone()
        {
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Converts a SecureString to System.String.
        /// </summary>
        /// <param name="secureString">SecureString</param>
        /// <returns>String</returns>
        protected string SecureStringToString(SecureString secureString)
        {
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }
    }
}
