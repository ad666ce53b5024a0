/*
 * Holds flow models for presets, rules, library versions and per-event-type settings.
 * PresetManager finds a preset file by name in its directory and runs the text through the shared
 * encrypt/decrypt helper with its key. Rule and Version are data holders. EventSettings exposes
 * its flags and webhook address as properties that raise PropertyChanged, and resolves its display
 * name from application resources by event type.
 */
using System.Linq;
using System;
using System.IO;
using System.ComponentModel;
using System.Windows;

namespace VAnalytics.VaCommon.Flow
{
    /// <summary>
    /// Preset manager
    /// </summary>
    public class PresetManager
    {
        public const string PresetExtension = ".preset";
        public const string RawExtension = ".xml";

        private string Path { get; }
        private string Key { get; }

        public PresetManager(string path, string key)
        {
            Path = path;
            Key = key;
        }

        /// <summary>
        /// Read source of preset by name
        /// </summary>
        public string GetPresetByName(string name)
        {
            // Only files ending in .preset are listed, and FileInfo.Name includes the extension,
            // so name must be given as e.g. "lobby.preset" and must match exactly, case included.
            // Directory.EnumerateFiles throws if Path does not exist.
            var select = Directory.EnumerateFiles(Path, "*" + PresetExtension)
                .Select(i => new FileInfo(i))
                .FirstOrDefault(i => i.Name == name);

            // An unmatched name yields an empty string rather than null.
            var preset = string.Empty;
            if (select != null && select.Exists)
            {
                preset = Ixnotro.Common.Utils.EncriptUtils.FastEncryptDecrypt(File.ReadAllText(select.FullName), Key);
            }

            return preset;
        }


    }

    /// <summary>
    /// Rule
    /// Rule model
    /// </summary>
    public class Rule
    {
        /// <summary>
        /// Rule Id
        /// </summary>
        public int id = -1;

        public string name;

        /// <summary>
        /// Rule type
        /// </summary>
        public int type = -1;

        /// <summary>
        /// Point array of a polygon that is used for detecting ROI
        /// </summary>
        public System.Drawing.Point[] points = new System.Drawing.Point[0];

        /// <summary>
        /// Counter type of ROI
        /// </summary>
        public int counter;

        /// <summary>
        /// Constructor
        /// </summary>
        public Rule(int id_, string name_, int type_, System.Drawing.Point[] points_, int counter_)
        {
            this.id = id_;
            this.name = name_;
            this.type = type_;

            // A null array becomes an empty one, and the points are copied one by one. Point is a
            // struct, so later edits to the caller's array do not reach the rule.
            int pointsLength = points_ == null ? 0 : points_.Length;
            this.points = new System.Drawing.Point[pointsLength];
            for (int i = 0; i < pointsLength; ++i)
            {
                this.points[i] = points_[i];
            }

            this.counter = counter_;
        }
    };


    /// <summary>
    /// Version
    /// Virtual Analytics library and Common library versions
    /// </summary>
    public class Version
    {
        public Version(int library_, int common_)
        {
            library = library_;
            common = common_;
        }
        /// <summary>
        /// Virtual Analytics library 'Lib.dll' version
        /// </summary>
        public int library;

        /// <summary>
        /// Common Library 'CommonLib.dll' version
        /// </summary>
        public int common;
    };

    /// <summary>
    /// Event structure, defines the parameters of the event
    /// </summary>
    public class EventSettings : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _enabled;
        private bool _saveScreens;
        private bool _emailNotifications;
        public int typeId;

        /// <summary>
        /// XmlIgnore keeps Name out of serialized settings; it is computed from typeId, using the
        /// event type's enum name as a resource key.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public string Name
        {
            get
            {
                return (string)Application.Current.FindResource(((CYVIVIA.Flow.Event.Types)typeId).ToString());
            }
        }

        public bool Enabled
        {
            get => _enabled;
            // Each setter raises PropertyChanged even when the value is unchanged, whereas typeId
            // is a plain field and raises nothing.
            set
            {
                _enabled = value;
                OnPropertyChanged(nameof(Enabled));
            }
        }
        public bool SaveScreens
        {
            get => _saveScreens;
            set
            {
                _saveScreens = value;
                OnPropertyChanged(nameof(SaveScreens));
            }
        }

        public bool EmailNotifications
        {
            get => _emailNotifications;
            set
            {
                _emailNotifications = value;
                OnPropertyChanged(nameof(EmailNotifications));
            }
        }

        /// <summary>
        /// Taskbar notifications start enabled, while the other flags start false.
        /// </summary>
        private bool _taskbarNotifications = true;

        public bool TaskbarNotifications
        {
            get => _taskbarNotifications;
            set
            {
                _taskbarNotifications = value;
                OnPropertyChanged(nameof(TaskbarNotifications));
            }
        }

        private string _webhookURL = "";

        public string WebhookURL
        {
            get => _webhookURL;
            set
            {
                _webhookURL = value;
                OnPropertyChanged(nameof(WebhookURL));
            }
        }

        public EventSettings()
        {

        }

        /// <summary>
        /// Copies through the setters, but no handler can be attached during construction, so the
        /// raised notifications reach no one.
        /// </summary>
        public EventSettings(EventSettings settings)
        {
            Enabled = settings.Enabled;
            SaveScreens = settings.SaveScreens;
            EmailNotifications = settings.EmailNotifications;
            TaskbarNotifications = settings.TaskbarNotifications;
            typeId = settings.typeId;
            WebhookURL = settings.WebhookURL;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check covers the case where nothing has subscribed.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
