using VALVINOR.Core;
using VALVINOR.Core.Attributes;


namespace Activities.ML.GPT.Embeddings
{
    /// <summary>
    /// General Activities for interctions with with embeddings for gpt. 
    /// </summary>
    [ImageAttribute(typeof(BaseGPTActivityWithEngine), "Activities.ML.GPT.Icons.Vector.png")]
    [LocalizablePath(nameof(Activities.ML.GPT.Properties.Resources.BaseEmbeddingActivity_Path), typeof(Properties.Resources))]
    public abstract class BaseEmbeddingActivity : Activity
    {
        /// <summary>
        /// Derived activities pick up the icon and the localized Embeddings toolbox path from the
        /// attributes on this abstract base.
        /// </summary>
        protected BaseEmbeddingActivity() : base()
        {

        }

    }
}
