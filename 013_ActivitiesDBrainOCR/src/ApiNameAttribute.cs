namespace Activities.DBrainOCR;

/// <summary>
/// The code a document kind is sent to the DBrain service as.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public sealed class ApiNameAttribute : Attribute
{
    public string Name { get; }

    public ApiNameAttribute(string name) => Name = name;
}
