using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities._1C.Properties;

namespace Activities._1C;

/// <summary>
/// Common base for the 1C steps, giving them their menu path.
/// </summary>
[LocalizablePath("Activity1CBase_Path", typeof(Resources))]
public abstract class Activity1CBase : Activity
{
}
