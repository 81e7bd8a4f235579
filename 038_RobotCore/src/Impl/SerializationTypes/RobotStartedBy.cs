namespace Robot.Core.Impl.SerializationTypes
{
    /// <summary> Who started the robot; it decides where the project is unpacked and how the input is read. </summary>
    public enum RobotStartedBy
    {
        Agent,
        Runner
    }
}
