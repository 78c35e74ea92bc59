/*
 * Keeps application-wide settings in one shared instance and reads and writes them as an XML file
 * guarded by a version signature. Initialize loads the file, falling back to defaults when it is
 * absent, has another signature or cannot be read. It then picks or creates the per-host settings
 * entry and derives the first-launch and new-version flags. SaveConfig stamps the running version
 * before writing, so the next Initialize compares against it.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.General;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static ArcTraxEditor.Common.Base.Utils;

namespace ArcTraxEditor.Impl.Models
{
	//*******************************************************

	internal class CommonConfigManager
	{
		// Fields

		public PString BackgroundImagePath { get; } = new PString("");
		public string BackgroundImageLoadingDir { get; set; } = "";
		public string ColorConfigLoadingDir { get; set; } = "";
		/// <summary>
		/// Holds one settings entry per host name. All entries are saved, and
		/// LoadHostSpecificSetting publishes the current host's entry as
		/// CommonConfigModel.Instance.
		/// </summary>
		private List<CommonConfigModel> EnvironmentSpecificConfigs = new List<CommonConfigModel>();

		private static CommonConfigManager _Instance = new CommonConfigManager();

		// Properties

		private string ConfigFilePath => AppGlobal.StorageDefs.CommonConfigFilePath;
		private string ConfigFileVersionSignature => "ArcTrax_CommonConfig_V101";

		public string Language { get; set; }
		public string LastExecutedAppVersion { get; set; }
		public bool IsInitialLaunch { get; set; }
		public bool IsNewVersion { get; set; }
		public static CommonConfigManager Instance => _Instance;

		// Methods

		private CommonConfigManager()
		{
		}

		public void Initialize(string hostName)
		{
			Confirm(hostName != null);

			if (!LoadConfig()) {
				ResetToDefault();
			}

			LoadHostSpecificSetting(hostName);

			// A null last version also counts as a new version, since it never equals the running
			// version name.
			IsInitialLaunch = (LastExecutedAppVersion == null);
			IsNewVersion = (LastExecutedAppVersion != AppGlobal.EnvironmentInfo.AppVersionName);
		}

		public void LoadHostSpecificSetting(string hostName)
		{
			// Only the first call takes effect; once CommonConfigModel.Instance is set, later host
			// names are ignored. A host not yet listed gets a fresh entry, which is added to the
			// list so SaveConfig writes it.
			if (CommonConfigModel.Instance == null) {
				CommonConfigModel cfg = EnvironmentSpecificConfigs.Find(a => a.HostName == hostName);
				if (cfg == null) {
					cfg = new CommonConfigModel { HostName = hostName };
					EnvironmentSpecificConfigs.Add(cfg);
				}
				CommonConfigModel.Instance = cfg;
			}
		}

		private void ResetToDefault()
		{
			Language = AppGlobal.EnvironmentInfo.IsJapaneseEnvironment ? "Japanese" : "English";
			EnvironmentSpecificConfigs = new List<CommonConfigModel>();
			BackgroundImagePath.Value = "";
			BackgroundImageLoadingDir = "";
			ColorConfigLoadingDir = "";
			LastExecutedAppVersion = null;
		}

		private bool LoadConfig()
		{
			if (!System.IO.File.Exists(ConfigFilePath)) {
				return false;
			}

			try {
				XElement root = XmlConfigFileHelper.Read(ConfigFilePath);
				// A missing attribute here, or a missing element below, throws and is caught. Any
				// incomplete file therefore counts as a failed load, and Initialize resets every
				// setting.
				string signature = root.Attribute("ConfigFileVersionSignature").Value;
				if (signature != ConfigFileVersionSignature) {
					Trace($"incompatible config file version, this:{ConfigFileVersionSignature} read:{signature}");
					return false;
				}

				Language = XmlHelper.ParseStringOrDefault(root.Element("Language"), "English");

				EnvironmentSpecificConfigs = root.Element("EnvironmentSpecificConfigs").Elements().Select(el => CommonConfigModel.FromXElement(el)).ToList();

				BackgroundImagePath.Value = root.Element("BackgroundImagePath").Value;
				BackgroundImageLoadingDir = root.Element("BackgroundImageLoadingDir").Value;
				ColorConfigLoadingDir = root.Element("ColorConfigLoadingDir").Value;
				LastExecutedAppVersion = root.Element("LastExecutedAppVersion").Value;

				Trace("loaded");
				return true;
			}
			catch (Exception ex) {
				Trace0(ex);
				return false;
			}
		}

		public void SaveConfig()
		{
			LastExecutedAppVersion = AppGlobal.EnvironmentInfo.AppVersionName;

			try {
				XElement root = new XElement("CommonConfig",
					new XAttribute("ConfigFileVersionSignature", ConfigFileVersionSignature),
					new XElement("Language", Language),
					new XElement("BackgroundImagePath", BackgroundImagePath.Value),
					new XElement("BackgroundImageLoadingDir", BackgroundImageLoadingDir),
					new XElement("ColorConfigLoadingDir", ColorConfigLoadingDir),
					new XElement("LastExecutedAppVersion", LastExecutedAppVersion),
					new XElement("EnvironmentSpecificConfigs", EnvironmentSpecificConfigs.Select(cfg => cfg.ToXElement()))
				);

				// The target directory is created before writing, so a save works even when the
				// folder does not exist yet.
				DiskUtils.EnsureDirectoryExists(System.IO.Path.GetDirectoryName(ConfigFilePath));
				XmlConfigFileHelper.Write(ConfigFilePath, root);
			}
			catch (Exception ex) {
				// Write failures are only traced; the caller gets no signal.
				Trace0(ex);
			}
		}
	}
}
