/*
 * Opens a 1C connection from a connection string, login and password and publishes it as the
 * Connection output for later steps, optionally bounding the open with a time limit in seconds.
 * Execute blocks on StartActionAsync, which runs StartExecuting either inline when Timeout is zero
 * or on a worker task raced against a delay. Whichever of the two finishes first decides between
 * returning normally and throwing TimeoutException.
 */
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Interfaces;
using VALVINOR.Core;
using Activities._1C.Properties;

namespace Activities._1C;

[LocalizableScreenName("CreateConnection1C_ScreenName", typeof(Resources))]
[LocalizableRepresentation(
    "CreateConnection1C_Representation",
    typeof(Resources)
)]
[LocalizableDescription("CreateConnection1C_Description", typeof(Resources))]
[HaveObjectsToCloseAttribute(true)]
[PathIndex(260, 10)]
public class CreateConnection1C : Activity1CBase
{
    [LocalizableScreenName("Activity1CExecutionBase_ConnectionString_ScreenName", typeof(Resources))]
    [LocalizableDescription("Activity1CExecutionBase_ConnectionString_Description", typeof(Resources))]
    [IsRequired(true)]
    public string ConnectionString { get; set; }
    
    [LocalizableScreenName("Activity1CExecutionBase_Visibility_ScreenName", typeof(Resources))]
    [LocalizableDescription("Activity1CExecutionBase_Visibility_Description", typeof(Resources))]
    public bool Visibility { get; set; }
    
    [LocalizableScreenName("Activity1CExecutionBase_Login_ScreenName", typeof(Resources))]
    [LocalizableDescription("Activity1CExecutionBase_Login_Description", typeof(Resources))]
    public string Login { get; set; }
    
    [LocalizableScreenName("Activity1CExecutionBase_Password_ScreenName", typeof(Resources))]
    [LocalizableDescription("Activity1CExecutionBase_Password_Description", typeof(Resources))]
    public string Password { get; set; }
    
    [LocalizableScreenName("CreateConnection_Timeout_ScreenName", typeof(Resources))]
    [LocalizableDescription("CreateConnection_Timeout_Description", typeof(Resources))]
    public int Timeout { get; set; }
    
    [LocalizableScreenName("Activity1CExecutionBase_Connection_ScreenName", typeof(Resources))]
    [LocalizableDescription("Activity1CExecutionBase_Connection_Description", typeof(Resources))]
    [IsClosableAfterWork(true)]
    [IsOut(true, false)]
    public Connection1C Connection { get; set; }
    
    public override void Execute(int? optionID)
    {
        // Wait blocks the step until the race ends, so failures, including the TimeoutException,
        // surface wrapped in an AggregateException.
        StartActionAsync(StartExecuting, TimeSpan.FromSeconds(Timeout)).Wait();
    }

    private void StartExecuting()
    {
        string connectionString = Connection1C.CreateConnectionString(ConnectionString, Login, Password);
        // Connection is assigned only after the constructor returns, so a failed open leaves it
        // unset.
        Connection = new Connection1C(connectionString, Visibility);
    }
    
    private async Task StartActionAsync(Action action, TimeSpan timeout)
    {
        // A Timeout of 0 means no limit: the action runs on the calling thread with no timer and
        // no cancellation token.
        if (timeout == TimeSpan.Zero)
        {
            action();
            return;
        }

        var actionTask = Task.Run(action, CancellationToken);

        // With Timeout 30 the action races a 30-second delay, and both tasks observe the step's
        // CancellationToken.
        var resultTask = await Task.WhenAny(actionTask, Task.Delay(timeout, CancellationToken));
        // Awaiting the winner rethrows an exception from the action, or a cancellation from either
        // task, before the timeout check below.
        await resultTask;
        // Only when the delay finished first is the step reported as timed out.
        if (resultTask != actionTask)
            throw new TimeoutException(Resources.Operation_Timeout);    
    }
}
