/*
 * Remembers the order of bank boxes and of banks within each box, separately for each banks root
 * directory, and persists it as XML in the config folder. StoreOrders snapshots a shelf's current
 * order in memory and SaveConfig writes all snapshots. LoadOrders sorts freshly scanned lists to
 * match a snapshot. Initialize must run first, because the dictionary the other methods use is
 * null until then.
 */
using ArcTraxEditor.Common.Base;
using ArcTraxEditor.Impl.AppGlobal;
using ArcTraxEditor.Impl.General;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    class BankShelfSummary
    {
        private string ConfigFilePath { get { return StorageDefs.ConfigRelativePath("BankShelfSummary.xml"); } }
        // Modif when making incompatible change.
        private string Revision = "Rev0";

        public static BankShelfSummary Instance { get; } = new BankShelfSummary();

        /// <summary>
        /// Keyed by the banks root directory path, as passed to StoreOrders and LoadOrders.
        /// </summary>
        Dictionary<string, ShelfInfo> ShelfInfos;

        class BoxInfo
        {
            public string BoxName { get; set; }
            public string[] BankNames { get; set; }
        }
        class ShelfInfo
        {
            public string ShelfName { get; set; }
            public BoxInfo[] BoxInfos { get; set; }
        }

        public void Initialize()
        {
            if (!LoadConfig())
                ShelfInfos = new Dictionary<string, ShelfInfo>();
        }

        /// <returns>True if vaild xml found.</returns>
        bool LoadConfig()
        {
            if (!File.Exists(ConfigFilePath))
                return false;
            try
            {
                XElement xconf = XmlConfigFileHelper.Read(ConfigFilePath);
                if (xconf.Name != "BankShelfSummary")
                    return false;
                if (!XmlConfigFileHelper.CheckSignature(xconf.Attribute("Revision"), Revision))
                    return false;
                XElement xshelfs = xconf.Element("ShelfInfos");
                ShelfInfos =
                    (from xshelf in xshelfs.Elements()
                     select new ShelfInfo
                     {
                         ShelfName = xshelf.Attribute("ShelfName").Value,
                         BoxInfos =
                            (from xbox in xshelf.Element("BoxInfos").Elements()
                             select new BoxInfo
                             {
                                 BoxName = xbox.Attribute("BoxName").Value,
                                 BankNames =
                                    (from xbank in xbox.Element("BankInfos").Elements()
                                     select xbank.Attribute("BankName").Value).ToArray()
                             }).ToArray()
                     }).ToDictionary(si => si.ShelfName);
                return true;
            }
            catch (Exception ex)
            {
                Utils.Trace0(ex);
                return false;
            }
        }

        public void SaveConfig()
        {
            // Writes the nesting ShelfInfos/ShelfInfo/BoxInfos/BoxInfo/BankInfos/BankInfo that
            // LoadConfig reads back.
            XElement xconf = new XElement("BankShelfSummary",
                new XAttribute("Revision", Revision),
                new XElement("ShelfInfos",
                    from si in ShelfInfos.Values
                    select new XElement("ShelfInfo",
                        new XAttribute("ShelfName", si.ShelfName),
                        new XElement("BoxInfos",
                            from bi in si.BoxInfos
                            select new XElement("BoxInfo",
                                new XAttribute("BoxName", bi.BoxName),
                                new XElement("BankInfos",
                                    from name in bi.BankNames
                                    select new XElement("BankInfo", new XAttribute("BankName", name)))))))
                );
            XmlConfigFileHelper.Write(ConfigFilePath, xconf);
        }

        /// <summary>
        /// Gives a name its saved position, or num - 1 when unsaved. For example, with refNames
        /// {a,b,c} and num 5, "b" gives 1 and "z" gives 4, placing unknown names after the saved
        /// ones with lower indexes. List.Sort is unstable, so several unknown names may not keep
        /// their scan order.
        /// </summary>
        private int GetIndexOrLast(string name, string[] refNames, int num)
        {
            int index = Array.IndexOf(refNames, name);
            if (index != -1)
                return index;
            return num - 1;
        }

        /// <summary>
        /// Does nothing for a root with no stored entry. Books are reordered only in boxes that
        /// have a saved entry, and boxes are reordered last.
        /// </summary>
        public void LoadOrders(string banksRootDir, List<BankBox> bankBoxes)
        {
            if (ShelfInfos.ContainsKey(banksRootDir))
            {
                ShelfInfo si = ShelfInfos[banksRootDir];
                bankBoxes.Iter(box =>
                {
                    var boxInfo = si.BoxInfos.FirstOrDefault(bi => bi.BoxName == box.BoxName);
                    if (boxInfo != null)
                    {
                        int bookNum = box.BankBooks.Count();
                        box.BankBooks.Sort((a, b) =>
                            GetIndexOrLast(a.Name, boxInfo.BankNames, bookNum) - GetIndexOrLast(b.Name, boxInfo.BankNames, bookNum));
                    }
                });
                var refBoxNames = si.BoxInfos.Select(bi => bi.BoxName).ToArray();
                int boxNum = bankBoxes.Count();
                bankBoxes.Sort((a, b) =>
                    GetIndexOrLast(a.BoxName, refBoxNames, boxNum) - GetIndexOrLast(b.BoxName, refBoxNames, boxNum));
            }
        }

        /// <summary>
        /// Replaces this root's entry in memory only; SaveConfig must run to persist it.
        /// </summary>
        public void StoreOrders(string banksRootDir, List<BankBox> bankBoxes)
        {
            var si = new ShelfInfo
            {
                ShelfName = banksRootDir,
                BoxInfos = bankBoxes.Select(box =>
                    new BoxInfo
                    {
                        BoxName = box.BoxName,
                        BankNames = box.BankBooks.Select(book => book.Name).ToArray()
                    }).ToArray()
            };
            ShelfInfos[si.ShelfName] = si;
        }
    }
}
