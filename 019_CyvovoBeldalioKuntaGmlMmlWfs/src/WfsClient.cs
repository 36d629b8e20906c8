/*
 * Holds the client state for a WFS service: the address, the credentials, the selected CRS, a
 * fetch box and point, and the list of CRS entries the server offers. Each single value sits in a
 * NotifyObject that forwards changes to this object's PropertyChanged, so bound controls follow
 * it. RequestCapabilities sends a GetCapabilities request, fills Epsgs through ExtractEpsgs and
 * sets GetCapabilitiesOk. It logs the request, the response and any exception to the temp MMLWFS
 * folder.
 */
namespace Cyvovo.Beldalio.KuntaGml.MmlWfs
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Net;
    using System.Xml;
    using Garnotro.Base.Drawing.Extensions;
    using VidLibNet;

    public class WfsClient : INotifyPropertyChanged
    {
        protected NotifyObject<string> _url;
        protected NotifyObject<string> _user;
        protected NotifyObject<string> _pwd;
        /// <summary>
        /// Owned and cleared here; binding to it lets list controls refresh when entries are added
        /// or the list is cleared.
        /// </summary>
        protected BindingList<Epsg> _epsgs = new BindingList<Epsg>();
        protected NotifyObject<Epsg> _selectedEpsg;
        protected NotifyObject<BoundingBox> _boundariesAndIdsFetchBbox;
        protected NotifyObject<Point3d> _markingsFetchPoint;

        public delegate void HandleResponseDelegate(XmlDocument doc);
        public HandleResponseDelegate HandleResponse;

        private NotifyObject<bool> _getCapabilitiesOk;

        private NumberFormatInfo nfi = NumberFormatInfo.InvariantInfo;

        public WfsClient()
        {
            _url = new NotifyObject<string>("", () => ServiceUrl, this, RaisePropertyChanged);
            _user = new NotifyObject<string>("", () => User, this, RaisePropertyChanged);
            _pwd = new NotifyObject<string>("", () => Pwd, this, RaisePropertyChanged);
            // The default selection comes from the factory for EPSG:3067, so it has a description
            // and SwitchXy false even before any capabilities arrive. It is not added to Epsgs.
            _selectedEpsg = new NotifyObject<Epsg>(EpsgFactory.Create("EPSG:3067"), () => SelectedEpsg, this, RaisePropertyChanged);
            _getCapabilitiesOk = new NotifyObject<bool>(false, () => GetCapabilitiesOk, this, RaisePropertyChanged);
            // No fetch box or point exists until something assigns one.
            _boundariesAndIdsFetchBbox = new NotifyObject<BoundingBox>(null, () => BoundariesAndIdsFetchBbox, this, RaisePropertyChanged);
            _markingsFetchPoint = new NotifyObject<Point3d>(null, () => MarkingsFetchPoint, this, RaisePropertyChanged);
        }

        public string ServiceUrl
        {
            get
            {
                return _url.Value;
            }
            set
            {
                _url.Value = value;
            }
        }

        public string User
        {
            get
            {
                return _user.Value;
            }
            set
            {
                _user.Value = value;
            }
        }

        public string Pwd
        {
            get
            {
                return _pwd.Value;
            }
            set
            {
                _pwd.Value = value;
            }
        }

        public Epsg SelectedEpsg
        {
            get
            {
                return _selectedEpsg.Value;
            }
            set
            {
                _selectedEpsg.Value = value;
            }
        }

        public BoundingBox BoundariesAndIdsFetchBbox
        {
            get
            {
                return _boundariesAndIdsFetchBbox.Value;
            }
            set
            {
                _boundariesAndIdsFetchBbox.Value = value;
            }
        }

        public Point3d MarkingsFetchPoint
        {
            get
            {
                return _markingsFetchPoint.Value;
            }
            set
            {
                _markingsFetchPoint.Value = value;
            }
        }

        public BindingList<Epsg> Epsgs
        {
            // There is no setter, so callers can change the list's contents but not replace the
            // list.
            get
            {
                return _epsgs;
            }
        }

        public bool GetCapabilitiesOk
        {
            get
            {
                return _getCapabilitiesOk.Value;
            }
            set
            {
                _getCapabilitiesOk.Value = value;
            }
        }

        public bool RequestCapabilities()
        {
            // Cleared first, so after a failed request the list holds at most what ExtractEpsgs
            // added before failing, never the previous entries.
            _epsgs.Clear();
            try
            {
                // _url is a NotifyObject whose ToString returns the stored address, so an address
                // A becomes "A?SERVICE=WFS&VERSION=1.1.0&REQUEST=GetCapabilities".
                string urlWithParameters = string.Format("{0}?SERVICE=WFS&VERSION=1.1.0&REQUEST=GetCapabilities", _url);
                // The request log and the response log share this id, so their file names can be
                // matched.
                string id = Path.GetRandomFileName();
                WriteLogToTemp("GetCapabilities", id, urlWithParameters);

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(urlWithParameters);
                req.Method = "GET";
                // Credentials are attached only when the user name is not empty.
                if (User != string.Empty)
                {
                    req.Credentials = new NetworkCredential(User, Pwd);
                    req.PreAuthenticate = true;
                }

                HttpWebResponse rsp = (HttpWebResponse)req.GetResponse();
                StreamReader sr = new StreamReader(rsp.GetResponseStream());
                string response = sr.ReadToEnd();

                XmlDocument rdoc = new XmlDocument();
                // With no resolver, external DTDs and entities that the response refers to are not
                // fetched while parsing.
                rdoc.XmlResolver = null;
                rdoc.LoadXml(response);
                WriteLogToTemp("GetCapabilities", id, rdoc);

                ExtractEpsgs(rdoc);
                // Reached only when every step above succeeded; setting the flag to the value it
                // already has raises PropertyNotChanged rather than PropertyChanged.
                GetCapabilitiesOk = true;
            }
            catch (Exception e)
            {
                // Any failure, whether from the network, an HTTP error status, XML parsing or a
                // missing capabilities node, is logged under a fresh id and becomes a false result
                // instead of an exception.
                WriteLogToTemp("GetCapabilities", Path.GetRandomFileName(), e.ToString());
                GetCapabilitiesOk = false;
            }

            return GetCapabilitiesOk;
        }

        protected void ExtractEpsgs(XmlDocument doc)
        {
            var nsmgr = Cyvovo.Beldalio.KuntaGml.Common.XmlHelper.NamespaceManager;

            // Only the first FeatureType is read. Its DefaultSRS becomes the first entry of Epsgs,
            // and its OtherSRS values follow in document order. The wfs prefix must be defined in
            // the shared namespace manager, or the query throws.
            XmlNode featTypeNode = doc.SelectSingleNode("/wfs:WFS_Capabilities/wfs:FeatureTypeList/wfs:FeatureType", nsmgr);
            XmlNode defaultSRSNode = featTypeNode.SelectSingleNode("wfs:DefaultSRS", nsmgr);
            // A missing FeatureType or DefaultSRS throws a NullReferenceException here, which
            // RequestCapabilities catches.
            _epsgs.Add(EpsgFactory.Create(defaultSRSNode.InnerText));
            foreach (XmlNode node in featTypeNode.SelectNodes("wfs:OtherSRS", nsmgr))
            {
                // Names in URN form are skipped, so "EPSG:3047" is added while
                // "urn:ogc:def:crs:EPSG::3047" is not. Entries that repeat the default are not
                // removed.
                if (!node.InnerText.StartsWith("urn:ogc:def:crs:"))
                {
                    _epsgs.Add(EpsgFactory.Create(node.InnerText));
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(sender, e);
            }
        }

        public static void WriteLogToTemp(string typename, string id, string urlWithParameters)
        {
            // Any I/O error is swallowed, so logging never interrupts the caller.
            try
            {
                // Only the part after the last colon names the file, so "ns:Type" yields "Type"
                // and "GetCapabilities" stays as it is.
                string name = typename.Split(':').Last();
                string path = Path.Combine(Path.GetTempPath(), "MMLWFS");
                // The file stem is the name, the local time to the second and the id without its
                // extension. The request and response of one call share the id, and the .txt and
                // .xml extensions keep their files apart.
                string file = name + "_" + DateTime.Now.ToString("yyyyMMdd_HH_mm_ss") + "_" + Path.GetFileNameWithoutExtension(id);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // An existing file with the same name is overwritten.
                File.WriteAllLines(Path.Combine(path, file + ".txt"), new string[] { urlWithParameters });
            }
            catch { }
        }

        public static void WriteLogToTemp(string typename, string id, XmlDocument rdoc)
        {
            try
            {
                string name = typename.Split(':').Last();
                string path = Path.Combine(Path.GetTempPath(), "MMLWFS");
                string file = name + "_" + DateTime.Now.ToString("yyyyMMdd_HH_mm_ss") + "_" + Path.GetFileNameWithoutExtension(id);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                // Saves the parsed document rather than the raw response text.
                rdoc.Save(Path.Combine(path, file + ".xml"));
            }
            catch { }
        }

  }
}
