// Stand-in for the national plan data store ("kaatio") that 010 NationalSchemaExporter uploads a
// plan to: a small HTTP server on 127.0.0.1 that takes a plan file posted as a multipart form
// (POST /v1/store), gives each of its features an objectIdentifier (kept from the upload when it
// has one, else the one the store gave its producerSpecificIdentifier before, else a new one) and
// the gml:id "id-<objectIdentifier>", points the references at the new ids, keeps the plan in its
// data folder (ids.txt: the identifiers it gave; <objectIdentifier of the plan>.xml: the plan) and
// answers with the plan so identified. A request that is not such a plan gets 400, one line each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace KaatioStore
{
    public class Server
    {
        private static readonly XNamespace Gml = "http://www.opengis.net/gml/3.2";
        private static readonly XNamespace Xlink = "http://www.w3.org/1999/xlink";

        private readonly HttpListener listener = new HttpListener();
        private readonly string dataFolder;
        private readonly TextWriter log;
        private readonly object storeLock = new object();

        public Server(int port, string dataFolder, TextWriter log)
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            this.dataFolder = dataFolder;
            this.log = log;
            Directory.CreateDirectory(dataFolder);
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

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            int status = 200;
            string answer;
            try
            {
                if (request.HttpMethod != "POST" || request.Url.AbsolutePath.TrimEnd('/') != "/v1/store")
                    throw new InvalidDataException("POST a plan to /v1/store");
                byte[] body;
                using (var memory = new MemoryStream())
                {
                    request.InputStream.CopyTo(memory);
                    body = memory.ToArray();
                }
                lock (storeLock)
                    answer = Store(FormFile(body, request.ContentType));
            }
            catch (Exception ex) when (ex is InvalidDataException || ex is System.Xml.XmlException)
            {
                status = 400;
                answer = ex.Message;
            }
            log.WriteLine(status + " " + request.HttpMethod + " " + request.Url.AbsolutePath);
            var bytes = Encoding.UTF8.GetBytes(answer);
            response.StatusCode = status;
            response.ContentType = status == 200 ? "application/xml; charset=utf-8" : "text/plain; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        /// <summary>The content of the first file of a multipart/form-data body.</summary>
        private static string FormFile(byte[] body, string contentType)
        {
            var boundary = contentType?.Split(';').Select(p => p.Trim()).FirstOrDefault(p => p.StartsWith("boundary="))?.Substring(9).Trim('"');
            if (boundary == null)
                throw new InvalidDataException("multipart/form-data expected");
            var text = Encoding.UTF8.GetString(body);
            int start = text.IndexOf("--" + boundary, StringComparison.Ordinal);
            int headersEnd = start < 0 ? -1 : text.IndexOf("\r\n\r\n", start, StringComparison.Ordinal);
            int end = headersEnd < 0 ? -1 : text.IndexOf("\r\n--" + boundary, headersEnd, StringComparison.Ordinal);
            if (end < 0)
                throw new InvalidDataException("no file in the form");
            return text.Substring(headersEnd + 4, end - headersEnd - 4).TrimStart('\uFEFF');
        }

        private string Store(string planText)
        {
            var plan = XDocument.Parse(planText);
            var features = plan.Root.Elements().Where(e => e.Name.LocalName == "featureMember").SelectMany(m => m.Elements()).ToList();
            if (!features.Any(f => f.Name.LocalName == "SpatialPlan"))
                throw new InvalidDataException("no SpatialPlan in the plan");

            var idsFile = Path.Combine(dataFolder, "ids.txt");
            var given = File.Exists(idsFile)
                ? File.ReadAllLines(idsFile).Select(l => l.Split('\t')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1])
                : new Dictionary<string, string>();
            var newIds = new Dictionary<string, string>();
            string planIdentifier = null;
            foreach (var feature in features)
            {
                var ns = feature.Name.Namespace;
                var producerId = feature.Element(ns + "producerSpecificIdentifier");
                var objectId = feature.Element(ns + "objectIdentifier");
                string identifier = objectId?.Value;
                if (string.IsNullOrEmpty(identifier) && (producerId == null || !given.TryGetValue(producerId.Value, out identifier)))
                    identifier = Guid.NewGuid().ToString();
                if (producerId != null)
                    given[producerId.Value] = identifier;
                if (objectId == null)
                {
                    objectId = new XElement(ns + "objectIdentifier");
                    if (producerId != null)
                        producerId.AddAfterSelf(objectId);
                    else
                        feature.AddFirst(objectId);
                }
                objectId.Value = identifier;
                var gmlId = feature.Attribute(Gml + "id");
                if (gmlId != null)
                {
                    newIds["#" + gmlId.Value] = "#id-" + identifier;
                    gmlId.Value = "id-" + identifier;
                }
                if (feature.Name.LocalName == "SpatialPlan")
                    planIdentifier = identifier;
            }
            foreach (var href in plan.Descendants().Attributes(Xlink + "href"))
                if (newIds.TryGetValue(href.Value, out var newId))
                    href.Value = newId;

            File.WriteAllLines(idsFile, given.Select(p => p.Key + "\t" + p.Value));
            plan.Save(Path.Combine(dataFolder, planIdentifier + ".xml"));
            return plan.Declaration + Environment.NewLine + plan.Root;
        }
    }
}
