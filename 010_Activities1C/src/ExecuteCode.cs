using VALVINOR.Core.Attributes;
using VALVINOR.Core.Interfaces;
using VALVINOR.Core;
using Activities._1C.Properties;

namespace Activities._1C;

[LocalizableScreenName("ExecuteCode_ScreenName", typeof(Resources))]
[LocalizableDescription("ExecuteCode_Description", typeof(Resources))]
[PathIndex(260, 20)]
public class ExecuteCode : Activity1CExecutionBase
{
    [LocalizableScreenName("ExecuteCode_Code1C_ScreenName", typeof(Resources))]
    [LocalizableDescription("ExecuteCode_Code1C_Description", typeof(Resources))]
    [IsRequired(true)]
    public string Code1C { get; set; }

    public override void Execute(int? optionID)
    {
        Connection1C connection;
        // Option 0 opens a temporary connection from the step's own credentials; any other option
        // uses the Connection passed in.
        if (optionID == 0)
            connection = new Connection1C(Connection1C.CreateConnectionString(ConnectionString, Login, Password),
                Visibility);
        else
            connection = Connection;

        try
        {
            // Pause or cancel is honoured before the code runs; a temporary connection already
            // opened is still closed on cancel.
            CheckPauseOrCancel();
            connection.ExecuteCode(Code1C);
        }
        finally
        {
            // The connection is closed only if this step opened it; a passed-in connection stays open,
            // and the close also runs when an exception is raised.
            if (optionID == 0)
                connection.CloseConnection();
        }
    }

    public override string GetRepresentation(int? optionID)
    {
        if (optionID == 0)
            return Resources.ExecuteCode_Representation_Option0;
        
        return Resources.ExecuteCode_Representation_Option1;
    }
}
