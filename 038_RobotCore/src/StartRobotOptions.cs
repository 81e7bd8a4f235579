/*
 * Holds the inputs for StartAsync; the script path and name are required at creation, while the
 * other values may be omitted.
 */
namespace Robot.Core
{
    using Robot.Core.Impl.SerializationTypes;

    public class StartRobotOptions
    {
        public required string PathToScript { get; init; }

        public required string ScriptName { get; init; }

        public string? Parameters { get; init; }

        public bool IsDetailLog { get; init; }

        public RobotStartedBy RobotStartedBy { get; init; }
    }
}
