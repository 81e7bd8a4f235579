/*
 * Declares the inputs shared by the query and non-query activities: a connection source, the SQL
 * text, a timeout and optional parameters. The two options pick the connection source. Option 0
 * supplies an existing shared connection object. Option 1 supplies a connection string and
 * provider name, from which the subclasses build a temporary connection and dispose of it after
 * running.
 */
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.DataBaseSQL.Core;
using Activities.DataBaseSQL.Properties;

namespace Activities.DataBaseSQL
{
    [LocalizableOptionList(typeof(Resources), nameof(Resources.SqlExecuteBase_Option0), nameof(Resources.SqlExecuteBase_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.SqlExecuteBase_Option0_Description),
        nameof(Resources.SqlExecuteBase_Option1_Description))]
    internal abstract class SqlExecuteBase : SqlBase
    {
        [LocalizableScreenName(nameof(Resources.SqlExecuteBase_InSqlConnection_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SqlExecuteBase_InSqlConnection_Description), typeof(Resources))]
        [IsRequired(true)]
        [Options(0)]
        public DataBaseShareMethodConnection InSqlConnection { get; set; }

        [LocalizableScreenName(nameof(Resources.SqlExecuteBase_DataBaseConnectionString_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SqlExecuteBase_DataBaseConnectionString_Description), typeof(Resources))]
        [IsRequired(true)]
        [Options(1)]
        public string DataBaseConnectionString { get; set; }

        [LocalizableScreenName(nameof(Resources.SqlExecuteBase_ProviderName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SqlExecuteBase_ProviderName_Description), typeof(Resources))]
        [IsRequired(true)]
        [Options(1)]
        public string ProviderName { get; set; }

        [LocalizableScreenName(nameof(Resources.SqlExecuteBase_SqlQuery_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SqlExecuteBase_SqlQuery_Description), typeof(Resources))]
        [IsRequired(true)]
        public string SqlQuery { get; set; }

        /// <summary>
        /// SqlExecuteNonQuery assigns this to CommandTimeout, where ADO.NET treats 0, the default
        /// here, as no limit.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.SqlExecuteBase_Timeout_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SqlExecuteBase_Timeout_Description), typeof(Resources))]
        public int Timeout { get; set; }

        /// <summary>
        /// Optional; when null, no parameters are added. Otherwise the subclasses turn its
        /// ExecutedValues key/value pairs into provider-specific parameters.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.SqlExecuteBase_Params_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SqlExecuteBase_Params_Description), typeof(Resources))]
        public ExpressionArguments Params { get; set; }
    }
}
