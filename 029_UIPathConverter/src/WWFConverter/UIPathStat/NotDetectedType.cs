namespace WWFConverter.UIPathStat
{
    /// <summary>
    /// A XAML type name that could not be resolved, and the type the user picks to replace it
    /// (object until then).
    /// </summary>
    public class NotDetectedType
    {
        public string ClassName { get; set; }

        public Type Type { get; set; } = typeof(object);
    }
}
