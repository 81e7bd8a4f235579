namespace Robot.Core.EventArgs
{
    using System;

    /// <summary> A log line of a running script. </summary>
    public class LogRobotEventArgs : System.EventArgs
    {
        public DateTime DateTime { get; set; }

        public string Level { get; set; }

        public string Message { get; set; }
    }
}
