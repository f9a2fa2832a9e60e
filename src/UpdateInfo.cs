/*
 * Parses the update_info.xml written by the installer into lists of features and new versions.
 * LoadFromXml reads each feature element's attributes into a FeatureInfo, whose property setters
 * convert the timestamp and the change type. The first newversion element becomes a VersionInfo.
 * Any missing element or attribute, or an unparsable version, makes the whole load return null
 * rather than a partial result.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using System;

namespace BraveLix
{
    class FeatureInfo
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public DateTime TimeStamp { get; private set; }
        public string TimeStampString
        {
            set
            {
                // The value is whole seconds added to the DateTime built from 1970, 1, 1, so
                // "86400" lands exactly one day after it. Empty or non-numeric text gives
                // default(DateTime).
                long nSeconds = 0;
                if (!String.IsNullOrEmpty(value) && long.TryParse(value, out nSeconds))
                {
                    TimeSpan timespan = TimeSpan.FromTicks(nSeconds * TimeSpan.TicksPerSecond);
                    TimeStamp = new DateTime(1970, 1, 1).Add(timespan);
                }
                else
                    TimeStamp = new DateTime();
            }
        }
        public string Digest { get; set; }
        public enum FeatureUpdateType : int
        {
            NotSet = 0,
            NewVersion = 1,
            NewFeature = 2,
            NewInstalledFeature = 3,
            NewKnownFeature = 4,
        }
        public FeatureUpdateType UpdateType { get; private set; }
        public string UpdateTypeString
        {
            set
            {
                // Matching is exact and case-sensitive. Any other text, such as "New", leaves
                // UpdateType unchanged, which is NotSet on a new object, and NewVersion is never
                // set here. A null value throws.
                if (value.Equals("newinstalled"))
                    UpdateType = FeatureUpdateType.NewInstalledFeature;
                else if (value.Equals("newknown"))
                    UpdateType = FeatureUpdateType.NewKnownFeature;
                else if (value.Equals("new"))
                    UpdateType = FeatureUpdateType.NewFeature;
            }
        }
    }

    class VersionInfo
    {
        private int Major { get; set; }
        private int Minor { get; set; }
        private int Build { get; set; } = -1;

        public VersionInfo(string version_str, string release_notes)
        {
            string[] ver_parts = version_str.Split('.');
            if (ver_parts.Length > 0)
                Major = Int32.Parse(ver_parts[0]);
            if (ver_parts.Length > 1)
                Minor = Int32.Parse(ver_parts[1]);
            if (ver_parts.Length > 2)
                Build = Int32.Parse(ver_parts[2]);

            ReleaseNotes = release_notes;
        }

        public string ReleaseNotes { get; private set; }

        public override string ToString()
        {
            if (Build < 0)
                return String.Format("{0}.{1}", Major, Minor);
            return String.Format("{0}.{1}.{2}", Major, Minor, Build);
        }
    }

    class UpdateInfo
    {
        public List<VersionInfo> Versions { get; private set; } = new List<VersionInfo>();
        public List<FeatureInfo> Features { get; private set; } = new List<FeatureInfo>();
        private UpdateInfo()
        {
        }

        public static UpdateInfo LoadFromXml(string xmlFilePath)
        {
            UpdateInfo info = new UpdateInfo();
            try
            {
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                XElement data;
                using (XmlReader reader = XmlReader.Create(xmlFilePath, settings))
                    data = XDocument.Load(reader).Element("data");
                // A root other than data leaves data null, and this call then throws into the
                // catch.
                foreach (XElement elem in data.Elements("feature"))
                {
                    FeatureInfo fi = new FeatureInfo()
                    {
                        Name = elem.Attribute("name").Value,
                        Description = elem.Attribute("desc").Value,
                        Digest = elem.Attribute("digest").Value,
                        TimeStampString = elem.Attribute("timestamp").Value,
                        UpdateTypeString = elem.Attribute("change-type").Value,
                    };
                    info.Features.Add(fi);
                }
                // Only the first newversion element is read, and its text content becomes the
                // release notes.
                XElement newver = data.Element("newversion");
                if (newver != null)
                {
                    VersionInfo vi = new VersionInfo(newver.Attribute("ver").Value, newver.Value);
                    info.Versions.Add(vi);
                }
                return info;
            }
            catch (Exception)
            {
            }

            // Reached after any exception, so callers get null instead of an UpdateInfo holding
            // the entries parsed so far.
            return null;
        }
    }
}
