/*
 * Runs a 1C query and stores the returned rows as a DataTable in the Result output. Option 0
 * builds a temporary connection from the inherited connection string, login, password and
 * visibility settings and closes it afterwards. Any other option reuses the Connection supplied to
 * the step and leaves it open. GetRepresentation returns a matching text for each of those two
 * cases.
 */
using System.Collections.Generic;
using System.Data;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Interfaces;
using VALVINOR.Core;
using Activities._1C.Properties;

namespace Activities._1C;

[LocalizableScreenName("ExecuteQuery_ScreenName", typeof(Resources))]
[LocalizableDescription("ExecuteQuery_Description", typeof(Resources))]
[PathIndex(260, 30)]
public class ExecuteQuery : Activity1CExecutionBase
{
    [LocalizableScreenName("ExecuteQuery_QueryString_ScreenName", typeof(Resources))]
    [LocalizableDescription("ExecuteQuery_QueryString_Description", typeof(Resources))]
    [IsRequired(true)]
    public string QueryString { get; set; }
    
    [LocalizableScreenName("ExecuteQuery_QueryProperties_ScreenName", typeof(Resources))]
    [LocalizableDescription("ExecuteQuery_QueryProperties_Description", typeof(Resources))]
    public ExpressionArguments QueryProperties { get; set; }
    
    /// <summary>
    /// Replaced on each run, and set only when the query returns without throwing.
    /// </summary>
    [LocalizableScreenName("ExecuteQuery_Result_ScreenName", typeof(Resources))]
    [LocalizableDescription("ExecuteQuery_Result_Description", typeof(Resources))]
    [IsOut(true, false)]
    public DataTable Result { get; set; }

    public override void Execute(int? optionID)
    {
        Connection1C connection;
        // A null optionID is not equal to 0, so it takes the branch that uses the existing
        // Connection.
        if (optionID == 0)
            connection = new Connection1C(Connection1C.CreateConnectionString(ConnectionString, Login, Password),
                Visibility);
        else
            connection = Connection;

        try
        {
            // Checked after connecting; a temporary connection is still closed below.
            CheckPauseOrCancel();
            // With no parameters configured, null is passed instead.
            Result = connection.ExecuteQuery(QueryString, QueryProperties?.ExecutedValues);
        }
        finally
        {
            // Only a connection opened by this step is closed, whether or not the query threw.
            if (optionID == 0) 
                connection.CloseConnection();
        }
    }

    public override string GetRepresentation(int? optionID)
    {
        // This uses the same test as Execute, so the text matches the connection mode actually
        // used, and null falls through to the option 1 text.
        if (optionID == 0)
            return Resources.ExecuteQuery_Representation_Option0;
        
        return Resources.ExecuteQuery_Representation_Option1;
    }
}
