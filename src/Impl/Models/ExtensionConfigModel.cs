/*
 * Options that the host reads when it loads the plug-in, before the editor starts: a change takes
 * effect only after the host loads the plug-in again, so HasChangd tells whether the value now
 * differs from the one read at start.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.General;
using System;
using System.IO;
using System.Xml.Linq;

namespace ArcTraxEditor.Impl.Models
{
	internal class ExtensionConfigModel
	{
		public static ExtensionConfigModel Instance { get; } = new ExtensionConfigModel();

		public PBoolean ExposeAllParametersToHost { get; } = new PBoolean(false);

		private bool loadedExposeAllParametersToHost;

		public bool HasChangd => ExposeAllParametersToHost.Value != loadedExposeAllParametersToHost;

		private ExtensionConfigModel()
		{
			LoadConfig();
		}

		public void LoadConfig()
		{
			string fpath = StorageDefs.ExtensionConfigFilePath;
			try {
				if (File.Exists(fpath)) {
					XElement root = XmlConfigFileHelper.Read(fpath);
					if (XmlConfigFileHelper.CheckSignature(root.Attribute("ConfigFileVersionSignature"), StorageDefs.ExtensionConfigFileVersionSignature)) {
						ExposeAllParametersToHost.Value = XmlHelper.ParseBoolOrDefault(root.Element("ExposeAllParametersToHost"), false);
					}
				}
			}
			catch (Exception ex) {
				Utils.Trace0(ex);
			}
			loadedExposeAllParametersToHost = ExposeAllParametersToHost.Value;
		}

		public void SaveConfig()
		{
			XmlConfigFileHelper.Write(StorageDefs.ExtensionConfigFilePath, new XElement("ExtensionConfig",
				new XAttribute("ConfigFileVersionSignature", StorageDefs.ExtensionConfigFileVersionSignature),
				new XElement("ExposeAllParametersToHost", ExposeAllParametersToHost.Value)));
		}
	}
}
