using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace Activities.ML.GPT
{
    /// <summary>
    /// Base class for vector database activities.
    /// </summary>
    [Image(typeof(BaseGPTActivityWithEngine),"Activities.ML.GPT.Icons.VectorDB.png")]
    [LocalizablePath("BaseVectorDBActivity_Path", typeof(Properties.Resources))]
    [PlatformCompatibility(PlatformCompatibilityTypes.Unattended, PlatformCompatibilityTypes.Studio)]
    public abstract class BaseVectorDBActivity : Activity
    {
    }
}
