/*
 * Holds application-wide services: message boxes for errors, per-language text tables loaded from
 * XML files, storage paths under the local application data folder, and process facts such as
 * version codes. When TextDefinitionModel.Instance is first accessed, it writes the bundled
 * English and Japanese text files into the Texts folder if they are missing or fail the format
 * check. It then loads every file in that folder, keeps the ones that load, and selects English.
 * Changing CurrentLanguage swaps the active TextSetModel and raises notifications so indexer
 * bindings refresh. EnvironmentInfo.Setup must run before its version properties are read, because
 * until then they are null or zero.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;
using ArcTraxEditor.Impl.General;
using ArcTraxEditor.Properties;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Xml.Linq;
using System.Xml.XPath;

namespace ArcTraxEditor.Impl.AppGlobal
{
    public static class AppDialogs
    {
        /// <summary>
        /// Prefix for every dialog caption; it is empty by default, so until it is set, error
        /// dialogs show just " error" as the caption.
        /// </summary>
        public static string CommonCaption { get; set; } = "";

        public static void ShowErrorDialog(string headMessage, Exception ex)
        {
            // Only the first line of the stack trace is kept (split on '\n'), which keeps the
            // dialog short while still naming the throwing location.
            var lines = new[] { headMessage, "internal error detail:", ex.Message, ex.StackTrace.Split('\n')[0] };
            var message = string.Join("\r\n", lines);
            var caption = CommonCaption + " error";
            MessageBox.Show(message, caption);
        }

        /// <summary>
        /// Same layout as the exception overload, with caller-supplied detail text in place of the
        /// message and stack line.
        /// </summary>
        public static void ShowErrorDialog(string headMessage, string detail)
        {
            var lines = new[] { headMessage, "internal error detail:", detail };
            var message = string.Join("\r\n", lines);
            var caption = CommonCaption + " error";
            MessageBox.Show(message, caption);
        }

        public static void ShowDialog(string msg)
        {
            MessageBox.Show(msg, CommonCaption);
        }
    }

    class AppDialogSupport
    {
        public static IAppDialogSupport Current { get; set; }
    }

    class TextHelper
    {
        /// <summary>
        /// Replaces every occurrence of src with dst1 when n is 0 or 1, and with dstN otherwise, so
        /// zero takes the singular form; e.g. n=2, src "{s}", dst1 "", dstN "s" turns "file{s}"
        /// into "files".
        /// </summary>
        public static string AdjustPluralForm(string msg, string src, string dst1, string dstN, int n)
        {
            if (n == 0 | n == 1)
            {
                return msg.Replace(src, dst1);
            }
            else
            {
                return msg.Replace(src, dstN);
            }
        }
    }

    /// <summary>
    /// One language's key-to-text table, loaded from a single XML file by the constructor; Loaded
    /// records whether that load succeeded.
    /// </summary>
    public class TextSetModel
    {
        Dictionary<string, string> textDict;

        public bool Loaded { get; private set; }

        public string Language { get; private set; }

        const string SigAppName = "ArcTrax";

        const string SigAppVersion = "ArcTraxTexts_V100";

        /// <summary>
        /// Checks the root name, AppName, the presence of Language, and Version against the
        /// constants above, and throws on the first mismatch, so returning true means every check
        /// passed.
        /// </summary>
        static bool CheckFormat(XElement xroot)
        {
            string nameRoot = "TextDefinition";
            if (xroot.Name != nameRoot)
            {
                throw new Exception(string.Format("incompatible xml root elment name, exptected:{0} read:{1}", nameRoot,
                                                  xroot.Name));
            }
            string nameApp = XmlHelper.ParseString(xroot.Attribute("AppName"));
            if (nameApp != SigAppName)
                throw new Exception(string.Format("incompatible target app name, expected:{0}, read:{1}", SigAppName,
                                                  nameApp));

            string lang = XmlHelper.ParseString(xroot.Attribute("Language"));
            // Only a null language is rejected; any other value is accepted here.
            if (lang == null)
                throw new Exception(string.Format("language name is not specified."));

            string ver = XmlHelper.ParseString(xroot.Attribute("Version"));
            if (ver != SigAppVersion)
                throw new Exception(string.Format("incompatible target app version, exptected:{0}, read:{1}",
                                                  SigAppVersion, ver));

            return true;
        }

        /// <summary>
        /// Non-throwing wrapper: any read or parse error, or any failed check, yields false;
        /// EnsureAttachedFileExists uses it to decide whether a file on disk must be rewritten.
        /// </summary>
        public static bool CheckCompatibleFormat(string fpath)
        {
            try
            {
                var xroot = XmlConfigFileHelper.Read(fpath);
                CheckFormat(xroot);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// On failure it shows an error dialog and returns false; the constructor stores the result
        /// in Loaded, which TextDefinitionModel uses to filter out bad files.
        /// </summary>
        bool LoadFromFile(string fpath)
        {
            try
            {
                var xroot = XmlConfigFileHelper.Read(fpath);
                CheckFormat(xroot);
                string lang = XmlHelper.ParseString(xroot.Attribute("Language"));
                Language = lang;
                textDict = new Dictionary<string, string>();
                // Each child of Texts becomes one entry; children without a Key attribute are
                // skipped, and a repeated key overwrites the earlier value. A missing Texts
                // element throws, which the catch below reports.
                xroot.Element("Texts").Elements().Iter(el =>
                {
                    string key = XmlHelper.ParseString(el.Attribute("Key"));
                    if (key != null)
                    {
                        // Each line is trimmed and blank lines are dropped, so XML indentation
                        // does not leak into the text; e.g. "\n    Hello\n    World\n  " becomes
                        // "Hello\nWorld".
                        var lines = el.Value.Split('\n');
                        lines = lines.
                            Select(line => line.Trim()).
                            Where(line => !(line == "")).ToArray();
                        textDict[key] = string.Join("\n", lines);
                    }
                });
                return true;
            }
            catch (Exception ex)
            {
                AppDialogs.ShowErrorDialog("an error occured while loading language file " + fpath, ex);
                return false;
            }
        }

        /// <summary>
        /// Unknown keys return "---" instead of throwing, so a missing translation shows up as a
        /// visible placeholder.
        /// </summary>
        public string GetText(string key)
        {
            if (textDict.ContainsKey(key))
            {
                return textDict[key];
            }
            else
            {
                return "---";
            }
        }

        public string this[string key]
        {
            get
            {
                return GetText(key);
            }
        }

        public TextSetModel(string fpath)
        {
            this.Loaded = LoadFromFile(fpath);
        }
    }

    /// <summary>
    /// Singleton bindable model that exposes the active language's texts; its indexer lets bindings
    /// look up keys directly.
    /// </summary>
    public class TextDefinitionModel : CustomBindableBase
    {
        /// <summary>
        /// The private constructor does all the disk work, so the first access to Instance creates
        /// the text files and loads them.
        /// </summary>
        private TextDefinitionModel() { Initialize(); }

        public static TextDefinitionModel Instance { get; } = new TextDefinitionModel();

        TextSetModel[] AllTextSetModels { get; set; }

        public TextSetModel Texts { get; private set; }

        public string this[string key]
        {
            get { return Texts.GetText(key); }
        }

        public bool IsLanguageSelectionEnabled { get; private set; }

        public bool IsLanguageJapanese
        {
            get { return CurrentLanguage == "Japanese"; }
        }

        public string[] AllLanguages { get; set; }

        public event Action CurrentLanguageChanged;

        string currentLanguage;
        /// <summary>
        /// Setting a language that is not loaded falls back to "English"; the texts are swapped and
        /// notifications fire only when the value actually changes.
        /// </summary>
        public string CurrentLanguage
        {
            get
            {
                return currentLanguage;
            }
            set
            {
                if (!AllLanguages.Contains(value))
                {
                    value = "English";
                }
                if (currentLanguage != value)
                {
                    currentLanguage = value;
                    this.Texts = AllTextSetModels.
                        FirstOrDefault(tsm => tsm.Language == currentLanguage);
                    // A matching set exists for any language in AllLanguages, since that list is
                    // built from the loaded sets; the check fails only when the "English" fallback
                    // is absent.
                    Utils.Confirm(this.Texts != null);
                    Notify(nameof(CurrentLanguage));
                    Notify(nameof(Texts));
                    // Binding.IndexerName notifies a change to the indexer, so WPF re-reads every
                    // bound key in the new language.
                    Notify(Binding.IndexerName);
                    CurrentLanguageChanged?.Invoke();
                }
            }
        }

        /// <summary>
        /// Rewrites the file from the resource named after the file without its extension (e.g.
        /// "texts_en.xml" -&gt; "texts_en") when forced, when missing, or when the file fails the
        /// format check; a compatible file on disk is kept as it is.
        /// </summary>
        private void EnsureAttachedFileExists(string fileName, bool forceCopy = false)
        {
            string target_dir = Path.Combine(StorageDefs.BaseDir, "Texts");
            DiskUtils.EnsureDirectoryExists(target_dir);

            string target_file = Path.Combine(target_dir, fileName);
            if (forceCopy || !File.Exists(target_file) || !TextSetModel.CheckCompatibleFormat(target_file))
            {
                string resName = Path.GetFileNameWithoutExtension(fileName);
                var contents = Resources.ResourceManager.GetString(resName);
                File.WriteAllText(target_file, contents, Encoding.UTF8);
            }
        }

        private void Initialize()
        {
            EnsureAttachedFileExists("texts_en.xml");
            EnsureAttachedFileExists("texts_jp.xml");

            // Every file in the folder is loaded whatever its extension; files that fail show an
            // error dialog and are filtered out.
            var files = Directory.GetFiles(Path.Combine(StorageDefs.BaseDir, "Texts"));
            this.AllTextSetModels =
                files.Select(file => new TextSetModel(file)).
                    Where(tsm => tsm.Loaded).ToArray();
            this.AllLanguages =
                AllTextSetModels.Select(tsm => tsm.Language).ToArray();

            // English must be among the loaded sets; otherwise the Confirm in the setter fails.
            this.CurrentLanguage = "English";
            this.IsLanguageSelectionEnabled = true;
        }
    }

    /// <summary>
    /// Paths are rebuilt from the local application data directory on each access; nothing is
    /// created on disk here.
    /// </summary>
    static class StorageDefs
    {
        public const string CommonConfigFileVersionSignature = @"ArcTrax_CommonConfig_V101";

        public const string ExtensionConfigFileVersionSignature = @"ArcTrax_ExtensionConfig_V101";

        public static string BaseDir
        {
            get
            {
                return Path.Combine(
                    DiskUtils.ApplicationDataLocalDirectory,
                    "beldanix", "ArcTrax", "RevB");
            }
        }

        public static string DefaultBanksRootDirectory
        {
            get
            {
                return Path.Combine(BaseDir, "Banks");
            }
        }

        public static string ConfigDir
        {
            get
            {
                return Path.Combine(BaseDir, "Config");
            }
        }

        public static string ConfigRelativePath(string relpath)
        {
            return Path.Combine(ConfigDir, relpath);
        }

        public static string CommonConfigFilePath
        {
            get
            {
                return ConfigRelativePath("ArcTrax.Config.Common.xml");
            }
        }

        public static string ExtensionConfigFilePath
        {
            get
            {
                return ConfigRelativePath("ArcTrax.Config.Extensions.xml");
            }
        }
    }

    /// <summary>
    /// Process-wide facts: Setup fills the host and version values, while the other flags are fixed
    /// or derived.
    /// </summary>
    static class EnvironmentInfo
    {
        static EnvironmentInfo()
        {
        }

        public static bool IsStoreApp { get; } = false;
        public static bool IsDebugMode { get; } = false;
        public static string HostName { get; private set; }
        public static bool IsVstMode { get; private set; }
        public static bool Is64Bit => Environment.Is64BitProcess;
        public static bool IsFirstTimeLaunch { get; private set; } = false;
        public static string AppVersionName { get; private set; }
        public static uint AppVersionBinaryCode { get; private set; }
        public static string AppVersionConfigCode { get; private set; }
        public static string AppVersionDisplayText { get; private set; }
        public static bool IsStandaloneMode => !IsVstMode;
        public static bool IsRegularApp => !IsStoreApp;

        public static bool IsJapaneseEnvironment => System.Globalization.CultureInfo.CurrentCulture.ToString() == "ja-JP";

        /// <summary>
        /// Must run before anything creates BaseDir, such as TextDefinitionModel.Instance;
        /// otherwise it reports false.
        /// </summary>
        public static void CheckFirstTimeLaunch()
        {
            IsFirstTimeLaunch = !Directory.Exists(StorageDefs.BaseDir);
        }

        public static void Setup(string hostName, string appVersionName, bool isVstMode)
        {
            HostName = hostName;
            IsVstMode = isVstMode;
            AppVersionName = appVersionName;
            AppVersionBinaryCode = MakeAppVersionBinaryCode();
            // Prefixes the version name with "AX-", or "AXRT-" for store builds; e.g. "1.2.3"
            // gives "AX-1.2.3".
            AppVersionConfigCode = (IsStoreApp ? "AXRT-" : "AX-") + AppVersionName;
            AppVersionDisplayText = MakeAppVersionDisplayText();
        }

        /// <summary>
        /// Packs up to four dot-separated parts, one byte each, with the first part most
        /// significant. Each part is ORed in, then the result is shifted left 8 bits before the
        /// next part. E.g. "1.2.3": 1, then 256|2=258, then 66048|3=66051 (0x010203). A non-numeric
        /// part makes uint.Parse throw.
        /// </summary>
        private static uint MakeAppVersionBinaryCode()
        {
            var nums = AppVersionName.Split('.').Select(a => uint.Parse(a)).ToArray();
            Utils.Confirm(nums.Length <= 4);
            uint ret = 0;
            for (int n = 0; n < nums.Length; n++)
            {
                ret |= nums[n];
                if (n != nums.Length - 1)
                {
                    ret <<= 8;
                }
            }
            return ret;
        }

        private static string MakeAppVersionDisplayText()
        {
            string name = "ArcTrax";
            // E.g. "ArcTrax STD 1.2.3 x64" for a standalone 64-bit process.
            string type = IsStoreApp ? "UWP" : (IsVstMode ? "VST" : "STD");
            string ver = AppVersionName;
            string arch = Is64Bit ? "x64" : "x86";
            return $"{name} {type} {ver} {arch}";
        }
    }
}
