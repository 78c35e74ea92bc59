/*
 * The settings that CommonConfigManager keeps per host: the editor's width, whether the screen
 * keyboard shows and whether the knobs animate. Instance is the set of the host the editor runs in.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Common.ModelBase;
using System.Xml.Linq;

namespace ArcTraxEditor.Impl.Models
{
	internal class CommonConfigModel
	{
		public static CommonConfigModel Instance { get; set; }

		public string HostName { get; set; }

		public PInteger EditorPanelWidth { get; } = new PInteger(1000, 500, 2000);

		public PBoolean IsScreenKeyboardVisible { get; } = new PBoolean(true);

		public PBoolean IsAnimationOn { get; } = new PBoolean(true);

		public static CommonConfigModel FromXElement(XElement el)
		{
			var cfg = new CommonConfigModel { HostName = XmlHelper.ParseString(el.Attribute("HostName")) };
			cfg.EditorPanelWidth.Value = XmlHelper.ParseIntOrDefault(el.Element("EditorPanelWidth"), cfg.EditorPanelWidth.Value);
			cfg.IsScreenKeyboardVisible.Value = XmlHelper.ParseBoolOrDefault(el.Element("IsScreenKeyboardVisible"), cfg.IsScreenKeyboardVisible.Value);
			cfg.IsAnimationOn.Value = XmlHelper.ParseBoolOrDefault(el.Element("IsAnimationOn"), cfg.IsAnimationOn.Value);
			return cfg;
		}

		public XElement ToXElement()
		{
			return new XElement("CommonConfig",
				new XAttribute("HostName", HostName),
				new XElement("EditorPanelWidth", EditorPanelWidth.Value),
				new XElement("IsScreenKeyboardVisible", IsScreenKeyboardVisible.Value),
				new XElement("IsAnimationOn", IsAnimationOn.Value));
		}
	}
}
