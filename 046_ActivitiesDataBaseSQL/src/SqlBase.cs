/*
 * Abstract base for the database activities here; it adds no members and gives them a shared
 * localized path and database icon through its attributes.
 */
using VALVINOR.Core;
using Activities.DataBaseSQL.Properties;
using VALVINOR.Core.Attributes;

namespace Activities.DataBaseSQL
{
    [LocalizablePath(nameof(Resources.SqlExecuteBase_Path), typeof(Resources))]
    [Image(typeof(SqlBase), "Activities.DataBaseSQL.Icons.database.png")]
    public abstract class SqlBase : Activity
    {
    }
}
