/*
 * Represents one program slot in a bank, with a name, a byte array of program data, an id and a
 * version string. An empty slot is marked by holding the shared DefaultData array itself; it is
 * written as an empty Program element and read back as a fresh default. Each mutator replaces
 * fields, sets Modified and raises DataChanged. The owning SynthBankModel later saves when any
 * slot is Modified and then clears the flags.
 */
using System;
using System.Xml.Linq;
using ArcTraxEditor.Common.Base;

namespace ArcTraxEditor.Impl.Models.ProgramBank
{
    internal class SynthProgramModel
    {
        public string Name { get; private set; }
        public byte[] Data { get; private set; }
        public string Id { get; private set; }
        public string Version { get; private set; }

        public bool HasData
        {
            // Compares references, not contents, so a separate array whose bytes equal DefaultData
            // still counts as data and is written out in full.
            get { return !ReferenceEquals(Data, SynthProgramDataModelHelper.DefaultData); }
        }
        public event Action DataChanged;

        public bool Modified { get; private set; }

        // ----------------

        private void SetModified()
        {
            Modified = true;
        }

        public void ResetModified()
        {
            Modified = false;
        }

        // ----------------

        public SynthProgramModel()
        {
            ResetToDefault();
            Modified = false;
        }

        public SynthProgramModel(XElement el)
        {
            ReadFromXElement(el);
            Modified = false;
        }

        // ----------------

        public void UpdateId()
        {
            Id = General.GuidHelper.CreateNewGuidString();
        }

        public void UpdateVersion()
        {
            Version = SynthProgramDataModelHelper.VersionCode;
        }

        // ----------------

        private void NotifyDataChanged()
        {
            DataChanged?.Invoke();
        }

        /// <summary>
        /// Also used for empty elements read from XML, so an empty slot gets a new random id on
        /// each load, unlike the DefaultGuidString that the file summary reports for it.
        /// </summary>
        private void ResetToDefault()
        {
            Data = SynthProgramDataModelHelper.DefaultData;
            Name = SynthProgramDataModelHelper.DefaultProgramName;
            UpdateId();
            UpdateVersion();
            ResetModified();
            NotifyDataChanged();
        }

        public void Clear()
        {
            ResetToDefault();
            SetModified();
        }

        public void Rename(string newName)
        {
            Name = newName;
            // Renaming always issues a new id, even when the name is unchanged.
            UpdateId();
            SetModified();
            NotifyDataChanged();
        }

        /// <param name="newName">null --- name unchanged</param>
        public void SetNewData(byte[] data, string newName = null)
        {
            Data = data;
            // The id changes only when a different name is supplied; new data under the same name
            // keeps the id but takes the current version.
            if (newName != null)
            {
                if (Name != newName)
                {
                    Name = newName;
                    UpdateId();
                }
            }
            UpdateVersion();
            SetModified();
            NotifyDataChanged();
        }

        public void SetData(byte[] data, string name, string id, string version = null)
        {
            // Unlike the other mutators, this one takes the id from the caller, and a null version
            // means the current version code.
            if (version == null)
                version = SynthProgramDataModelHelper.VersionCode;
            Data = data;
            Name = name;
            Id = id;
            Version = version;
            SetModified();
            NotifyDataChanged();
        }

        public void CopyFrom(SynthProgramModel b)
        {
            // Data is assigned by reference, so both models share one array, and both end up with
            // the same Id.
            Data = b.Data;
            Name = b.Name;
            Id = b.Id;
            Version = b.Version;
            SetModified();
            NotifyDataChanged();
        }

        public void SwapData(SynthProgramModel b)
        {
            var nameA = Name;
            var dataA = Data;
            var idA = Id;
            var versionA = Version;
            Name = b.Name;
            Data = b.Data;
            Id = b.Id;
            Version = b.Version;
            b.Name = nameA;
            b.Data = dataA;
            b.Id = idA;
            b.Version = versionA;
            // Both slots are fully swapped before either event fires, so handlers see the final
            // state of both.
            SetModified();
            b.SetModified();
            NotifyDataChanged();
            b.NotifyDataChanged();
        }




        public XElement WriteToXElement()
        {
            if (HasData)
            {
                return new XElement("Program", new XElement("Name", Name), new XElement("Id", Id), new XElement("Version", Version),
                    new XElement("Data", Convert.ToBase64String(Data)));
            }
            // An empty element marks an empty slot, and ReadFromXElement turns it back into the
            // default data.
            return new XElement("Program");
        }

        private void ReadFromXElement(XElement el)
        {
            if (el.HasElements)
            {
                Name = el.Element("Name").Value;
                Id = el.Element("Id").Value;
                Version = XmlHelper.ParseStringOrDefault(el.Element("Version"), SynthProgramDataModelHelper.VersionCode);
                // Version is optional and defaults to the current code, while a missing Name, Id
                // or Data element throws NullReferenceException.
                Data = Convert.FromBase64String(el.Element("Data").Value);
            }
            else
            {
                ResetToDefault();
            }
        }

        public static bool ValidateXElementData(XElement el)
        {
            try
            {
                if (el.Name != "Program")
                    return false;
                // An empty element is a valid empty slot. A filled slot needs a non-empty name, a
                // 32-character id and non-empty data, and a missing child element ends in the
                // catch as false.
                if (!el.HasElements)
                    return true;
                var name = el.Element("Name").Value;
                if (String.IsNullOrEmpty(name))
                    return false;
                var id = el.Element("Id").Value;
                if (id.Length != 32)
                    return false;
                var datastr = el.Element("Data").Value;
                if (String.IsNullOrEmpty(datastr))
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
    }

}
