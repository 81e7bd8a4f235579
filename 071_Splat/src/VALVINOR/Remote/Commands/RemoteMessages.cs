using System;
using System.Runtime.Serialization;
using VALVINOR.Core;

namespace VALVINOR.Remote.Commands
{
    /// <summary>
    /// One frame of the remote protocol; MessageVersion is the format the sender writes.
    /// </summary>
    [DataContract]
    public abstract class RemoteMessage
    {
        [DataMember]
        public Version MessageVersion { get; set; }
    }

    /// <summary>
    /// Asks the remote side to execute an activity with the option chosen.
    /// </summary>
    [DataContract]
    public sealed class ExecuteActivityRequest : RemoteMessage
    {
        [DataMember]
        public Activity Activity { get; set; }

        [DataMember]
        public int? SelectedOption { get; set; }
    }

    /// <summary>
    /// The executed activity with its out values.
    /// </summary>
    [DataContract]
    public sealed class ExecuteActivityResponse : RemoteMessage
    {
        [DataMember]
        public Activity Activity { get; set; }
    }

    /// <summary>
    /// The request failed on the remote side.
    /// </summary>
    [DataContract]
    public sealed class RemoteErrorResponse : RemoteMessage
    {
        [DataMember]
        public string Message { get; set; }
    }

    /// <summary>
    /// Asks the remote side for its protocol version.
    /// </summary>
    [DataContract]
    public sealed class HandshakeRequest : RemoteMessage
    {
        [DataMember]
        public Version ClientVersion { get; set; }
    }

    [DataContract]
    public sealed class HandshakeResponse : RemoteMessage
    {
        [DataMember]
        public Version ServerVersion { get; set; }
    }

    /// <summary>
    /// Sent by a remote side of version 1.3 or later while a request is running, to show it is alive.
    /// </summary>
    [DataContract]
    public sealed class PingMessage : RemoteMessage
    {
    }
}
