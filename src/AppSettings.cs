/*
 * Holds the application's storage paths and refresh interval in a process-wide instance that Init
 * creates and fills from the current user's registry key, and that Destroy writes back and
 * discards. The constructor sets defaults first, so LoadSettings can pass each current value as
 * the fallback for a registry value that is absent. Every property assignment goes through its
 * setter, which raises a change event. For the two paths, the NeedToCopy flag decides whether the
 * Changed or the Init event fires. GetInstance throws until Init has run.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.Win32;

namespace Support
{
    public class AppSettings
    {
        private static AppSettings _settings;

        private const string CompanyName = "RalsaTro";
        private const string AppName = "RequestMonitor";
        
        private const string FileRepPathKey = "FileRepPath";
        private const string DBPathKey = "DBPath";
        private const string UpdateTimeKey = "UpdateTime";

        private string _fileSystemRepositoryPath;
        private string _dataBasePath;
        private TimeSpan _updateSpanTime;

        /// <summary>
        /// Throws SubsystemNotInitialized before Init and after Destroy, because Destroy clears the
        /// field.
        /// </summary>
        public static AppSettings GetInstance()
        {
            if (_settings == null)
            {
                throw new SubsystemNotInitialized("AppSettings");
            }
            return _settings;
        }

        /// <summary>
        /// A call while an instance already exists does nothing, so settings are read from the
        /// registry once per Init/Destroy cycle.
        /// </summary>
        public static void Init()
        {
            if (_settings == null)
            {
                _settings = new AppSettings();
                _settings.LoadSettings();
            }
        }

        /// <summary>
        /// Saves before clearing the field, so the values in effect at shutdown are the ones the
        /// next Init loads.
        /// </summary>
        public static void Destroy()
        {
            _settings.SaveSettings();
            _settings = null;
        }

        private AppSettings()
        {
            // The database defaults to main.sdf inside the repository folder, so the repository
            // path must be assigned before the next line reads that field.
            FileSystemRepository = Path.Combine(Environment.GetFolderPath(System.Environment.SpecialFolder.Personal),"Мониторинг кадастровых запросов KORVEL");
            DatabasePath = Path.Combine(_fileSystemRepositoryPath, "main.sdf");

            // The four-argument form is days, hours, minutes, seconds, so the default interval is
            // one hour.
            UpdateSpanTime = new TimeSpan(0, 1, 0, 0);
        }

        /// <summary>
        /// Builds the relative key path under software from the two name constants, separated by
        /// backslashes.
        /// </summary>
        private static string FormatRegistryPath()
        {
            var path = new StringBuilder("software\\");
            path.AppendFormat(@"{0}\{1}", CompanyName, AppName);
            return path.ToString();
        }

        /// <summary>
        /// Returns a subkey of HKEY_CURRENT_USER at that path. It uses CreateSubKey when the lookup
        /// on the root returns null and OpenSubKey otherwise. LoadSettings and SaveSettings dispose
        /// the returned key through using.
        /// </summary>
        public static RegistryKey GetSettingsRegistry()
        {
            var strPath = FormatRegistryPath();
            RegistryKey key;
            if (Registry.CurrentUser.GetValue(strPath) == null)
                key = Registry.CurrentUser.CreateSubKey(strPath);
            else
                key = Registry.CurrentUser.OpenSubKey(strPath);
            return key;
        }

        private void LoadSettings()
        {
            using (var config = GetSettingsRegistry())
            {
                // Each GetValue falls back to the value set in the constructor, so a missing
                // registry value keeps its default. When called from Init right after
                // construction, no handler is attached yet, so these assignments raise nothing.
                FileSystemRepository = config.GetValue(FileRepPathKey, _fileSystemRepositoryPath).ToString();
                DatabasePath = config.GetValue(DBPathKey, _dataBasePath).ToString();
                // The interval is stored as text. The default one hour round-trips as 01:00:00
                // through ToString and TimeSpan.Parse.
                UpdateSpanTime = TimeSpan.Parse(config.GetValue(UpdateTimeKey, _updateSpanTime).ToString());
            }
        }

        private void SaveSettings()
        {
            using (var key = GetSettingsRegistry())
            {
                key.SetValue(FileRepPathKey, FileSystemRepository);
                key.SetValue(DBPathKey, DatabasePath);
                key.SetValue(UpdateTimeKey, UpdateSpanTime.ToString());
            }
        }

        public event PathChanged FileSystemRepositoryChanged;
        public event PathChanged FileSystemRepositoryInit;
        public event PathChanged DatabasePathChanged;
        public event PathChanged DatabasePathInit;
        public event UpdateTimeSpanChanged UpdateTimeChanged;

        public string FileSystemRepository
        {
            get
            {
                return _fileSystemRepositoryPath;
            }
            set
            {
                _fileSystemRepositoryPath = value;
                // With a Changed handler attached and NeedToCopy true, only Changed fires. In
                // every other case Init fires if it has a handler. For example, with NeedToCopy
                // false and both handlers attached, Init is raised.
                if ((FileSystemRepositoryChanged != null)&&(NeedToCopy))
                {
                    FileSystemRepositoryChanged(_fileSystemRepositoryPath);
                }
                else
                {
                    if (FileSystemRepositoryInit != null)
                    {
                        FileSystemRepositoryInit(_fileSystemRepositoryPath);
                    }
                }
            }
        }

        public string DatabasePath
        {
            get
            {
                return _dataBasePath;
            }
            set
            {
                _dataBasePath = value;
                // Makes the same choice between Changed and Init as the repository path, driven by
                // the same NeedToCopy flag.
                if ((DatabasePathChanged != null)&&(NeedToCopy))
                {
                    DatabasePathChanged(_dataBasePath);
                }
                else
                {
                    if (DatabasePathInit != null)
                    {
                        DatabasePathInit(_dataBasePath);
                    }
                }
            }
        }

        public TimeSpan UpdateSpanTime
        {
            get { return _updateSpanTime; }
            set
            {
                _updateSpanTime = value;
                // Raised on every assignment, even when the value is unchanged.
                if (UpdateTimeChanged != null)
                {
                    UpdateTimeChanged(_updateSpanTime);
                }
            }
        }

        /// <summary>
        /// Callers set this before assigning a path to choose which event that path raises. It is
        /// not saved to the registry.
        /// </summary>
        public bool NeedToCopy { get; set; }

        public delegate void PathChanged(string newPath);

        public delegate void UpdateTimeSpanChanged(TimeSpan span);

    }
}
