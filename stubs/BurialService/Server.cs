// Stand-in for the burial register web service (SOAP 1.1, document/literal wrapped, namespace
// http://www.innofactor.com/) that 014 BurialServiceReader calls: a small HTTP server on 127.0.0.1
// answering its twelve operations from the register in burialregister.xml.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace BurialService
{
    public class Server
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace Service = "http://www.innofactor.com/";

        // Operation: the register table it answers from, then the request elements after MaxResults in
        // the order they are sent and signed. RowIdentification of GetGraveAreaInfo is not signed.
        private static readonly Dictionary<string, string[]> Operations = new Dictionary<string, string[]>
        {
            { "GetCemetaries", new[] { "Cemeteries", "CongregationName" } },
            { "GetCemetarySections", new[] { "Sections", "CongregationName", "CemetaryCode" } },
            { "GetCemetarySectionRows", new[] { "SectionRows", "CongregationName", "CemetaryCode", "CemetarySectionName" } },
            { "GetGraves", new[] { "Graves", "OrderField", "CongregationName", "CemeteryCode", "CemeterySectionName" } },
            { "GetTreatments", new[] { "Treatments", "OrderField", "CongregationName", "CemeteryCode", "CemeterySectionName" } },
            { "GetDeceased", new[] { "Deceased", "orderfield", "CongregationName", "CemeteryCode", "CemeterySectionName" } },
            { "GetDeceasedByDeceasedName", new[] { "Deceased", "orderfield", "CongregationName", "CemeteryCode", "CemeterySectionName", "DeceasedName" } },
            { "GetGravesByDeceasedName", new[] { "Graves", "DeceasedName" } },
            { "GetGravesByContractNumber", new[] { "Graves", "ContractNumber" } },
            { "GetGravesByPossessorName", new[] { "Graves", "PossessoryName" } },
            { "GetGraveAreaInfo", new[] { "GraveAreas", "CongregationName", "CemeteryCode", "CemeterySectionName", "RowIdentification", "GraveIdentification" } },
        };

        // Register columns of the request elements whose names differ from them.
        private static readonly Dictionary<string, string> Columns = new Dictionary<string, string>
        {
            { "CemetaryCode", "CemeteryCode" },
            { "CemetarySectionName", "CemeterySectionName" },
            { "PossessoryName", "PossessorName" },
        };

        // Request elements searched as part of a name; the others must equal their column.
        private static readonly string[] Searched = { "DeceasedName", "PossessoryName" };

        private readonly DataSet register = new DataSet();
        private readonly HttpListener listener = new HttpListener();
        private readonly TextWriter log;

        public Server(int port, string registerFile, TextWriter log)
        {
            register.ReadXml(registerFile);
            this.log = log;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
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
                    Answer(context);
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            var operation = XDocument.Load(context.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
            string name = operation.Name.LocalName;
            Func<string, string> value = element => (string)operation.Element(Service + element) ?? "";
            log.WriteLine(name + " " + string.Join(" ", operation.Elements().Select(e => e.Name.LocalName + "=" + e.Value)));

            string result = name == "GetHashValue" ? Hash(value("ParamString")) : Query(name, value);

            var reply = new XDocument(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap),
                new XElement(Soap + "Body", new XElement(Service + (name + "Response"), new XElement(Service + (name + "Result"), result)))));
            context.Response.ContentType = "text/xml; charset=utf-8";
            using (var writer = new StreamWriter(context.Response.OutputStream, new UTF8Encoding(false)))
                reply.Save(writer);
        }

        private string Query(string name, Func<string, string> value)
        {
            string[] operation;
            if (!Operations.TryGetValue(name, out operation))
                return "error code 1: unknown operation " + name;
            var elements = operation.Skip(1).ToArray();

            var user = register.Tables["Users"].Select().FirstOrDefault(u => (string)u["UserName"] == value("UserName"));
            var signed = new[] { value("UserName"), user == null ? "" : (string)user["Password"], value("MaxResults") }
                .Concat(elements.Where(e => e != "RowIdentification").Select(value));
            if (user == null || Hash(string.Join("-", signed)) != value("HashValue"))
                return "error code 2: user name or hash value is not valid";

            var table = register.Tables[operation[0]];
            // Each non-empty element filters its column; the order field sorts by the column it names.
            IEnumerable<DataRow> rows = table.Select();
            foreach (var element in elements.Where(e => value(e) != "" && !e.Equals("OrderField", StringComparison.OrdinalIgnoreCase)))
            {
                string column = Columns.ContainsKey(element) ? Columns[element] : element;
                if (element == "DeceasedName" && table.TableName == "Graves")
                {
                    // Graves where a deceased of that name lies.
                    var deceased = register.Tables["Deceased"].Select().Where(d => Contains(d, column, value(element))).ToList();
                    rows = rows.Where(g => deceased.Any(d => (string)d["GraveIdentification"] == (string)g["Grave"] &&
                        new[] { "CongregationName", "CemeteryCode", "CemeterySectionName", "Row" }.All(c => (string)d[c] == (string)g[c])));
                }
                else if (Searched.Contains(element))
                    rows = rows.Where(r => Contains(r, column, value(element)));
                else
                    rows = rows.Where(r => (string)r[column] == value(element));
            }
            string order = elements.FirstOrDefault(e => e.Equals("OrderField", StringComparison.OrdinalIgnoreCase));
            if (order != null && value(order) != "" && table.Columns.Contains(value(order)))
                rows = rows.OrderBy(r => (string)r[value(order)], StringComparer.Ordinal);
            int max = int.Parse(value("MaxResults"));
            if (max > 0)
                rows = rows.Take(max);

            var answer = table.Clone();
            answer.TableName = "Table";
            foreach (var row in rows)
                answer.ImportRow(row);
            var data = new DataSet("NewDataSet");
            data.Tables.Add(answer);
            var text = new StringWriter();
            data.WriteXml(text, XmlWriteMode.WriteSchema);
            return text.ToString();
        }

        private static bool Contains(DataRow row, string column, string text)
        {
            return ((string)row[column]).IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        // The service's signature: SHA-256 of the Windows-1252 bytes of the text, in upper-case hex.
        private static string Hash(string text)
        {
            using (var sha = SHA256.Create())
                return string.Concat(sha.ComputeHash(Encoding.GetEncoding(1252).GetBytes(text)).Select(b => b.ToString("X2")));
        }
    }
}
