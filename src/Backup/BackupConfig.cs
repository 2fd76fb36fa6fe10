/*
 * Holds the backup module's settings as string pairs in a dictionary that UserConfig loads under
 * this class's type name when the object is built. Each property looks up its key, falls back to a
 * default when the key is absent, and parses the stored text. Each setter adds the key or
 * overwrites it with text. Setters change only the in-memory dictionary, so nothing persists until
 * Save writes the whole dictionary back under the same name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZvitClientInterface.Backup
{
    /// <summary>
    /// Конфігурація резервного копіювання
    /// </summary>
    public class BackupConfig
    {
        /// <summary>
        /// Каталог для створення архівів
        /// </summary>
        private const string SETK_BACKUPDIR = "backupdir";

        /// <summary>
        /// Створювати/не створювати резервну копію при закритті програми
        /// </summary>
        private const string SETK_CREATEONEXIT = "createonexit";

        /// <summary>
        /// Створювати/не створювати резервну копію при закритті програми для звітів,
        /// податків або всіх
        /// </summary>
        private const string SETK_CREATEONEXITEXTEND = "createonexitextend";

        /// <summary>
        /// Показувати запитання про створення копії (ТАК/НІ/Пізніше)
        /// </summary>
        private const string SETK_SHOW_ON_EXIT = "showonexit";

        /// <summary>
        /// Зберігати тільки шаблони
        /// </summary>
        private const string SETK_STOREOLNYOFFILES = "storeonlyoffiles";

        /// <summary>
        /// Кількість копій
        /// </summary>
        private const string SETK_COUNTSTORE = "countstore";

        /// <summary>
        /// Увімкнути вибірковий бекап (галочки)
        /// </summary>
        private const string SETK_ENABLECHOOSE = "enablechoose";

        /// <summary>
        /// Налаштування модуля резервного копіювання
        /// </summary>
        private Dictionary<string, string> _Config;
        /// <summary>
        /// Конструтор по замовчуванню класу <see cref="BackupConfig"/>
        /// </summary>
        public BackupConfig()
        {
            // GetType().Name keys the section, so a subclass would read and write under its own
            // type name rather than under BackupConfig.
            _Config = UserConfig.GetConfig(GetType().Name);
        }
        /// <summary>
        /// Зберегти зміни
        /// </summary>
        public void Save()
        {
            // Any failure while writing is swallowed after a warning box, so callers never see an
            // exception and the changed values stay in memory unsaved.
            try
            {
                // The whole dictionary is written back under the section name it was loaded from,
                // including any keys this class never sets.
                UserConfig.SaveConfig(GetType().Name, _Config);
            }
            catch
            {
                System.Windows.Forms.MessageBox.Show(
                    "Неможливо зберегти зміни налаштування модуля Резервне копіювання",
                    "Попередження",
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// Шлях до каталогу з зарезервованими файлами
        /// </summary>
        public string BackupDir
        {
            // Resolves the directory in three steps: the stored value, then the default under the
            // user's Personal folder, then an attempt to create it, so reading this property may
            // create a directory on disk.
            get
            {
                string dir;
                // A missing key and an empty stored string end up alike, because both reach the
                // emptiness check below.
                if (!_Config.ContainsKey(SETK_BACKUPDIR))
                {
                    dir = string.Empty;
                }
                else
                {
                    dir = _Config[SETK_BACKUPDIR];
                }
                if (string.IsNullOrEmpty(dir))
                {
                    // Example: with no stored path and a Personal folder of D:\Docs, the result is
                    // D:\Docs\ZVIT_ARC.
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ZVIT_ARC");
                }
                // Existence is checked on every read, so a directory removed between reads is
                // created again on the next access.
                if (!Directory.Exists(dir))
                {
                    try
                    {
                        Directory.CreateDirectory(dir);
                    }
                    catch
                    {
                        // If the chosen path cannot be created, the default path is returned
                        // instead. That directory is not created here, and the stored setting is
                        // left unchanged.
                        dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "ZVIT_ARC");
                    }
                }
                return dir;
            }
            // The value is stored as given, even when null or empty, and the getter then maps it
            // to the default directory.
            set
            {
                if (!_Config.ContainsKey(SETK_BACKUPDIR))
                {
                    _Config.Add(SETK_BACKUPDIR, value);
                }
                else
                {
                    _Config[SETK_BACKUPDIR] = value;
                }
            }
        }
        /// <summary>
        /// При закритті програми создавать резервну копію
        /// </summary>
        public bool CreateOnFirmExit
        {
            get
            {
                // With no stored key, a backup on exit is enabled by default.
                if (!_Config.ContainsKey(SETK_CREATEONEXIT))
                {
                    return true;
                }
                else
                {
                    // Convert.ToBoolean accepts True or False in any letter case, which matches
                    // the bool.ToString text the setter writes; any other text throws
                    // FormatException.
                    return Convert.ToBoolean(_Config[SETK_CREATEONEXIT]);
                }
            }
            set
            {
                if (!_Config.ContainsKey(SETK_CREATEONEXIT))
                {
                    _Config.Add(SETK_CREATEONEXIT, value.ToString());
                }
                else
                {
                    _Config[SETK_CREATEONEXIT] = value.ToString();
                }
            }
        }
        /// <summary>
        /// При закритті програми создавать резервну копію
        /// </summary>
        public CreateOnExitEx CreateOnFirmExitExtend
        {
            get
            {
                // With no dictionary the getter reports DoNotCreate, while a dictionary without
                // the key defaults to CreateForCurr.
                if (_Config is null) return CreateOnExitEx.DoNotCreate;
                if (!_Config.ContainsKey(SETK_CREATEONEXITEXTEND))
                {
                    return CreateOnExitEx.CreateForCurr;
                }
                else
                {
                    // The enum is stored as its integer text. Any integer casts, so a number with
                    // no named member gives an unnamed CreateOnExitEx value instead of an error,
                    // while non-numeric text throws.
                    return (CreateOnExitEx)Convert.ToInt32(_Config[SETK_CREATEONEXITEXTEND]);
                }
            }
            set
            {
                // Without a dictionary the assignment is dropped without any notice.
                if (_Config is null) return;
                // Example: a value whose underlying integer is 2 is stored as the text "2", which
                // the getter turns back into the same member.
                int extonexit = (int)value;
                if (!_Config.ContainsKey(SETK_CREATEONEXITEXTEND))
                {
                    _Config.Add(SETK_CREATEONEXITEXTEND, extonexit.ToString());
                }
                else
                {
                    _Config[SETK_CREATEONEXITEXTEND] = extonexit.ToString();
                }
            }
        }
        /// <summary>
        /// Показувати запитання при закритті програми
        /// </summary>
        public bool ShowOnExit
        {
            get
            {
                // The exit question is shown by default when the key is absent.
                if (!_Config.ContainsKey(SETK_SHOW_ON_EXIT))
                {
                    return true;
                }
                else
                {
                    return Convert.ToBoolean(_Config[SETK_SHOW_ON_EXIT]);
                }
            }
            set
            {
                if (!_Config.ContainsKey(SETK_SHOW_ON_EXIT))
                {
                    _Config.Add(SETK_SHOW_ON_EXIT, value.ToString());
                }
                else
                {
                    _Config[SETK_SHOW_ON_EXIT] = value.ToString();
                }
            }

        }
        /// <summary>
        /// Режим збереження файлів
        /// </summary>
        public byte StoreOnlyOfFiles
        {
            get
            {
                if (!_Config.ContainsKey(SETK_STOREOLNYOFFILES))
                {
                    return 0;
                }
                else
                {
                    // A missing key means mode 0; stored text that is negative or above 255 throws
                    // OverflowException, and non-numeric text throws FormatException.
                    return Convert.ToByte(_Config[SETK_STOREOLNYOFFILES]);
                }
            }
            set
            {
                // The byte is written as decimal text, so 5 becomes "5", which Convert.ToByte
                // reads back unchanged.
                byte v = value;
                if (!_Config.ContainsKey(SETK_STOREOLNYOFFILES))
                {
                    _Config.Add(SETK_STOREOLNYOFFILES, v.ToString());
                }
                else
                {
                    _Config[SETK_STOREOLNYOFFILES] = v.ToString();
                }
            }
        }
        /// <summary>
        /// Кількість примірників архівів
        /// </summary>
        public byte CountStore
        {
            get
            {
                if (!_Config.ContainsKey(SETK_COUNTSTORE))
                {
                    // A missing key gives 0, and the meaning of 0 is left to the code that reads
                    // CountStore.
                    return 0;
                }
                else
                {
                    // Parsing follows the same byte rules as StoreOnlyOfFiles, so a value above
                    // 255 written to the settings by other means throws here.
                    return Convert.ToByte(_Config[SETK_COUNTSTORE]);
                }
            }
            set
            {
                byte v = value;
                if (!_Config.ContainsKey(SETK_COUNTSTORE))
                {
                    _Config.Add(SETK_COUNTSTORE, v.ToString());
                }
                else
                {
                    _Config[SETK_COUNTSTORE] = v.ToString();
                }
            }
        }
        /// <summary>
        /// Чи доступний вибір для резервного копіювання
        /// </summary>
        public bool EnableChoose
        {
            get
            {
                // Having no dictionary at all reports selection as enabled, unlike a missing key
                // below, which defaults to false.
                if (_Config is null) return true;
                if (!_Config.ContainsKey(SETK_ENABLECHOOSE))
                {
                    return false;
                }
                else
                {
                    return Convert.ToBoolean(_Config[SETK_ENABLECHOOSE]);
                }
            }
            set
            {
                if (!_Config.ContainsKey(SETK_ENABLECHOOSE))
                {
                    _Config.Add(SETK_ENABLECHOOSE, value.ToString());
                }
                else
                {
                    _Config[SETK_ENABLECHOOSE] = value.ToString();
                }
            }
        }
    }
}
