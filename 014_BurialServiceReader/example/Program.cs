// Example of the BurialServiceReader library:
//   BurialServiceExample.exe url congregation user password debugfolder query [args] [query [args] ...]
// Each query calls one public member of Innofactor on the same instance and prints the tables it returns.
using System;
using System.Data;
using System.IO;
using BurialServiceReader;
using BurialServiceReader.com.innofactor.test;

namespace BurialServiceExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Needs at least six arguments: the five connection values plus one query. With fewer,
            // it prints the usage text and exits with code 1.
            if (args.Length < 6)
            {
                Console.WriteLine("BurialServiceExample url congregation user password debugfolder query [args] ...");
                Console.WriteLine("queries: check | cemeteries | cemeteries-async | sections cemetery | rows cemetery section");
                Console.WriteLine("  area cemetery section row grave | graves order cemetery section | grave cemetery section row grave");
                Console.WriteLine("  treatments order cemetery section | grave-treatments cemetery section row grave");
                Console.WriteLine("  deceased order cemetery section | grave-deceased cemetery section row grave");
                Console.WriteLine("  deceased-by-name order cemetery section name | graves-by-deceased name | graves-by-contract number");
                Console.WriteLine("  graves-by-possessor name | hash text | max count | clear | save");
                return 1;
            }
            // The constructor takes the values in a different order from the command line:
            // congregation, user, password, then the url, then the debug folder.
            var reader = new Innofactor(args[1], args[2], args[3], args[0], args[4], 100);
            // Holds the most recent query result for "save". A failed query sets it to null
            // through Print. "check", "hash", "max" and "clear" leave it as it was.
            DataSet last = null;
            int i = 5;
            // Every call reads the current argument and advances the shared index, so each query
            // consumes exactly its own arguments. Example: "rows A 3 max 50" reads rows at 5, A
            // and 3 at 6 and 7, max at 8 and 50 at 9, and the loop ends at 10. A query given too
            // few arguments makes the index run past the end of args and throws.
            Func<string> next = () => args[i++];
            while (i < args.Length)
            {
                string query = next();
                Console.WriteLine("== " + query);
                switch (query)
                {
                    case "check":
                        bool ok = reader.CheckWebService(args[0]);
                        Console.WriteLine("CheckWebService: " + ok + ", OkUrl: " + reader.OkUrl + (ok ? "" : ", " + reader.ErrorViesti));
                        break;
                    case "cemeteries": last = Print(reader.GetCemetaries(), reader); break;
                    case "cemeteries-async":
                        // The proxy's Begin/End form of the call that GetCemetaries makes.
                        var proxy = new BurialWebService { Url = args[0] };
                        // The hash joins user, password, the reader's current MaxValue and
                        // congregation with dashes, so an earlier "max" changes both it and the
                        // request.
                        string hash = reader.laskeHashArvo(args[2] + "-" + args[3] + "-" + reader.MaxValue + "-" + args[1]);
                        string reply = proxy.EndGetCemetaries(proxy.BeginGetCemetaries(args[2], hash, reader.MaxValue, args[1], null, null));
                        last = new DataSet();
                        // ReadSchema takes the table layout from the schema inside the reply.
                        last.ReadXml(new StringReader(reply), XmlReadMode.ReadSchema);
                        // The result is already in last, so Print's return value is not needed
                        // here.
                        Print(last, reader);
                        break;
                    case "sections": last = Print(reader.GetCemetarySections(next()), reader); break;
                    case "rows": last = Print(reader.GetCemetarySectionRows(next(), next()), reader); break;
                    case "area": last = Print(reader.GetGraveAreaInfo(next(), next(), next(), next()), reader); break;
                    case "graves": last = Print(reader.GetGraves(next(), next(), next()), reader); break;
                    case "grave": last = Print(reader.GetGrave(next(), next(), next(), next()), reader); break;
                    case "treatments": last = Print(reader.GetTreatments(next(), next(), next()), reader); break;
                    case "grave-treatments": last = Print(reader.GetGraveTreatments(next(), next(), next(), next()), reader); break;
                    case "deceased": last = Print(reader.GetDeceased(next(), next(), next()), reader); break;
                    case "grave-deceased": last = Print(reader.GetGraveDeceased(next(), next(), next(), next()), reader); break;
                    case "deceased-by-name": last = Print(reader.GetDeceasedByDeceasedName(next(), next(), next(), next()), reader); break;
                    case "graves-by-deceased": last = Print(reader.GetGravesByDeceasedName(next()), reader); break;
                    // A contract number that is not an integer throws a FormatException from
                    // int.Parse and ends the program.
                    case "graves-by-contract": last = Print(reader.GetGravesByContractNumber(int.Parse(next())), reader); break;
                    case "graves-by-possessor": last = Print(reader.GetGravesByPossessorName(next()), reader); break;
                    case "hash":
                        string text = next();
                        Console.WriteLine("laskeHashArvo: " + reader.laskeHashArvo(text));
                        Console.WriteLine("HaeHash:       " + reader.HaeHash(text));
                        break;
                    // Affects only the queries that come after it on the command line, including
                    // the hash of "cemeteries-async".
                    case "max": reader.MaxValue = int.Parse(next()); break;
                    case "clear": reader.ClearCurrentSection(); break;
                    case "save":
                        // Writes whatever the most recent data query left in last.
                        reader.TallennaXml(last);
                        Console.WriteLine("tiedot.xml saved");
                        break;
                    default:
                        Console.WriteLine("unknown query " + query);
                        // An unknown query stops the run at once, so the queries after it are
                        // never run.
                        return 1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Prints the table count, then for each table its name, row count, a tab-separated header
        /// and one tab-separated line per row. On null it prints the reader's error text instead.
        /// It returns its input so the caller can keep it in last.
        /// </summary>
        private static DataSet Print(DataSet data, Innofactor reader)
        {
            if (data == null)
            {
                Console.WriteLine("null: " + reader.ErrorViesti);
                return null;
            }
            Console.WriteLine(data.Tables.Count + " table(s)");
            foreach (DataTable table in data.Tables)
            {
                Console.WriteLine(table.TableName + ": " + table.Rows.Count + " row(s)");
                var columns = new string[table.Columns.Count];
                for (int c = 0; c < columns.Length; c++)
                    columns[c] = table.Columns[c].ColumnName;
                Console.WriteLine(string.Join("\t", columns));
                foreach (DataRow row in table.Rows)
                    Console.WriteLine(string.Join("\t", row.ItemArray));
            }
            return data;
        }
    }
}
