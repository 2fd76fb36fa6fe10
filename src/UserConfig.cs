/*
 * Stores per-subsystem key/value settings as small XML files in the local settings folder and
 * caches the parsed dictionaries in memory. GetFile makes sure a file exists,
 * TryOpenConfigurationFile parses add elements into a dictionary and caches it, GetConfig falls
 * back to a fresh empty file when parsing fails, and SaveConfig rewrites the whole file from a
 * dictionary. The cache holds the same dictionary objects that callers get and change, so an edit
 * is visible to later GetConfig calls even before it is saved. A second set of methods does the
 * same for a NaklConfigurationSection element, whose attributes are the settings. Menu images are
 * kept as files per subsystem and firm.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

using System.Xml;
using System.Text;
using DMF.Config;
using DMF.Common;
using ZvitClientInterface.Client;
using ZvitInterface;
using static ZvitInterface.ObjHelper;
using System.Threading;

namespace ZvitClientInterface
{
    /// <summary>
    /// Чтение/запись конфигурационного файла приложения. 
    /// </summary>
    public static class UserConfig
    {
        /// <summary>
        /// Keyed by full file path; the values are the dictionaries handed out to callers, not
        /// copies.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> _CacheConfig = new Dictionary<string, Dictionary<string, string>>();
        /// <summary>
        /// A reader/writer lock guards every access to the cache; both acquire calls wait without a
        /// timeout (-1).
        /// </summary>
        private static ReaderWriterLock _CacheLock = new ReaderWriterLock();
        /// <summary>
        /// Maximum number of cached files before an entry is evicted.
        /// </summary>
        private static int MAX_CACHE_COUNT = 20;
        /// <summary>
        /// Set after the first access-denied error. The message is shown only once per process, and
        /// from then on both save methods return without writing.
        /// </summary>
        private static bool AccessDeniedMessageShown = false;
        /// <summary>
        /// Returns the cached dictionary for the path, or null when the name is empty or the path
        /// is not cached.
        /// </summary>
        private static Dictionary<string, string> GetFromCache(string fileName)
        {
            try
            {
                _CacheLock.AcquireReaderLock(-1);
                if (!string.IsNullOrEmpty(fileName) && _CacheConfig.ContainsKey(fileName))
                {
                    return _CacheConfig[fileName];
                }
                return null;
            }
            finally
            {
                _CacheLock.ReleaseReaderLock();
            }
        }

        /// <summary>
        /// Stores the dictionary for the path, or removes the entry when val is null; an empty name
        /// is ignored.
        /// </summary>
        private static void UpdateCache(string fileName, Dictionary<string, string> val)
        {
            try
            {
                _CacheLock.AcquireWriterLock(-1);
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }
                if (!_CacheConfig.ContainsKey(fileName))
                {
                    // Adding a new path to a full cache removes whichever key the dictionary
                    // enumerates first, which is not necessarily the oldest; this happens even
                    // when val is null.
                    while (_CacheConfig.Count >= MAX_CACHE_COUNT)
                    {
                        string key = null;
                        foreach (string row in _CacheConfig.Keys)
                        {
                            key = row;
                            break;
                        }
                        _CacheConfig.Remove(key);
                    }
                }
                if (val == null)
                {
                    _CacheConfig.Remove(fileName);
                    return;
                }
                _CacheConfig[fileName] = val;
            }
            finally
            {
                _CacheLock.ReleaseWriterLock();
            }
        }

        /// <summary>
        /// Возвращает объект с параметрами для указанной подсистемы. 
        /// Если файла конфигурации не было, то он будет создан. 
        /// </summary>
        /// <param name="subSystem"></param>
        /// <returns></returns>
        public static Dictionary<string, string> GetConfig(string subSystem)
        {
            // GetFile returns the path and creates an empty file if needed. A file that cannot be
            // parsed (for example one with a duplicate key) is deleted and replaced by an empty
            // <configuration/>, so all of its settings are lost and the caller gets an uncached
            // empty dictionary.
            string fName = GetFile(subSystem);
            Dictionary<string, string> cfg;
            if (!TryOpenConfigurationFile(fName, out cfg))
            {
                try
                {
                    if (File.Exists(fName))
                    {
                        File.Delete(fName);
                    }
                    using (XmlWriter xmlWriter = XmlWriter.Create(fName))
                    {
                        xmlWriter.WriteStartDocument(true);
                        xmlWriter.WriteStartElement("configuration");
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndDocument();
                        xmlWriter.Flush();
                        xmlWriter.Close();
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    if (!AccessDeniedMessageShown)
                    {
                        System.Windows.Forms.MessageBox.Show(string.Format("Програма не має доступу до {0}", fName)
                            + "\n Відкрийте доступ або змініть користувача на адміністратора \n");
                        AccessDeniedMessageShown = true;
                    }
                }
            }
            // The result is never null, so callers can use it directly.
            if (cfg == null)
            {
                cfg = new Dictionary<string, string>();
            }
            return cfg;
        }

        /// <summary>
        /// Only checks for the file; unlike GetFile it never creates one.
        /// </summary>
        public static bool IsConfigExists(string subSystem)
        {
            string fName = Path.Combine(Globals.GetSettingsLocalPath(), subSystem + ".config");
            return File.Exists(fName);
        }

        /// <summary>
        /// Deletes every file in the settings folder whose name starts with subSystem (any
        /// extension) except "&lt;actualName&gt;.config", and drops each one from the cache.
        /// Returns false if any exception occurs, in which case some files may already be deleted.
        /// </summary>
        public static bool DeleteConfigExceptActual(string subSystem, string actualName)
        {
            bool _ret = true;
            try
            {
                DirectoryInfo d = new DirectoryInfo(Globals.GetSettingsLocalPath());
                foreach (FileInfo file in d.GetFiles(subSystem + "*"))
                {
                    if (File.Exists(file.FullName) && file.Name != $"{actualName}.config")
                    {
                        UpdateCache(Path.Combine(Globals.GetSettingsLocalPath(), file.Name), null);
                        file.Delete();
                    }
                }
            }
            catch
            {
                _ret = false;
            }

            return _ret;
        }

        /// <summary>
        /// Возвращает имя файла конфигурации для указанной подсистемы. 
        /// Файл конфигурации будет создан, если не существует. 
        /// </summary>
        /// <param name="subSystem"></param>
        /// <returns></returns>
        private static string GetFile(string subSystem)
        {
            // A cached path is returned without checking the disk. Otherwise a missing file is
            // created with only a root element; access-denied errors show the one-time message,
            // other errors are logged, and in both cases the path is still returned.
            string fName = Path.Combine(Globals.GetSettingsLocalPath(), subSystem + ".config");
            if (GetFromCache(fName) != null)
            {
                return fName;
            }

            if (!File.Exists(fName))
            {
                try
                {
                    using (XmlWriter xmlWriter = XmlWriter.Create(fName))
                    {
                        xmlWriter.WriteStartDocument(true);
                        xmlWriter.WriteStartElement("configuration");
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndDocument();
                        xmlWriter.Flush();
                        xmlWriter.Close();
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    if (!AccessDeniedMessageShown)
                    {
                        System.Windows.Forms.MessageBox.Show(string.Format("Програма не має доступу до {0}", fName)
                            + "\n Відкрийте доступ або змініть користувача на адміністратора \n"); 
                        AccessDeniedMessageShown = true;
                    }
                }
                catch (System.Exception ex)
                {
                    Logger.LogException("UserConfig.GetFile", ex);
                }
            }
            return fName;
        }

        /// <summary>
        /// Returns the cached dictionary if there is one. Otherwise it reads every "add" element
        /// with attributes (names compared case-insensitively, anywhere in the document) and takes
        /// its "key" and "value" attributes. A missing value becomes an empty string, and elements
        /// without a key are skipped. A duplicate key makes Add throw, which is logged and gives
        /// false with config set to null. Only a successful parse is cached.
        /// </summary>
        public static bool TryOpenConfigurationFile(string fName, out Dictionary<string, string> config)
        {
            config = GetFromCache(fName);
            if (config != null)
            {
                return true;
            }
            config = new Dictionary<string, string>();
            try
            {
                using (FileStream fs = new FileStream(fName, FileMode.Open, FileAccess.Read))
                {
                    using (XmlTextReader textReader = new XmlTextReader(fs))
                    {
                        // A null resolver stops the reader from loading external resources
                        // referenced by the file.
                        textReader.XmlResolver = null;
                        while (textReader.Read())
                        {
                            textReader.MoveToContent();

                            if (textReader.NodeType == XmlNodeType.Element && textReader.Name.ToUpper() == "ADD"
                                && textReader.HasAttributes)
                            {
                                string key = string.Empty;
                                string val = string.Empty;
                                textReader.MoveToFirstAttribute();
                                do
                                {
                                    if (textReader.NodeType == XmlNodeType.Attribute)
                                    {
                                        if (textReader.Name.ToUpper() == "KEY")
                                        {
                                            key = textReader.Value;
                                        }
                                        else if (textReader.Name.ToUpper() == "VALUE")
                                        {
                                            val = textReader.Value;
                                        }
                                    }
                                } while (textReader.MoveToNextAttribute());

                                if (!string.IsNullOrEmpty(key))
                                {
                                    config.Add(key, val);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogException("UserConfig.TryOpenConfigurationFile", ex);
                config = null;
                return false;
            }
            UpdateCache(fName, config);
            return true;
        }

        /// <summary>
        /// Сохраняет файл конфигурации в формате XML.  
        /// </summary>
        /// <param name="subSystem"></param>
        /// <param name="cfg"></param>
        public static void SaveConfig(string subSystem, Dictionary<string, string> cfg)
        {
            // After an access-denied error nothing more is saved for the rest of the process, not
            // even the cache update.
            if (AccessDeniedMessageShown)
            {
                return;
            }
            string fName = Path.Combine(Globals.GetSettingsLocalPath(), subSystem + ".config");
            // The cache is updated before the file is written, so memory reflects cfg even if the
            // write then fails.
            UpdateCache(fName, cfg);
            try
            {
                try
                {
                    if (File.Exists(fName))
                    {
                        File.Delete(fName);
                    }
                }
                catch
                {
                    // If the first delete fails, it is tried once more after 300 ms. If it fails
                    // again, that exception and any other I/O error other than
                    // UnauthorizedAccessException reach the caller.
                    Thread.Sleep(300);
                    if (File.Exists(fName))
                    {
                        File.Delete(fName);
                    }
                } 
                using (XmlWriter xmlWriter = new XmlTextWriter(fName, Encoding.UTF8))
                {
                    xmlWriter.WriteStartDocument(true);
                    xmlWriter.WriteStartElement("configuration");

                    // An empty or null dictionary gives a file with only the root element.
                    // Otherwise each pair is written as <add key=".." value=".."/> under
                    // appSettings, which is the shape TryOpenConfigurationFile reads back; null
                    // values are written as empty strings.
                    if (cfg != null && cfg.Count > 0)
                    {
                        xmlWriter.WriteStartElement("appSettings");
                        foreach (KeyValuePair<string, string> eachParam in cfg)
                        {
                            xmlWriter.WriteStartElement("add");

                            xmlWriter.WriteStartAttribute("key");
                            xmlWriter.WriteValue(eachParam.Key);
                            xmlWriter.WriteEndAttribute();

                            xmlWriter.WriteStartAttribute("value");
                            if (eachParam.Value == null)
                            {
                                xmlWriter.WriteString(string.Empty);
                            }
                            else
                            {
                                xmlWriter.WriteString(eachParam.Value);
                            }
                            xmlWriter.WriteEndAttribute();

                            xmlWriter.WriteEndElement();
                        }
                        xmlWriter.WriteEndElement();
                    }
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndDocument();
                    xmlWriter.Flush();
                    xmlWriter.Close();
                }
            }
            catch (UnauthorizedAccessException)
            {
                if (!AccessDeniedMessageShown)
                {
                    System.Windows.Forms.MessageBox.Show(string.Format("Програма не має доступу до {0}", fName) 
                        + "\n Відкрийте доступ або змініть користувача на адміністратора \n");
                    AccessDeniedMessageShown = true;
                }
            }
        }

        /// <summary>
        /// По ключу параметра возвращает из указанного объекта/файла конфигурации его значение.  
        /// </summary>
        /// <param name="cfg"></param>
        /// <param name="key"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        public static bool GetParam(Dictionary<string, string> cfg, string key, out string val)
        {
            // A null dictionary or key makes ContainsKey throw, which is caught; every failure
            // gives false with val set to an empty string.
            try
            {
                if (!cfg.ContainsKey(key))
                {
                    val = string.Empty;
                    return false;
                }
                val = cfg[key];
                return true;
            }
            catch
            {
                val = string.Empty;
                return false;
            }
        }

        /// <summary>
        /// Записывает указанный параметр с указанным значением в указанный файл конфигурации. 
        /// </summary>
        /// <param name="cfg"></param>
        /// <param name="key"></param>
        /// <param name="val"></param>
        public static void SetParam(Dictionary<string, string> cfg, string key, object val)
        {
            // Inserts or overwrites the key with val.ToString(), or with an empty string for null.
            // Changes only the dictionary, so SaveConfig is still needed to persist it; errors
            // such as a null key are ignored.
            try
            {
                if (!cfg.ContainsKey(key))
                {
                    cfg.Add(key, val?.ToString() ?? string.Empty);
                }
                else
                {
                    cfg[key] = val?.ToString() ?? string.Empty;
                }
            }
            catch { }
        }

        /// <summary>
        /// Возвращает img для меню.
        /// </summary>
        /// <param name="ss"></param>
        public static byte[] GetModuleMenuImage(ZvitInterface.SubSystems ss)
        {
            // Prefers the locally saved file for this subsystem and current firm. Otherwise it
            // asks the IFinAn service, and that result is not saved here. Any exception gives
            // null.
            byte[] _img = null;
            try
            {
                string fileName = GetModuleMenuImageFileName(ss);
                if (File.Exists(fileName))
                {
                    _img = File.ReadAllBytes(fileName);
                }
                else
                {
                    _img = DMF.Config.DMFEnvironment.GetObject<IFinAn>().GetReportImage(ss);
                }
            }
            catch
            {
            }
            return _img;
        }

        /// <summary>
        /// Записывает указанные img для указанного меню.
        /// </summary>
        /// <param name="ss"></param>
        /// <param name="image"></param>
        public static void SetModuleMenuImage(ZvitInterface.SubSystems ss, byte[] image)
        {
            // Overwrites the image file; errors, including a null image, are ignored.
            try
            {
                File.WriteAllBytes(GetModuleMenuImageFileName(ss), image);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates the "menuimg" subfolder if needed and builds a name from the subsystem value
        /// name and the current firm, as "&lt;subsystem&gt;_&lt;firm&gt;.wmf".
        /// </summary>
        private static string GetModuleMenuImageFileName(ZvitInterface.SubSystems ss)
        {
            string folder = Globals.GetSettingsLocalPath();
            folder = Path.Combine(folder, "menuimg");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            return Path.Combine(folder, ss.ToString() + "_" + Globals.CurrentFirm.ToString() + ".wmf");
        }

        /// <summary>
        /// Same recovery as GetConfig, but after recreating the file it tries to read it once more
        /// and falls back to an empty dictionary, so the result is never null.
        /// </summary>
        public static Dictionary<string, string> GetNaklConfigurationSectionConfig(string subSystem)
        {
            string fName = GetFile(subSystem);
            Dictionary<string, string> cfg;
            if (!TryOpenNaklConfigurationSectionFile(fName, out cfg))
            {
                try
                {
                    if (File.Exists(fName))
                    {
                        File.Delete(fName);
                    }
                    using (XmlWriter xmlWriter = XmlWriter.Create(fName))
                    {
                        xmlWriter.WriteStartDocument(true);
                        xmlWriter.WriteStartElement("configuration");
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndDocument();
                        xmlWriter.Flush();
                        xmlWriter.Close();
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    if (!AccessDeniedMessageShown)
                    {
                        System.Windows.Forms.MessageBox.Show(string.Format("Програма не має доступу до {0}", fName) 
                            + "\n Відкрийте доступ або змініть користувача на адміністратора \n"); 
                        AccessDeniedMessageShown = true;
                    }
                }

                if (!TryOpenNaklConfigurationSectionFile(fName, out cfg))
                {
                    cfg = new Dictionary<string, string>();
                }
            }
            return cfg;
        }

        /// <summary>
        /// Every attribute of each NaklConfigurationSection element (name compared
        /// case-insensitively) becomes a key with the attribute name and its value. Unlike
        /// TryOpenConfigurationFile, a successful read is not cached here and errors are not
        /// logged; any exception gives false with config set to null.
        /// </summary>
        public static bool TryOpenNaklConfigurationSectionFile(string fName, out Dictionary<string, string> config)
        {
            config = GetFromCache(fName);
            if (config != null)
            {
                return true;
            }

            config = new Dictionary<string, string>();
            try
            {
                using (FileStream fs = new FileStream(fName, FileMode.Open, FileAccess.Read))
                {
                    using (XmlTextReader textReader = new XmlTextReader(fs))
                    {
                        textReader.XmlResolver = null;
                        while (textReader.Read())
                        {
                            textReader.MoveToContent();
                            if (textReader.NodeType == XmlNodeType.Element && textReader.Name.ToUpper() == "NAKLCONFIGURATIONSECTION"
                                && textReader.HasAttributes)
                            {
                                string key = string.Empty;
                                string val = string.Empty;
                                textReader.MoveToFirstAttribute();
                                do
                                {
                                    if (textReader.NodeType == XmlNodeType.Attribute)
                                    {
                                        key = textReader.Name;
                                        val = textReader.Value;

                                        if (!string.IsNullOrEmpty(key))
                                        {
                                            config.Add(key, val);
                                        }
                                    }
                                } while (textReader.MoveToNextAttribute());
                            }
                        }
                    }
                }
            }
            catch
            {
                config = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Сохраняет файл конфигурации в формате XML.  
        /// </summary>
        /// <param name="subSystem"></param>
        /// <param name="cfg"></param>
        public static void SaveNaklConfigurationSectionConfig(string subSystem, Dictionary<string, string> cfg)
        {
            // The cache is updated first, then the file is deleted and rewritten. There is no
            // exception handling here, so delete and write errors reach the caller.
            if (AccessDeniedMessageShown)
            {
                return;
            }
            string fName = Path.Combine(Globals.GetSettingsLocalPath(), subSystem + ".config");
            UpdateCache(fName, cfg);
            if (File.Exists(fName))
            {
                File.Delete(fName);
            }

            using (XmlWriter xmlWriter = new XmlTextWriter(fName, Encoding.UTF8))
            {
                xmlWriter.WriteStartDocument(true);
                xmlWriter.WriteStartElement("configuration");

                // Each key is written as an attribute name on a single NaklConfigurationSection
                // element, matching what TryOpenNaklConfigurationSectionFile reads; null values
                // become empty strings.
                if (cfg != null && cfg.Count > 0)
                {
                    xmlWriter.WriteStartElement("NaklConfigurationSection");
                    foreach (KeyValuePair<string, string> eachParam in cfg)
                    {
                        xmlWriter.WriteStartAttribute(eachParam.Key);

                        if (eachParam.Value == null)
                        {
                            xmlWriter.WriteString(string.Empty);
                        }
                        else
                        {
                            xmlWriter.WriteString(eachParam.Value);
                        }

                        xmlWriter.WriteEndAttribute();
                    }
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndDocument();
                xmlWriter.Flush();
                xmlWriter.Close();
            }
        }

        /// <summary>
        /// Читает параметр из файла конфигурации указанной подсистемы
        /// </summary>
        /// <param name="configName"></param>
        /// <param name="paramName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool GetConfigValue(string configName, string paramName, out string value)
        {
            // value is the stored string when the key is present and true is returned; a missing
            // key or any exception gives false with value null.
            value = null;

            try
            {
                Dictionary<string, string> appSettings = GetConfig(configName);

                if (appSettings.ContainsKey(paramName))
                {
                    value = appSettings[paramName];
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Записывает параметр в файл конфигурации указанной подсистемы
        /// </summary>
        /// <param name="configName"></param>
        /// <param name="paramName"></param>
        /// <param name="value"></param>
        public static void SetConfigValue(string configName, string paramName, string value)
        {
            // Changes the shared dictionary returned by GetConfig and then saves the whole file;
            // the in-memory change stays even if the save is skipped or fails, and exceptions are
            // swallowed.
            try
            {
                Dictionary<string, string> cfg;
                cfg = GetConfig(configName);

                if (!cfg.ContainsKey(paramName))
                {
                    cfg.Add(paramName, value);
                }
                else
                {
                    cfg[paramName] = value;
                }
                SaveConfig(configName, cfg);
            }
            catch { }
        }

        /// <summary>
        /// Записывает bool параметр в файл конфигурации указанной подсистемы
        /// </summary>
        /// <param name="configName"></param>
        /// <param name="paramName"></param>
        /// <param name="value"></param>
        public static void SetConfigBoolValue(string configName, string paramName, bool value)
        {
            // Stores true as "1" and false as "0", then saves the whole file the same way as
            // SetConfigValue.
            try
            {
                Dictionary<string, string> cfg;
                cfg = GetConfig(configName);

                if (!cfg.ContainsKey(paramName))
                {
                    cfg.Add(paramName, value ? "1" : "0");
                }
                else
                {
                    cfg[paramName] = value ? "1" : "0";
                }
                SaveConfig(configName, cfg);
            }
            catch { }
        }

        /// <summary>
        /// Возвращает bool параметр из файла конфигурации указанной подсистемы
        /// </summary>
        /// <param name="configName"></param>
        /// <param name="paramName"></param>
        public static bool GetConfigBoolValue(string configName, string paramName)
        {
            // A missing, empty or unreadable value gives false; any other value except "0" counts
            // as true, so "false" or "no" give true.
            string value = null;
            try
            {
                var cfg = GetConfig(configName);

                if (cfg.ContainsKey(paramName))
                {
                    value = cfg[paramName];
                    if (!string.IsNullOrEmpty(value))
                    {
                        return value != "0";
                    }
                }
            }
            catch { }
            return false;
        }
    }
}
