using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using VALVINOR.Logic;

namespace VALVINOR.Core
{
    /// <summary>
    /// A list of named expression arguments (e.g. SQL parameters). The engine evaluates each
    /// expression and stores the results in <see cref="ExecutedValues"/> by argument name.
    /// </summary>
    [CollectionDataContract(ItemName = "Argument")]
    public class ExpressionArguments : ObservableCollection<ArgumentItem>, IScriptExpressionContainer
    {
        public ExpressionArguments()
        {
        }

        public ExpressionArguments(IEnumerable<ArgumentItem> arguments) : base(arguments)
        {
        }

        public IEnumerable<IScriptExpression> Expressions => this;

        /// <summary> Values of the evaluated expressions; empty until the engine has evaluated them. </summary>
        [IgnoreDataMember]
        public Dictionary<string, object> ExecutedValues { get; set; } = new Dictionary<string, object>();
    }
}
