using System;
using System.Reflection;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace VALVINOR.Core
{
    /// <summary>
    /// A public read/write property of an activity as the step editor and the engine see it: its
    /// attributes read once, and the value a new activity has as default.
    /// </summary>
    public partial class Property
    {
        public Property(PropertyInfo propertyInfo) : this(propertyInfo, null) { }

        public Property(PropertyInfo propertyInfo, object defaultValue)
        {
            PropertyInfo = propertyInfo ?? throw new ArgumentNullException(nameof(propertyInfo));
            DefaultValue = defaultValue;
            Name = propertyInfo.Name;
            Type = propertyInfo.PropertyType;

            ScreenName = propertyInfo.GetCustomAttribute<ScreenName>()?.Value ?? Name;
            Description = propertyInfo.GetCustomAttribute<Description>()?.Value ?? string.Empty;

            IsOut = propertyInfo.GetCustomAttribute<IsOut>() != null;
            IsRequired = propertyInfo.GetCustomAttribute<IsRequired>()?.Value ?? false;
            Options = propertyInfo.GetCustomAttribute<Options>()?.Value ?? Array.Empty<int>();
            IsGoToTargetSelector = propertyInfo.GetCustomAttribute<IsGoToTargetSelector>() != null;

            var filePathChooser = propertyInfo.GetCustomAttribute<IsFilePathChooser>();
            IsFilePathChooser = filePathChooser != null;
            FilePathChooserFileType = filePathChooser?.FileType ?? default;
            FilePathChooserFileExtensions = filePathChooser?.Extensions ?? Array.Empty<string>();
            IsDateTimeChooser = propertyInfo.GetCustomAttribute<IsDateTimeChooser>()?.Value ?? false;
            IsImageChooser = propertyInfo.GetCustomAttribute<IsImageChooser>()?.Value ?? false;
            IsLinkSelector = propertyInfo.GetCustomAttribute<IsLinkSelector>()?.Value ?? false;
            IsMultipleEnumOptionsPicker = propertyInfo.GetCustomAttribute<IsMultipleEnumOptionsPicker>()?.Value ?? false;
        }

        public PropertyInfo PropertyInfo { get; }

        public string Name { get; }

        public string ScreenName { get; }

        public string Description { get; }

        public Type Type { get; }

        public string TypeRepresentation => Type.Representation();

        /// <summary> Input property: its value goes into the activity before it runs. </summary>
        public bool IsIn => !IsOut;

        /// <summary> Output property: after the activity ran its value goes to the variable the step names. </summary>
        public bool IsOut { get; }

        public bool IsRequired { get; }

        /// <summary> The execution options that show this property; empty means all. </summary>
        public int[] Options { get; }

        public bool IsGoToTargetSelector { get; }

        /// <summary> The step editor offers a file (or folder) dialog of this kind. </summary>
        public bool IsFilePathChooser { get; }

        public FileType FilePathChooserFileType { get; }

        public string[] FilePathChooserFileExtensions { get; }

        public bool IsDateTimeChooser { get; }

        public bool IsImageChooser { get; }

        public bool IsLinkSelector { get; }

        public bool IsMultipleEnumOptionsPicker { get; }

        public object DefaultValue { get; }

        /// <summary> Default expression text; activities declare none, so a value is the default. </summary>
        public string DefaultExpression => null;

        public override string ToString() => Name;
    }
}
