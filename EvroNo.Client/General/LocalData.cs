/*
 * Persists per-user client settings as an XML file named by the common LocalDataFileName under the
 * product user folder: the working folder, the last server and login id, the main window geometry,
 * the navigation bar width, the last session id and the known server and login id lists. The
 * constructor and Load both seed the login id and server defaults, so those defaults survive a
 * missing or partial file. Save writes all of these elements each time, and Load reads back only
 * the elements that have text. BatchImportFiles is neither read nor written here. Both methods
 * report failure by returning false instead of throwing.
 */
using System.IO;
using EvroNo.Client.Interfaces;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using EvroNo.Common;

namespace EvroNo.Client.General
{
    public class LocalData : ILocalData
    {
        /// <summary>
        /// The lists are readonly and exposed by reference, so Load refills the same instances that
        /// callers may already hold.
        /// </summary>
        private readonly List<string> _knownServers;
        private readonly List<string> _knownLoginIds;

        public string WorkingFolder { get; set; }
        public string LastServer { get; set; }
        public string LastLoginId { get; set; }
        public List<string> KnownLoginIds { get { return _knownLoginIds; } }
        public List<string> KnownServers { get { return _knownServers; } }
        public double MainWindowTop { get; set; }
        public double MainWindowLeft { get; set; }
        public double MainWindowWidth { get; set; }
        public double MainWindowHeight { get; set; }
        public bool MainWindowMaximized { get; set; }
        public double NavigationBarWidth { get; set; }
        public Guid LastSessionId { get; set; }
        public List<string> BatchImportFiles { get; set; }

        public LocalData()
        {
            _knownServers = new List<string>();
            _knownLoginIds = new List<string>();
            
            // The default is the common WorkingFolderName inside the user's Personal (Documents)
            // folder; a WorkingFolder element read by Load replaces it.
            WorkingFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), EvroNo.Common.Constants.WorkingFolderName);
            // EvroNo.Client is searched before the using directives, so the unqualified Constants
            // here is EvroNo.Client.Constants. That is why the common values are spelled out in
            // full.
            LastLoginId = Constants.DefaultLastLoginId;
            LastServer = Constants.DefaultLastServer;
        }

        /// <summary>
        /// Returns true only when the file exists and every read succeeds. If a parse throws
        /// partway through, the fields read before it stay set and the lists may be partly filled.
        /// </summary>
        public bool Load()
        {
            // The lists and login defaults are reset first, so a reload never mixes old entries
            // with the file's and a missing file yields the default server and login id.
            KnownServers.Clear();
            KnownLoginIds.Clear();

            LastLoginId = Constants.DefaultLastLoginId;
            LastServer = Constants.DefaultLastServer;

            var fullPath = Path.Combine(Helper.GetProductUserFolder(), EvroNo.Common.Constants.LocalDataFileName);
            if (File.Exists(fullPath))
            {
                try
                {
                    var document = new XmlDocument();
                    // A null XmlResolver stops the loader from fetching external resources such as
                    // DTDs or external entities.
                    document.XmlResolver = null;
                    document.Load(fullPath);

                    // Each value is applied only if its element exists and has a first child,
                    // which for a text element is its text node. An empty <WorkingFolder/>
                    // therefore keeps the current value.
                    var node = document.SelectSingleNode("/Local/WorkingFolder");
                    if ((node != null) && (node.FirstChild != null))
                        WorkingFolder = node.FirstChild.Value;

                    node = document.SelectSingleNode("/Local/LastServer");
                    if ((node != null) && (node.FirstChild != null))
                        LastServer = node.FirstChild.Value;

                    node = document.SelectSingleNode("/Local/LastLoginId");
                    if ((node != null) && (node.FirstChild != null))
                        LastLoginId = node.FirstChild.Value;

                    node = document.SelectSingleNode("/Local/MainWindowTop");
                    // A value that fails to parse throws into the catch below, so one bad number
                    // makes the whole Load return false.
                    if ((node != null) && (node.FirstChild != null))
                        MainWindowTop = double.Parse(node.FirstChild.Value);

                    node = document.SelectSingleNode("/Local/MainWindowLeft");
                    if ((node != null) && (node.FirstChild != null))
                        MainWindowLeft = double.Parse(node.FirstChild.Value);

                    node = document.SelectSingleNode("/Local/MainWindowWidth");
                    if ((node != null) && (node.FirstChild != null))
                        MainWindowWidth = double.Parse(node.FirstChild.Value);

                    node = document.SelectSingleNode("/Local/MainWindowHeight");
                    if ((node != null) && (node.FirstChild != null))
                        MainWindowHeight = double.Parse(node.FirstChild.Value);

                    node = document.SelectSingleNode("/Local/MainWindowMaximized");
                    // bool.Parse accepts True or False in any letter case, matching what
                    // bool.ToString writes in Save.
                    if ((node != null) && (node.FirstChild != null))
                        MainWindowMaximized = bool.Parse(node.FirstChild.Value);

                    node = document.SelectSingleNode("/Local/NavigationBarWidth");
                    if ((node != null) && (node.FirstChild != null))
                        NavigationBarWidth = double.Parse(node.FirstChild.Value);

                    node = document.SelectSingleNode("/Local/LastSessionId");
                    // Guid.ToString in Save writes 32 hex digits grouped 8-4-4-4-12, a format that
                    // Guid.Parse reads back.
                    if ((node != null) && (node.FirstChild != null))
                        LastSessionId = Guid.Parse(node.FirstChild.Value);


                    // SelectNodes returns an empty list when nothing matches, so absent lists stay
                    // empty, and entries without text are skipped rather than added as null.
                    var serverNodes = document.SelectNodes("/Local/KnownServers/KnownServer");
                    if (serverNodes != null)
                    {
                        foreach (var serverNode in serverNodes.Cast<XmlNode>().Where(listNode => listNode.FirstChild != null))
                        {
                            KnownServers.Add(serverNode.FirstChild.Value);
                        }
                    }

                    serverNodes = document.SelectNodes("/Local/KnownLoginIds/KnownLoginId");
                    if (serverNodes != null)
                    {
                        foreach (var serverNode in serverNodes.Cast<XmlNode>().Where(listNode => listNode.FirstChild != null))
                        {
                            KnownLoginIds.Add(serverNode.FirstChild.Value);
                        }
                    }

                    return true;                    
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// The whole document is built in memory before anything touches disk. Returns false if
        /// creating the folder or saving throws.
        /// </summary>
        public bool Save()
        {
            var fullPath = Path.Combine(Helper.GetProductUserFolder(), EvroNo.Common.Constants.LocalDataFileName);

            var document = new XmlDocument();
            var localNode = document.AppendChild(document.CreateElement("Local"));

            var node = localNode.AppendChild(document.CreateElement("WorkingFolder"));
            node.AppendChild(document.CreateTextNode(WorkingFolder));

            node = localNode.AppendChild(document.CreateElement("LastServer"));
            node.AppendChild(document.CreateTextNode(LastServer));

            node = localNode.AppendChild(document.CreateElement("LastLoginId"));
            node.AppendChild(document.CreateTextNode(LastLoginId));

            node = localNode.AppendChild(document.CreateElement("MainWindowTop"));
            // Numbers are written with the current culture's formatting, and the Parse calls in
            // Load read them back under the culture that is current then.
            node.AppendChild(document.CreateTextNode(MainWindowTop.ToString()));

            node = localNode.AppendChild(document.CreateElement("MainWindowLeft"));
            node.AppendChild(document.CreateTextNode(MainWindowLeft.ToString()));

            node = localNode.AppendChild(document.CreateElement("MainWindowWidth"));
            node.AppendChild(document.CreateTextNode(MainWindowWidth.ToString()));

            node = localNode.AppendChild(document.CreateElement("MainWindowHeight"));
            node.AppendChild(document.CreateTextNode(MainWindowHeight.ToString()));

            node = localNode.AppendChild(document.CreateElement("MainWindowMaximized"));
            node.AppendChild(document.CreateTextNode(MainWindowMaximized.ToString()));

            node = localNode.AppendChild(document.CreateElement("NavigationBarWidth"));
            node.AppendChild(document.CreateTextNode(NavigationBarWidth.ToString()));

            node = localNode.AppendChild(document.CreateElement("LastSessionId"));
            node.AppendChild(document.CreateTextNode(LastSessionId.ToString()));

            // Writes one child per entry in list order, and Load reads them back in document
            // order, so the order survives a round trip.
            var serversNode = localNode.AppendChild(document.CreateElement("KnownServers"));
            foreach (var server in KnownServers)
            {
                XmlNode serverNode = serversNode.AppendChild(document.CreateElement("KnownServer"));
                serverNode.AppendChild(document.CreateTextNode(server));
            }

            serversNode = localNode.AppendChild(document.CreateElement("KnownLoginIds"));
            foreach (var loginId in KnownLoginIds)
            {
                XmlNode serverNode = serversNode.AppendChild(document.CreateElement("KnownLoginId"));
                serverNode.AppendChild(document.CreateTextNode(loginId));
            }

            try
            {
                // The product user folder may not exist yet, so it is created before the save.
                if (!Directory.Exists(Path.GetDirectoryName(fullPath)))
                    Directory.CreateDirectory(Path.GetDirectoryName(fullPath));

                document.Save(fullPath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
