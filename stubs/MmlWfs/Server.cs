// Stand-in for the National Land Survey's cadastral WFS (WFS 1.1.0, features of ktjkiiwfs) that 019
// MmlWfsClient calls: a small HTTP server on 127.0.0.1 that answers GET requests for GetCapabilities
// and GetFeature from the features stored in its data file (ktj.xml, in EPSG:3067), to the user
// stored there, signed in with HTTP Basic. EPSG:3047 is the same projection with northing first:
// its boxes and answers have the axes swapped. Anything else gets an ows:ExceptionReport.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace MmlWfs
{
    public class Server
    {
        private const string Wfs = "http://www.opengis.net/wfs";
        private const string Gml = "http://www.opengis.net/gml";
        private const string Ows = "http://www.opengis.net/ows";
        // Spatial reference systems served: whether X is the northing.
        private static readonly Dictionary<string, bool> Srs = new Dictionary<string, bool>
        {
            { "EPSG:3067", false }, { "EPSG:3047", true }, { "urn:ogc:def:crs:EPSG::3067", false }
        };

        private readonly HttpListener listener = new HttpListener();
        private readonly XmlDocument data = new XmlDocument();
        private readonly XmlNamespaceManager ns;
        private readonly TextWriter log;

        public Server(int port, string dataFile, TextWriter log)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            data.Load(dataFile);
            ns = new XmlNamespaceManager(data.NameTable);
            ns.AddNamespace("wfs", Wfs);
            ns.AddNamespace("gml", Gml);
            this.log = log;
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); }
                    catch (Exception) { return; }
                    ThreadPool.QueueUserWorkItem(_ => Answer(context));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            Func<string, string> value = key => query.AllKeys.Where(k => k != null && k.Equals(key, StringComparison.OrdinalIgnoreCase)).Select(k => query[k]).FirstOrDefault() ?? "";
            var response = context.Response;
            if (!SignedIn(context.Request.Headers["Authorization"]))
            {
                log.WriteLine("401 " + context.Request.Url.Query);
                response.StatusCode = 401;
                response.AddHeader("WWW-Authenticate", "Basic realm=\"ktjkii\"");
                response.Close();
                return;
            }
            string answer;
            // GetFeature reads only typename, BBOX, MAXFEATURES and srsname. Other GetFeature
            // parameters WFS 1.1.0 defines, such as FILTER, FEATUREID, PROPERTYNAME and
            // RESULTTYPE, are ignored, so resultType=hits still returns the features themselves.
            string request = value("REQUEST");
            if (request == "GetCapabilities")
                answer = Capabilities();
            else if (request == "GetFeature")
                answer = Features(value("typename"), value("BBOX"), value("MAXFEATURES"), value("srsname"));
            else
                answer = Exception("OperationNotSupported", "Unknown request: " + request);
            log.WriteLine(request + " " + value("typename") + " " + value("BBOX") + " " + value("srsname") + ": " + answer.Length + " bytes");
            byte[] bytes = new UTF8Encoding(false).GetBytes(answer);
            response.ContentType = "text/xml; charset=utf-8";
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        private bool SignedIn(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic "))
                return false;
            string given = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6)));
            var root = data.DocumentElement;
            return given == root.GetAttribute("user") + ":" + root.GetAttribute("password");
        }

        /// <summary>The stored feature types, each in every served system, 3067 the default.</summary>
        private string Capabilities()
        {
            // The capabilities hold only the FeatureTypeList, with none of the other sections a
            // WFS 1.1.0 capabilities document has, such as OperationsMetadata or
            // Filter_Capabilities.
            var types = Members().Select(m => m.Name).Distinct();
            return "<wfs:WFS_Capabilities version=\"1.1.0\" xmlns:wfs=\"" + Wfs + "\"><wfs:FeatureTypeList>" +
                string.Concat(types.Select(t => "<wfs:FeatureType><wfs:Name>" + t + "</wfs:Name><wfs:DefaultSRS>EPSG:3067</wfs:DefaultSRS>" +
                    string.Concat(Srs.Keys.Skip(1).Select(s => "<wfs:OtherSRS>" + s + "</wfs:OtherSRS>")) + "</wfs:FeatureType>")) +
                "</wfs:FeatureTypeList></wfs:WFS_Capabilities>";
        }

        /// <summary>
        /// The features of the type that lie in or cross the box ("minx,miny,maxx,maxy[,srs]"), at
        /// most max of them, in the system srs.
        /// </summary>
        private string Features(string type, string bbox, string max, string srs)
        {
            var box = bbox.Split(',');
            string boxSrs = box.Length > 4 ? box[4] : srs;
            // A GetFeature without srsname gets an "Unsupported srsName" report rather than the
            // default EPSG:3067, because an empty srs is not a key of Srs. One with srsname but no
            // BBOX gets "Invalid BBOX", because the empty corner fails to parse, where a WFS would
            // return every feature of the type.
            if (!Srs.ContainsKey(srs) || !Srs.ContainsKey(boxSrs))
                return Exception("InvalidParameterValue", "Unsupported srsName: " + (Srs.ContainsKey(srs) ? boxSrs : srs));
            if (!Members().Any(m => m.Name == type))
                return Exception("InvalidParameterValue", "Unknown feature type: " + type);
            double[] corners;
            try { corners = box.Take(4).Select(c => double.Parse(c, CultureInfo.InvariantCulture)).ToArray(); }
            catch (FormatException) { return Exception("InvalidParameterValue", "Invalid BBOX: " + bbox); }
            if (Srs[boxSrs])
                corners = new[] { corners[1], corners[0], corners[3], corners[2] };
            int limit;
            var found = Members().Where(m => m.Name == type && Meets(m, corners));
            if (int.TryParse(max, out limit))
                found = found.Take(limit);

            var answer = new XmlDocument();
            var collection = answer.AppendChild(answer.CreateElement("wfs", "FeatureCollection", Wfs));
            foreach (XmlElement feature in found.ToList())
            {
                var member = collection.AppendChild(answer.CreateElement("gml", "featureMember", Gml));
                var copy = (XmlElement)member.AppendChild(answer.ImportNode(feature, true));
                if (Srs[srs])
                    foreach (XmlElement position in Positions(copy))
                        position.InnerText = string.Join(" ", Swapped(Numbers(position), Dimension(position)).Select(n => n.ToString("R", CultureInfo.InvariantCulture)));
            }
            return answer.OuterXml;
        }

        private IEnumerable<XmlElement> Members()
        {
            return data.SelectNodes("//wfs:FeatureCollection/gml:featureMember/*", ns).Cast<XmlElement>();
        }

        private IEnumerable<XmlElement> Positions(XmlElement feature)
        {
            return feature.SelectNodes(".//gml:pos | .//gml:posList", ns).Cast<XmlElement>();
        }

        private static List<double> Numbers(XmlElement position)
        {
            return position.InnerText.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToList();
        }

        private static int Dimension(XmlElement position)
        {
            if (position.LocalName == "posList")
                return position.GetAttribute("srsDimension") == "3" ? 3 : 2;
            return Math.Max(2, Numbers(position).Count);
        }

        private static IEnumerable<double> Swapped(List<double> numbers, int dimension)
        {
            for (int i = 0; i + 1 < numbers.Count; i += dimension)
            {
                yield return numbers[i + 1];
                yield return numbers[i];
                for (int k = 2; k < dimension && i + k < numbers.Count; k++)
                    yield return numbers[i + k];
            }
        }

        /// <summary>Whether the box of the feature's positions meets the box (minx, miny, maxx, maxy).</summary>
        private bool Meets(XmlElement feature, double[] box)
        {
            var points = Positions(feature).SelectMany(p =>
            {
                var n = Numbers(p);
                int d = Dimension(p);
                return Enumerable.Range(0, n.Count / d).Select(i => new[] { n[i * d], n[i * d + 1] });
            }).ToList();
            return points.Count > 0 && points.Min(p => p[0]) <= Math.Max(box[0], box[2]) && points.Max(p => p[0]) >= Math.Min(box[0], box[2])
                && points.Min(p => p[1]) <= Math.Max(box[1], box[3]) && points.Max(p => p[1]) >= Math.Min(box[1], box[3]);
        }

        private static string Exception(string code, string text)
        {
            return "<ows:ExceptionReport version=\"1.1.0\" xmlns:ows=\"" + Ows + "\"><ows:Exception exceptionCode=\"" + code +
                "\"><ows:ExceptionText>" + System.Security.SecurityElement.Escape(text) + "</ows:ExceptionText></ows:Exception></ows:ExceptionReport>";
        }
    }
}
