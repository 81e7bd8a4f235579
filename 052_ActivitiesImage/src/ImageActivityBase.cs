using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Extensions;
using Splat;

namespace Activities.Image
{
    /// <summary>
    /// ImageActivityBase
    /// </summary>
    [LocalizablePath(nameof(Activities.Image.Properties.Resources.ImageActivityBase_Path), typeof(Activities.Image.Properties.Resources))]
    public abstract class ImageActivityBase : Activity
    {
        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected ImageActivityBase()
        {
        }

        #endregion
    }
}
