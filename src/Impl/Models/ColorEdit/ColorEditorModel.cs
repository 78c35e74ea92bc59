/*
 * The colours that the user can edit: the SolidColorBrush resources of the editor's panes, each an
 * entry named by its resource key. A colour set on an entry replaces that resource in every pane,
 * and the user's colours are kept in an XML file of key and ARGB value.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.General;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Linq;

namespace ArcTraxEditor.Impl.Models.ColorEdit
{
    internal class ColorEditorModel
    {
        public static ColorEditorModel Instance { get; } = new ColorEditorModel();

        const string Signature = "ColorConfig_V100";

        const string PanelBackgroundKeyPrefix = "PanelBackground";

        public static string UserColorConfigFilePath => StorageDefs.ConfigRelativePath("ColorConfig.xml");

        public ColorEditEntry[] EditEntries { get; private set; } = new ColorEditEntry[0];

        readonly List<UserControl> panes = new List<UserControl>();

        readonly Dictionary<string, Color> defaultColors = new Dictionary<string, Color>();

        public void AddSubOrdinalPanes(UserControl[] subPanes)
        {
            panes.AddRange(subPanes);
            var brushes =
                from pane in subPanes
                from key in pane.Resources.Keys.OfType<string>()
                let brush = pane.Resources[key] as SolidColorBrush
                where brush != null && !ResourceMarker.GetIsOptOuted(brush) && !defaultColors.ContainsKey(key)
                orderby ResourceMarker.GetSortOrder(brush)
                select new { key, brush.Color };
            var entries = new List<ColorEditEntry>(EditEntries);
            foreach (var b in brushes.ToArray())
            {
                defaultColors[b.key] = b.Color;
                var entry = new ColorEditEntry(b.key, b.key, b.Color);
                entry.ColorChanged += e => SetEditEntryColor(e, e.MColor);
                entries.Add(entry);
            }
            EditEntries = entries.ToArray();
        }

        public void SetEditEntryColor(ColorEditEntry entry, Color color)
        {
            panes.Iter(pane => pane.Resources[entry.ResourceKey] = new SolidColorBrush(color));
        }

        public void LoadDefaultColorConfig()
        {
            EditEntries.Iter(entry => entry.MColor = defaultColors[entry.ResourceKey]);
        }

        public void UpdatePanelAlpha(bool reset)
        {
            EditEntries.Where(entry => entry.ResourceKey.StartsWith(PanelBackgroundKeyPrefix))
                .Iter(entry => entry.bAlpha = (byte)(reset ? 0xFF : 0xA0));
        }

        public bool LoadDataFromFile(string path, bool showError)
        {
            try
            {
                var root = XmlConfigFileHelper.Read(path);
                if (!XmlConfigFileHelper.CheckSignature(root.Attribute("Signature"), Signature))
                {
                    throw new Exception("incompatible color config file");
                }
                var colors = root.Elements("Color").ToDictionary(
                    el => el.Attribute("Key").Value,
                    el => (Color)ColorConverter.ConvertFromString(el.Attribute("Argb").Value));
                EditEntries.Where(entry => colors.ContainsKey(entry.ResourceKey))
                    .Iter(entry => entry.MColor = colors[entry.ResourceKey]);
                return true;
            }
            catch (Exception ex)
            {
                if (showError)
                {
                    AppDialogs.ShowErrorDialog("an error occured while loading color config file " + path, ex);
                }
                return false;
            }
        }

        public bool SaveDataToFile(string path, bool showError)
        {
            try
            {
                XmlConfigFileHelper.Write(path, new XElement("ColorConfig",
                    new XAttribute("Signature", Signature),
                    EditEntries.Select(entry => new XElement("Color",
                        new XAttribute("Key", entry.ResourceKey),
                        new XAttribute("Argb", entry.MColor.ToString())))));
                return true;
            }
            catch (Exception ex)
            {
                if (showError)
                {
                    AppDialogs.ShowErrorDialog("an error occured while saving color config file " + path, ex);
                }
                return false;
            }
        }
    }
}
