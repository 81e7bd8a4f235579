/*
 * Builds an NLog configuration as an object graph in memory and writes it to disk as XML with
 * XmlSerializer. CreateFile runs three steps in a fixed order: it replaces the static _nlog with a
 * fresh root, SetInfo fills it with one file target and one logging rule, and SaveFile serializes
 * it to the given path. SetInfo and SaveFile only work on the _nlog that CreateFile has just set,
 * so they must not run on their own. The classes after CreateNLogFile mirror the XML layout: the
 * root holds targets and rules, and each of those holds one child whose properties become XML
 * attributes.
 */
using System.ComponentModel;
using System.Xml.Serialization;
// ReSharper disable All

namespace ChromeMessagingHost.CreateNlogConfig
{
    internal static class CreateNLogFile
    {
        /// <summary>
        /// Кастомная разметка Nlog
        /// </summary>
        private static Nlog _nlog = null!;

        /// <summary>
        /// Создает файл
        /// </summary>
        /// <param name="path">Путь по которому будет создан файл</param>
        public static void CreateFile(string path)
        {
            // A new root on each call means nothing from an earlier call is carried into this
            // file.
            _nlog = new Nlog();
            // SetInfo has to run before SaveFile. Otherwise the root is saved with null Targets
            // and Rules, and XmlSerializer leaves those elements out.
            SetInfo();
            SaveFile(path);
        }

        /// <summary>
        /// Задает необходимую информацию
        /// </summary>
        private static void SetInfo()
        {
            // The file name contains the current date, so a new log file is started each day in
            // the process directory. Each line holds the long date, the logger name, the message
            // and, if there is one, the exception's ToString text.
            NlogTargetsTarget target = new NlogTargetsTarget
            {
                FileName = "${processdir}/Log ${date:format=dd.MM.yyyy}.txt",
                ConcurrentWrites = true,
                KeepFileOpen = true,
                Layout = "${longdate} ${logger} ${message}${exception:format=ToString}",
                Name = "logfile"
            };

            // "*" matches every logger at Info level and above. WriteTo must equal the target's
            // Name "logfile", or the rule points at no target.
            NlogRulesLogger logger = new NlogRulesLogger
            {
                Name = "*",
                Minlevel = "Info",
                WriteTo = "logfile"
            };

            // Only one target and one rule can be held, because NlogTargets and NlogRules each
            // have a single child property.
            _nlog.Targets = new NlogTargets { Target = target };

            _nlog.Rules = new NlogRules { Logger = logger };
        }

        /// <summary>
        /// Сохраняет файл
        /// </summary>
        private static void SaveFile(string path)
        {
            // The serializer takes the element namespaces from the attributes on Nlog and its
            // child classes.
            XmlSerializer ser = new XmlSerializer(typeof(Nlog));
            // FileMode.Create overwrites any file already at the path. The using block closes the
            // stream after Serialize returns or throws.
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                ser.Serialize(fs, _nlog);
            }
        }
    }

    /// <summary>
    /// The root element is named after the class and sits in the NLog schema namespace, and that
    /// namespace is repeated on every child type.
    /// </summary>
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.nlog-project.org/schemas/NLog.xsd")]
    [XmlRootAttribute(Namespace = "http://www.nlog-project.org/schemas/NLog.xsd", IsNullable = false)]
    public class Nlog
    {

        private NlogTargets targetsField = null!;

        private NlogRules rulesField = null!;

        /// <remarks/>
        public NlogTargets Targets
        {
            get
            {
                return this.targetsField;
            }
            set
            {
                this.targetsField = value;
            }
        }

        /// <remarks/>
        public NlogRules Rules
        {
            get
            {
                return this.rulesField;
            }
            set
            {
                this.rulesField = value;
            }
        }

    }

    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.nlog-project.org/schemas/NLog.xsd")]
    public class NlogTargets
    {

        private NlogTargetsTarget targetField = null!;

        /// <remarks/>
        public NlogTargetsTarget Target
        {
            get
            {
                return this.targetField;
            }
            set
            {
                this.targetField = value;
            }
        }
    }

    /// <summary>
    /// Each property here is written as an XML attribute on the target element, not as a child
    /// element.
    /// </summary>
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.nlog-project.org/schemas/NLog.xsd")]
    public class NlogTargetsTarget
    {

        private string nameField;

        private string layoutField;

        private string fileNameField;

        /// <summary>
        /// The bool fields are written as "true" or "false" attribute text.
        /// </summary>
        private bool concurrentWritesField;

        private bool keepFileOpenField;

        /// <remarks/>
        [XmlAttributeAttribute("type", Namespace = "http://www.w3.org/2001/XMLSchema-instance")]
        public string XsiType
        {
            // The getter always returns "File", so every target is written with an xsi:type of
            // File.
            get
            {
                return "File";
            }
            // Any value assigned here is thrown away, so reading XML back in cannot change the
            // type.
            set
            {
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Layout
        {
            get
            {
                return this.layoutField;
            }
            set
            {
                this.layoutField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string FileName
        {
            get
            {
                return this.fileNameField;
            }
            set
            {
                this.fileNameField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool ConcurrentWrites
        {
            get
            {
                return this.concurrentWritesField;
            }
            set
            {
                this.concurrentWritesField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public bool KeepFileOpen
        {
            get
            {
                return this.keepFileOpenField;
            }
            set
            {
                this.keepFileOpenField = value;
            }
        }
    }

    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.nlog-project.org/schemas/NLog.xsd")]
    public class NlogRules
    {

        private NlogRulesLogger loggerField = null!;

        /// <remarks/>
        public NlogRulesLogger Logger
        {
            get
            {
                return this.loggerField;
            }
            set
            {
                this.loggerField = value;
            }
        }
    }

    /// <summary>
    /// The rule's Name, Minlevel and WriteTo are all kept as plain strings and written as
    /// attributes.
    /// </summary>
    [SerializableAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlTypeAttribute(AnonymousType = true, Namespace = "http://www.nlog-project.org/schemas/NLog.xsd")]
    public class NlogRulesLogger
    {

        private string nameField;

        private string minlevelField;

        private string writeToField;

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Name
        {
            get
            {
                return this.nameField;
            }
            set
            {
                this.nameField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string Minlevel
        {
            get
            {
                return this.minlevelField;
            }
            set
            {
                this.minlevelField = value;
            }
        }

        /// <remarks/>
        [XmlAttributeAttribute()]
        public string WriteTo
        {
            get
            {
                return this.writeToField;
            }
            set
            {
                this.writeToField = value;
            }
        }
    }


}
