using Newtonsoft.Json;
using Runner.Core.Contacts.Paths;

namespace Runner.Core.Contacts.Custom
{
    public enum CustomContactMessageType { App, SimpleTextMessage, ComplexMessage, Exception }

    public enum CustomContactContentType { Text, Image, File }

    /// <summary>One piece of content a custom contact sends or receives.</summary>
    public class CustomContactInnerContent
    {
        public CustomContactContentType CustomContactContentType { get; set; }
        public byte[] ContentData { get; set; }
    }

    /// <summary>A message the user sent to a custom contact.</summary>
    public class CustomContactInputData
    {
        public CustomContactInputData(Guid guid, string content, CustomContactMessageType messageType)
        {
            CustomContactGuid = guid;
            OriginalUserMessage = content;
            MessageType = messageType;
        }

        public Guid CustomContactGuid { get; set; }
        public string OriginalUserMessage { get; set; }
        public CustomContactMessageType MessageType { get; set; }
        public List<CustomContactInnerContent> AllContent { get; set; } = new();
    }

    /// <summary>A message a custom contact sends to its chat.</summary>
    public class CustomContactOutputData
    {
        public Guid CustomContactGuid { get; set; }
        public string TextMessage { get; set; }
        public string From { get; set; }
        public CustomContactMessageType MessageType { get; set; } = CustomContactMessageType.SimpleTextMessage;
        public List<CustomContactInnerContent> AllContent { get; set; } = new();
    }

    /// <summary>What the Runner keeps of a custom contact between starts.</summary>
    public class CustomContactInitData
    {
        public string StoredUniqueObjectName { get; set; }
        public bool HasUnreadMessagses { get; set; }
        public int UnreadMessagesCount { get; set; }
        public DateTime LastMessageDateTime { get; set; }
    }

    /// <summary>What a custom contact may know of the Runner: the Master it is connected to.</summary>
    public class CustomContactEnvironmentData
    {
        private static readonly CustomContactEnvironmentData Instance = new();

        public static CustomContactEnvironmentData GetInstance() => Instance;

        public object Owner { get; set; }
        public bool IsConnectedToMaster { get; set; }
        public string? MasterAddress { get; set; }
        public string? MasterUsername { get; set; }
    }

    /// <summary>
    /// A chat bot loaded from an assembly of the CustomContacts folder.
    /// </summary>
    public abstract class CustomContact : ContactBase
    {
        protected CustomContact()
        {
            HistoryLoadingInfo = new HistoryLoadingInfo();
            Paths = new CustomContactPaths();
        }

        public event EventHandler<CustomContactOutputData> OnCustomContactMessageSent;
        public event EventHandler<CustomContactInputData> OnUserMessageSent;

        [JsonIgnore] public string LibName { get; set; }
        [JsonIgnore] public string ClassName { get; set; }
        [JsonIgnore] public string? From { get; set; }
        [JsonIgnore] public string? SelectedContactRepresentation { get; set; }
        [JsonIgnore] public List<string>? HelloMessages { get; set; }
        [JsonIgnore] public CustomContactEnvironmentData EnvironmentData { get; private set; }

        /// <summary>A unique name; the contact's folder is named after it.</summary>
        public virtual string StoredUniqueObjectName => $"{LibName}.{ClassName}";

        public new void BuildPaths() => ((CustomContactPaths)Paths).BuildPaths(StoredUniqueObjectName);

        public void SetInitData(CustomContactInitData data)
        {
            HasUnreadMessages = data.HasUnreadMessagses;
            UnreadMessagesCount = data.UnreadMessagesCount;
            LastMessageDateTime = data.LastMessageDateTime;
        }

        public void FillEnvironmentData(object sender, CustomContactEnvironmentData data)
        {
            EnvironmentData = data;
        }

        public abstract void Init();

        public abstract Task Execute(CustomContactInputData data);

        protected void SendMessage(CustomContactOutputData data)
        {
            data.CustomContactGuid = Guid;
            OnCustomContactMessageSent?.Invoke(this, data);
        }

        protected void SendUserMessage(CustomContactInputData data) => OnUserMessageSent?.Invoke(this, data);
    }
}
