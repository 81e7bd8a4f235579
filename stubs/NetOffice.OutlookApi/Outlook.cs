// Stands in for Outlook as NetOffice drives it (Application, NameSpace, Account, MailItem, Attachment,
// MAPIFolder, Store, Category). Outlook is a host program with a mail profile; here every Application
// shares one in-memory profile: one account, one store with its default folders and colour
// categories. Save puts an item into Drafts, Send moves it to Sent Items (no mail leaves the machine),
// Delete moves it to Deleted Items.
using System.Runtime.InteropServices;
using NetOffice.OutlookApi.Enums;

namespace NetOffice.OutlookApi
{
    public class Application
    {
        private static readonly _NameSpace Profile = new();

        public _NameSpace Session => Profile;

        public object CreateItem(OlItemType ItemType) => new MailItem { Parent = Profile.GetDefaultFolder(OlDefaultFolders.olFolderDrafts) };
    }

    public class _NameSpace
    {
        private readonly Store _store = new();

        public IEnumerable<Account> Accounts { get; } = new[] { new Account { DisplayName = "outlook@localhost", SmtpAddress = "outlook@localhost" } };

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) => _store.Folders[FolderType];
    }

    public class Account
    {
        public string DisplayName { get; init; }
        public string SmtpAddress { get; init; }
    }

    public class Store
    {
        internal Store() => Folders = Enum.GetValues<OlDefaultFolders>().ToDictionary(f => f, f => new MAPIFolder(this));

        internal Dictionary<OlDefaultFolders, MAPIFolder> Folders { get; }

        /// <summary> Outlook's six default colour categories. </summary>
        public Categories Categories { get; } = new()
        {
            { "Red category", OlCategoryColor.olCategoryColorRed }, { "Orange category", OlCategoryColor.olCategoryColorOrange },
            { "Yellow category", OlCategoryColor.olCategoryColorYellow }, { "Green category", OlCategoryColor.olCategoryColorGreen },
            { "Blue category", OlCategoryColor.olCategoryColorBlue }, { "Purple category", OlCategoryColor.olCategoryColorPurple },
        };
    }

    public class Categories : List<Category>
    {
        public Category Add(string Name, object Color)
        {
            var category = new Category { Name = Name, Color = (OlCategoryColor)Convert.ToInt32(Color) };
            Add(category);
            return category;
        }
    }

    public class Category
    {
        public string Name { get; init; }
        public OlCategoryColor Color { get; init; }
    }

    public class MAPIFolder
    {
        internal MAPIFolder(Store store) => Store = store;

        public Store Store { get; }

        /// <summary> The folder's items, 1-based as in Outlook. </summary>
        public Items Items { get; } = new();
    }

    public class Items : List<object>
    {
        public new object this[int index] => base[index - 1];
    }

    public class MailItem
    {
        public string Subject { get; set; }
        public string Body { get; set; } = string.Empty;
        public string HTMLBody { get; set; } = string.Empty;
        public string To { get; set; }
        public string CC { get; set; }
        public string BCC { get; set; }
        public string Categories { get; set; }
        public Account SendUsingAccount { get; set; }
        public bool OriginatorDeliveryReportRequested { get; set; }
        public Attachments Attachments { get; private set; } = new();
        public object Parent { get; internal set; }

        /// <summary> A copy saved in the same folder. </summary>
        public object Copy()
        {
            var copy = (MailItem)MemberwiseClone();
            copy.Attachments = new Attachments(Attachments);
            (Parent as MAPIFolder)?.Items.Add(copy);
            return copy;
        }

        public MailItem Forward() => new()
        {
            Subject = "FW: " + Subject, Body = Body, HTMLBody = HTMLBody, Attachments = new Attachments(Attachments),
            Parent = Folder(OlDefaultFolders.olFolderDrafts),
        };

        public void Save()
        {
            if (Parent is MAPIFolder folder && !folder.Items.Contains(this))
                folder.Items.Add(this);
        }

        public void Send()
        {
            if (string.IsNullOrWhiteSpace(To) && string.IsNullOrWhiteSpace(CC) && string.IsNullOrWhiteSpace(BCC))
                throw new COMException("There must be at least one name or contact group in the To, Cc, or Bcc box.", unchecked((int)0x80004005));
            MoveTo(OlDefaultFolders.olFolderSentMail);
        }

        public void Delete() => MoveTo(OlDefaultFolders.olFolderDeletedItems);

        private MAPIFolder Folder(OlDefaultFolders folder) => ((MAPIFolder)Parent).Store.Folders[folder];

        private void MoveTo(OlDefaultFolders target)
        {
            var folder = Folder(target);
            (Parent as MAPIFolder)?.Items.Remove(this);
            folder.Items.Add(this);
            Parent = folder;
        }
    }

    public class Attachments : List<Attachment>
    {
        public Attachments() { }
        internal Attachments(IEnumerable<Attachment> attachments)
        {
            foreach (var attachment in attachments)
                base.Add(new Attachment(this, attachment.PathName));
        }

        public Attachment Add(object Source)
        {
            var path = Source.ToString();
            if (!File.Exists(path))
                throw new COMException("Cannot find this file. Verify the path and file name are correct.", unchecked((int)0x80070002));
            var attachment = new Attachment(this, path);
            base.Add(attachment);
            return attachment;
        }
    }

    public class Attachment
    {
        private readonly Attachments _owner;

        internal Attachment(Attachments owner, string path)
        {
            _owner = owner;
            PathName = path;
        }

        public string PathName { get; }
        public string FileName => Path.GetFileName(PathName);

        /// <summary> Files added with Attachments.Add carry no attachment flags (4 would mark an inline image). </summary>
        public PropertyAccessor PropertyAccessor { get; } = new();

        public void Delete() => _owner.Remove(this);
    }

    public class PropertyAccessor
    {
        private const string AttachFlags = "http://schemas.microsoft.com/mapi/proptag/0x37140003";

        public object GetProperty(string SchemaName) => SchemaName == AttachFlags ? 0
            : throw new COMException($"The property \"{SchemaName}\" is unknown or cannot be found.", unchecked((int)0x8004010F));
    }
}

namespace NetOffice.OutlookApi.Enums
{
    public enum OlItemType { olMailItem = 0 }

    public enum OlDefaultFolders { olFolderDeletedItems = 3, olFolderSentMail = 5, olFolderDrafts = 16 }

    public enum OlCategoryColor
    {
        olCategoryColorNone = 0, olCategoryColorRed = 1, olCategoryColorOrange = 2, olCategoryColorPeach = 3, olCategoryColorYellow = 4,
        olCategoryColorGreen = 5, olCategoryColorTeal = 6, olCategoryColorOlive = 7, olCategoryColorBlue = 8, olCategoryColorPurple = 9,
        olCategoryColorMaroon = 10, olCategoryColorSteel = 11, olCategoryColorDarkSteel = 12, olCategoryColorGray = 13,
        olCategoryColorDarkGray = 14, olCategoryColorBlack = 15, olCategoryColorDarkRed = 16, olCategoryColorDarkOrange = 17,
        olCategoryColorDarkPeach = 18, olCategoryColorDarkYellow = 19, olCategoryColorDarkGreen = 20, olCategoryColorDarkTeal = 21,
        olCategoryColorDarkOlive = 22, olCategoryColorDarkBlue = 23, olCategoryColorDarkPurple = 24, olCategoryColorDarkMaroon = 25,
    }
}
