using NLog;
using WWFConverter.UIPathParser.ParsingResult;

namespace WWFConverter.EVVIVIO_Converter
{
    public class ConverterSettings
    {
        public ConverterSettings(AbstractParsingResult parsingResult, ILogger logger, bool addComments, bool addCommentStep)
        {
            ParsingResult = parsingResult;
            Logger = logger;
            AddComments = addComments;
            AddCommentStep = addCommentStep;
        }

        public AbstractParsingResult ParsingResult { get; }

        public ILogger Logger { get; }

        /// <summary>
        /// Whether comment steps describing the source (parameters, arguments, variables) are added.
        /// </summary>
        public bool AddComments { get; }

        /// <summary>
        /// Whether commented-out activities are converted too.
        /// </summary>
        public bool AddCommentStep { get; }
    }
}
