using NLog;
using UIPathConverter.UIPathStructure.Enums;

namespace WWFConverter.UIPathParser
{
    /// <summary>
    /// Options of one parse. ExpressionLanguage is replaced by the one a project descriptor names.
    /// </summary>
    public class UIPathParsingSettings
    {
        public UIPathParsingSettings(ILogger logger, ExpressionLanguage expressionLanguage, bool addCommentStep)
        {
            Logger = logger;
            ExpressionLanguage = expressionLanguage;
            AddCommentStep = addCommentStep;
        }

        public ILogger Logger { get; }

        public ExpressionLanguage ExpressionLanguage { get; set; }

        /// <summary>
        /// Whether commented-out activities count as steps in the statistics.
        /// </summary>
        public bool AddCommentStep { get; }
    }
}
