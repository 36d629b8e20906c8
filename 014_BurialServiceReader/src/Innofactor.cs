/*
 * Wraps a SOAP burial web service proxy and turns each query's XML string reply into a DataSet.
 * Each service query except HaeHash signs its call with a SHA-256 hash over the username,
 * password, maxvalue and that query's own arguments joined with "-", and sends the hash with the
 * plain username. A reply containing "error code" counts as a failure; any other reply is loaded
 * with ReadXml and then logged through TallennaForDebug. GetGraves, GetDeceased and GetTreatments
 * keep their last section's result in per-kind cache fields. GetGrave, GetGraveDeceased and
 * GetGraveTreatments filter those caches by row and grave, and they refetch only when the cemetery
 * or section changes. Calls share instance fields for the hash, the raw reply and the result, so
 * each call overwrites the values left by the previous one.
 */
using System;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;


namespace BurialServiceReader
{
    /// <summary>
    /// Holds the credentials and the proxy for its whole life. Cached section data lasts until the
    /// next GetGraves, GetDeceased or GetTreatments call replaces it, or until ClearCurrentSection
    /// drops it.
    /// </summary>
    public class Innofactor
    {
        /// <summary>
        /// Sent to the service and hashed by the section, grave, cemetery and deceased-by-name
        /// queries, but not by the lookups by deceased name, possessor name or contract number.
        /// </summary>
        public string srk = "";
        /// <summary>
        /// Passed to every hashed query and included in its hash string as decimal text, so
        /// changing it through MaxValue changes every later signature.
        /// </summary>
        public int maxvalue;
        /// <summary>
        /// Shared result of the uncached queries; each such call puts a new DataSet here and
        /// returns that same object, so earlier results held by callers stay as they were.
        /// </summary>
        private DataSet tieto;
        private string username = "";
        private string passwor = "";
        public string url = "";
        public string debugpath = "";
        private string xml = "";
        /// <summary>
        /// Raw XML text of the latest service reply, searched for "error code" before it is parsed.
        /// </summary>
        private string palautettavadata = "";
        /// <summary>
        /// Uppercase hex signature of the latest query, 64 characters long.
        /// </summary>
        private string hash = "";
        /// <summary>
        /// Written by CheckWebService; OkUrl exposes it and lets callers overwrite it.
        /// </summary>
        private bool ok = false;
        private string errorviesti = "";
        /// <summary>
        /// Generated SOAP proxy; the constructor sets its Url from its argument before any query
        /// runs.
        /// </summary>
        private com.innofactor.test.BurialWebService stringpalautus =
            new com.innofactor.test.BurialWebService();
        /// <summary>
        /// Data from the last GetGraves call; null after an error reply or after
        /// ClearCurrentSection.
        /// </summary>
        private DataSet currentSectionGraves = null;
        private DataSet currentSectionDeceased = null;
        private DataSet currentSectionTreatments = null;
        /// <summary>
        /// Key of the graves cache. It stays empty unless the last fetch returned at least one row,
        /// so a section with no rows is fetched again on every GetGrave call.
        /// </summary>
        private string currentSection = "";
        private string currentCemetery = "";
        /// <summary>
        /// Key of the deceased cache, set by the same rows-present rule as the graves key.
        /// </summary>
        private string currentDeceasedSection = "";
        private string currentDeceasedCemetery = "";
        /// <summary>
        /// Key of the treatments cache, set by the same rows-present rule as the graves key.
        /// </summary>
        private string currentTreatmentsSection = "";
        private string currentTreatmentsCemetery = "";

        // Customerin asiakasnumero, salasana (oletuksena base),
        // webservicen url, debug-polun lokitiedostoa varten ja maxvaluen määrän.
        public Innofactor(string srk, string username, string passwor,
                            string url, string debugpath, int maxvalue)
        {
            this.srk = srk;
            this.username = username;
            this.passwor = passwor;
            this.url = url;
            this.debugpath = debugpath;
            this.maxvalue = maxvalue;

            ((System.Web.Services.Protocols.WebClientProtocol)stringpalautus).Url = url;
        }

        /// <summary>
        /// Probes the endpoint by running GetCemetaries, and only an exception counts as failure. A
        /// reply containing "error code" makes GetCemetaries return an empty DataSet without
        /// throwing, so it is treated as success here. The url argument appears only in the
        /// message; the endpoint used is the one set in the constructor.
        /// </summary>
        public bool CheckWebService(string url)
        {
            try
            {
                DataSet lohko = GetCemetaries();
                ok = true;
            }
            catch
            {
                // User-facing message. A later query that sees an error reply replaces it with its
                // own text.
                errorviesti = "Antamasi url: " + url + " ei ole käytössä.";
                ok = false;
                return false;
            }
            return true;
        }

        public bool OkUrl
        {
            get { return ok; }
            set { ok = value; }
        }

        public int MaxValue
        {
            get { return maxvalue; }
            set { maxvalue = value; }
        }

        /// <summary>
        /// Last error message. No successful query clears it, so a caller should test the returned
        /// DataSet rather than this text.
        /// </summary>
        public string ErrorViesti
        {
            get { return errorviesti; }
            set { errorviesti = value; }
        }

        /// <summary>
        /// Hash example: with username "u", password "p", maxvalue 100, srk "s" and cemetary "c",
        /// the hashed string is "u-p-100-s-c".
        /// </summary>
        public DataSet GetCemetarySections(string cemetary)
        {
            tieto = new DataSet();

            hash = laskeHashArvo(username + "-" + passwor + "-" + maxvalue.ToString() +
                                "-" + srk + "-" + cemetary);

            if (hash != "")
            {

                // Only the username and the hash travel with the query arguments; the password
                // reaches the service only inside the hash.
                palautettavadata = this.stringpalautus.GetCemetarySections(username, hash, maxvalue, this.srk, cemetary);

                // Any reply whose text contains "error code" anywhere is treated as a failure;
                // every other reply is parsed as XML.
                if (palautettavadata.IndexOf("error code") < 0)
                {
                    // ReadSchema loads the reply's inline schema along with its data. A reply that
                    // is not valid XML throws out of this method.
                    StringReader stream1 = new StringReader(palautettavadata);

                    //'tallenetetaan parametrit
                    tieto.ReadXml(stream1, XmlReadMode.ReadSchema);

                        // TallennaForDebug pairs these comma-joined names and values by position,
                        // so both lists must keep the same order and count. srk is hashed but not
                        // logged.
                        string parametrit = "username,password,maxvalue,cemetary";
                        string parametriarvot = username + "," + passwor + "," + maxvalue.ToString() +
                                                "," + cemetary;
                        string metodi = "GetCemetarySections";

                        // The logger's bool result is ignored, so a failed log write does not fail
                        // the query.
                        TallennaForDebug(parametriarvot, tieto, parametrit, metodi);
                }
                else
                {
                    // On an error reply the method returns null rather than an empty DataSet.
                    tieto = null;
                    this.errorviesti = "Virhe tietojen haussa.";
                }
            }
            return tieto;
        }

        /// <summary>
        /// The hashed string here is username-password-maxvalue-vainaja, without srk.
        /// </summary>
        public DataSet GetGravesByDeceasedName(string vainaja)
        {
            tieto = new DataSet();

            hash = laskeHashArvo(username + "-" + passwor + "-" + maxvalue.ToString() +
                                "-" + vainaja);

            if (hash != "")
            {

                palautettavadata = this.stringpalautus.GetGravesByDeceasedName(username, hash, maxvalue, vainaja);

                if (palautettavadata.IndexOf("error code") < 0)
                {
                    StringReader stream1 = new StringReader(palautettavadata);

                    //'tallenetetaan parametrit
                    tieto.ReadXml(stream1, XmlReadMode.ReadSchema);

                        string parametrit = "username,password,maxvalue,vainaja";
                        string parametriarvot = username + "," + passwor + "," + maxvalue.ToString() +
                                                "," + vainaja;
                        string metodi = "GetGravesByDeceasedName";

                        TallennaForDebug(parametriarvot, tieto, parametrit, metodi);
                }
                else
                {
                    tieto = null;
                    this.errorviesti = "Virhe tietojen haussa.";
                }
            }

            return tieto;
        }

        /// <summary>
        /// The contract number joins the hash as decimal text, e.g. maxvalue 100 and contract 1234
        /// give "…-100-1234".
        /// </summary>
        public DataSet GetGravesByContractNumber(int sopimusnro)
        {
            tieto = new DataSet();

            hash = laskeHashArvo(username + "-" + passwor + "-" + maxvalue.ToString() +
                                "-" + sopimusnro);

            if (hash != "")
            {

                palautettavadata = stringpalautus.GetGravesByContractNumber(username, hash, maxvalue, sopimusnro);

                if (palautettavadata.IndexOf("error code") < 0)
                {
                    StringReader stream1 = new StringReader(palautettavadata);

                    //'tallenetetaan parametrit
                    tieto.ReadXml(stream1, XmlReadMode.ReadSchema);

                        string parametrit = "username,password,maxvalue,sopimusnro";
                        string parametriarvot = username + "," + passwor + "," + maxvalue.ToString() +
                                                "," + sopimusnro;
                        string metodi = "GetGravesByContractNumber";

                        TallennaForDebug(parametriarvot, tieto, parametrit, metodi);
                }
                else
                {
                    tieto = null;
                    this.errorviesti = "Virhe tietojen haussa.";
                }
            }

            return tieto;
        }

        /// <summary>
        /// The cache key is reset before fetching, so a failed or empty fetch never leaves an old
        /// key pointing at new data. In the hash, orderfield comes before srk.
        /// </summary>
        public DataSet GetGraves(string orderfield, string cemetary, string section)
        {
            currentSectionGraves = new DataSet();
            currentCemetery = "";
            currentSection = "";

            hash = laskeHashArvo(username + "-" + passwor + "-" + maxvalue.ToString() +
                                "-" + orderfield + "-" + srk + "-" + cemetary + "-" + section);

            if (hash != "")
            {
                palautettavadata = stringpalautus.GetGraves(username, hash, maxvalue, orderfield, srk, cemetary, section);

                if (palautettavadata.IndexOf("error code") < 0)
                {
                    StringReader stream1 = new StringReader(palautettavadata);

                    //'tallenetetaan parametrit
                    currentSectionGraves.ReadXml(stream1, XmlReadMode.ReadSchema);

                    // Example: if section "A" returns zero rows, both keys stay "", so every
                    // GetGrave call for "A" calls the service again.
                    if (currentSectionGraves.Tables.Count > 0 && currentSectionGraves.Tables[0].Rows.Count > 0)
                    {
                        this.currentCemetery = cemetary;
                        this.currentSection = section;
                    }

                    string parametrit = "username,password,maxvalue,orderfield,cemetary,section";
                    string parametriarvot = username + "," + passwor + "," + maxvalue.ToString() +
                                            "," + orderfield + "," + cemetary + "," + section;
                    string metodi = "GetGraves";

                    TallennaForDebug(parametriarvot, currentSectionGraves, parametrit, metodi);
                }
                else
                {
                    // With a null cache, GetGrave returns null until a later fetch succeeds.
                    currentSectionGraves = null;
                    this.errorviesti = "Virhe hautatietojen haussa.";
                }
            }

            return currentSectionGraves;

        }

        /// <summary>
        /// Filters the cached graves in memory and fetches with an empty orderfield when cemetery
        /// or section differs from the cache key. It returns a new DataSet holding a clone of the
        /// first table with only the matching rows, which may be none. It returns null when the
        /// fetch failed or produced no tables.
        /// </summary>
        public DataSet GetGrave(string cemetery, string section, string row, string grave)
        {
            // A call with cemetery "" and section "" matches the initial empty key, so nothing is
            // fetched, and the still-null cache makes the method return null.
            if (cemetery != this.currentCemetery || section != this.currentSection)
            {
                this.GetGraves("", cemetery, section);
            }

            if (this.currentSectionGraves == null || this.currentSectionGraves.Tables.Count == 0)
                return null;

            DataSet haettuDS = new DataSet();
            // Clone copies columns and constraints but no rows, so the result has the same columns
            // as the section data.
            haettuDS.Tables.Add(this.currentSectionGraves.Tables[0].Clone());
            string row2;
            
            foreach (DataRow row1 in this.currentSectionGraves.Tables[0].Rows)
            {
                // "Row" may hold a comma list, and only its part before the first comma is
                // compared. For example, "12,13" matches row "12" but not "13", and a value
                // without a comma is compared whole.
                row2 = row1["Row"].ToString().Split(',')[0];
                
                // Graves are matched on the "Grave" column, while the deceased and treatments
                // tables use "GraveIdentification".
                if (row1["Grave"].ToString() == grave && row2 == row)
                {
                    DataRow dr1 = haettuDS.Tables[0].NewRow();
                    // Values are copied by index, which works because the clone keeps the source's
                    // column order. The source row itself cannot be added, because it already
                    // belongs to its own table.
                    for (int i = 0; i < haettuDS.Tables[0].Columns.Count; i++)
                            dr1[i] = row1[i];
                    haettuDS.Tables[0].Rows.Add(dr1);
                }
            }

            return haettuDS;
        }

        /// <summary>
        /// Same filtering as GetGrave, using the treatments cache and its keys and matching on
        /// "GraveIdentification".
        /// </summary>
        public DataSet GetGraveTreatments(string cemetery, string section, string row, string grave)
        {
            if (cemetery != this.currentTreatmentsCemetery || section != this.currentTreatmentsSection)
            {
                this.GetTreatments("", cemetery, section);
            }

            if (this.currentSectionTreatments == null || this.currentSectionTreatments.Tables.Count == 0)
                return null;

            DataSet haettuDS = new DataSet();
            haettuDS.Tables.Add(this.currentSectionTreatments.Tables[0].Clone());
            string row2;

            foreach (DataRow row1 in this.currentSectionTreatments.Tables[0].Rows)
            {
                row2 = row1["Row"].ToString().Split(',')[0];

                if (row1["GraveIdentification"].ToString() == grave && row2 == row)
                {
                    DataRow dr1 = haettuDS.Tables[0].NewRow();
                    for (int i = 0; i < haettuDS.Tables[0].Columns.Count; i++)
                        dr1[i] = row1[i];
                    haettuDS.Tables[0].Rows.Add(dr1);
                }
            }

            return haettuDS;
        }

        /// <summary>
        /// Same filtering as GetGrave, using the deceased cache and its keys and matching on
        /// "GraveIdentification".
        /// </summary>
        public DataSet GetGraveDeceased(string cemetery, string section, string row, string grave)
        {
            if (cemetery != this.currentDeceasedCemetery || section != this.currentDeceasedSection)
            {
                this.GetDeceased("", cemetery, section);
            }

            if (this.currentSectionDeceased == null || this.currentSectionDeceased.Tables.Count == 0)
                return null;

            DataSet haettuDS = new DataSet();
            haettuDS.Tables.Add(this.currentSectionDeceased.Tables[0].Clone());
            string row2;

            foreach (DataRow row1 in this.currentSectionDeceased.Tables[0].Rows)
            {
                row2 = row1["Row"].ToString().Split(',')[0];

                if (row1["GraveIdentification"].ToString() == grave && row2 == row)
                {
                    DataRow dr1 = haettuDS.Tables[0].NewRow();
                    for (int i = 0; i < haettuDS.Tables[0].Columns.Count; i++)
                        dr1[i] = row1[i];
                    haettuDS.Tables[0].Rows.Add(dr1);
                }
            }

            return haettuDS;
        }


        /// <summary>
        /// The hashed string here is username-password-maxvalue-srk-cemetary-section.
        /// </summary>
        public DataSet GetCemetarySectionRows(string cemetary, string section)
        {
            tieto = new DataSet();

            hash = laskeHashArvo(username + "-" + passwor + "-" + maxvalue.ToString() +
                                 "-" + srk + "-" + cemetary + "-" + section);

            if (hash != "")
            {
                palautettavadata = stringpalautus.GetCemetarySectionRows(username, hash, maxvalue, srk, cemetary, section);

                if (palautettavadata.IndexOf("error code") < 0)
                {
                    StringReader stream1 = new StringReader(palautettavadata);

                    //'tallenetetaan parametrit
                    tieto.ReadXml(stream1, XmlReadMode.ReadSchema);

                        string parametrit = "username,password,maxvalue,cemetary,section";
                        string parametriarvot = username + "," + passwor + "," + maxvalue.ToString() +
                                                "," + cemetary + "," + section;
                        string metodi = "GetCemetarySectionRows";

                        TallennaForDebug(parametriarvot, tieto, parametrit, metodi);
                }
                else
                {
                    tieto = null;
                    this.errorviesti = "Virhe tietojen haussa.";
                }
            }

            return tieto;

        }

        /// <summary>
        /// row is sent to the service but appears in neither the hash nor the log; the hash is
        /// username-password-maxvalue-srk-cemetary-section-graveid. On an error reply the method
        /// returns an empty DataSet and leaves errorviesti unchanged.
        /// </summary>
        public DataSet GetGraveAreaInfo(string cemetary, string section, string row, string graveid)
        {
            tieto = new DataSet();

            hash = laskeHashArvo(username + "-" + passwor + "-" + maxvalue.ToString() +
                                 "-" + srk + "-" + cemetary + "-" + section + "-" + graveid);

            if (hash != "")
            {
                palautettavadata =
                    this.stringpalautus.GetGraveAreaInfo(username, hash, maxvalue, this.srk, cemetary,
                                                               section, row, graveid);

                if (palautettavadata.IndexOf("error code") < 0)
                {
                    StringReader stream1 = new StringReader(palautettavadata);

                    //'tallenetetaan parametrit
                    tieto.ReadXml(stream1, XmlReadMode.ReadSchema);

                        string parametrit = "username,password,maxvalue,cemetary,section,graveid";
                        string parametriarvot = username + "," + passwor + "," + maxvalue.ToString() +
                                                "," + cemetary + "," + section + "," + graveid;
                        string metodi = "GetGraveAreaInfo";

                        TallennaForDebug(parametriarvot, tieto, parametrit, metodi);
                }
            }

            return tieto;
        }

        /// <summary>
        /// On an error reply the method returns an empty DataSet rather than null and sets no
        /// message.
        /// </summary>
        public DataSet GetCemetaries()
        {
            tieto = new DataSet();

            hash = laskeHashArvo(username + "-" + passwor + "-" + maxvalue.ToString() +
                                 "-" + srk);

            if (hash != "")
            {
                palautettavadata = stringpalautus.GetCemetaries(username, hash, maxvalue, srk);

                if (palautettavadata.IndexOf("error code") < 0)
                {
                    StringReader stream1 = new StringReader(palautettavadata);

                    tieto.ReadXml(stream1, XmlReadMode.ReadSchema);

                        string parametrit = "username,password,maxvalue";
                        // Only three names and values are logged; srk is left out.
                        string parametriarvot = username + "," + passwor + "," + maxvalue.ToString();
                        string metodi = "GetCemetaries";

                        TallennaForDebug(parametriarvot, tieto, parametrit, metodi);
                }
                
            }

            return tieto;
        }

        /// <summary>
        /// On an error reply the method returns an empty DataSet and leaves errorviesti unchanged.
        /// </summary>
        public DataSet GetGravesByPossessorName(string haltija)
        {
            tieto = new DataSet();

            hash = laskeHashArvo(username + "-" + passwor + "-" + maxvalue.ToString() +
                                 "-" + haltija);

            if (hash != "")
            {
                palautettavadata = stringpalautus.GetGravesByPossessorName(username, hash, maxvalue, haltija);

                if (palautettavadata.IndexOf("error code") < 0)
                {
                    StringReader stream1 = new StringReader(palautettavadata);

                    //'tallenetetaan parametrit
                    tieto.ReadXml(stream1, XmlReadMode.ReadSchema);

                        string parametrit = "username,password,maxvalue,haltija";
                        string parametriarvot = username + "," + passwor + "," + maxvalue.ToString() +
                                                "," + haltija;
                        string metodi = "GetGravesByPossessorName";

                        TallennaForDebug(parametriarvot, tieto, parametrit, metodi);
                }
                
            }
            return tieto;
        }

        /// <summary>
        /// The hash order is username-password-maxvalue-orderfield-srk-cemetary-section-vainaja.
        /// This query does not touch the deceased cache.
        /// </summary>
        public DataSet GetDeceasedByDeceasedName(string orderfield, string cemetary,
                                                        string section, string vainaja)
        {
            tieto = new DataSet();

            hash = laskeHashArvo(username + "-" + passwor + "-" + maxvalue.ToString() +
                "-" + orderfield + "-" + srk + "-" + cemetary + "-" + section + "-" + vainaja);

            if (hash != "")
            {
                palautettavadata =
                    this.stringpalautus.GetDeceasedByDeceasedName(username, hash, maxvalue, orderfield,
                                                                        this.srk, cemetary, section, vainaja);

                if (palautettavadata.IndexOf("error code") < 0)
                {
                    StringReader stream1 = new StringReader(palautettavadata);

                    //'tallenetetaan parametrit
                    tieto.ReadXml(stream1, XmlReadMode.ReadSchema);

                        string parametrit = "username,password,maxvalue,orderfield,cemetary,section,vainaja";
                        string parametriarvot = username + "," + passwor + "," + maxvalue.ToString() +
                                                "," + orderfield + "," + cemetary + "," + section + "," + vainaja;
                        string metodi = "GetDeceasedByDeceasedName";

                        TallennaForDebug(parametriarvot, tieto, parametrit, metodi);
                }
                
            }
            return tieto;
        }

        /// <summary>
        /// Mirrors GetGraves for the treatments cache: it resets the key first and sets it only
        /// when rows come back.
        /// </summary>
        public DataSet GetTreatments(string orderfield, string cemetary, string section)
        {
            currentSectionTreatments = new DataSet();
            currentTreatmentsCemetery = "";
            currentTreatmentsSection = "";

            hash = laskeHashArvo(username + "-" + passwor + "-" + maxvalue.ToString() +
                                 "-" + orderfield + "-" + srk + "-" + cemetary + "-" + section);

            if (hash != "")
            {
                palautettavadata = stringpalautus.GetTreatments(username, hash, maxvalue, orderfield, 
                                                                  srk, cemetary, section);

                if (palautettavadata.IndexOf("error code") < 0)
                {
                    StringReader stream1 = new StringReader(palautettavadata);

                    //'tallenetetaan parametrit
                    currentSectionTreatments.ReadXml(stream1, XmlReadMode.ReadSchema);
                    
                          // Same rows-present rule as in GetGraves, so an empty section leaves the
                          // treatments key empty.
                          if (currentSectionTreatments.Tables.Count > 0 && currentSectionTreatments.Tables[0].Rows.Count > 0)
                    {
                        this.currentTreatmentsCemetery = cemetary;
                        this.currentTreatmentsSection = section;
                    }

                        string parametrit = "username,password,maxvalue,orderfield,cemetary,section";
                        string parametriarvot = username + "," + passwor + "," + maxvalue.ToString() +
                                                "," + orderfield + "," + cemetary + "," + section;
                        string metodi = "GetTreatments";

                        TallennaForDebug(parametriarvot, currentSectionTreatments, parametrit, metodi);
                }
                else
                {
                    currentSectionTreatments = null;
                    this.errorviesti = "Virhe tietojen haussa.";
                }
            }
            return currentSectionTreatments;
        }

        /// <summary>
        /// Mirrors GetGraves for the deceased cache, which GetGraveDeceased reads.
        /// </summary>
        public DataSet GetDeceased(string orderfield, string cemetary, string section)
        {
            currentSectionDeceased = new DataSet();
            currentDeceasedCemetery = "";
            currentDeceasedSection = "";

            hash = laskeHashArvo(username + "-" + passwor + "-" + maxvalue.ToString() +
                                 "-" + orderfield + "-" + srk + "-" + cemetary + "-" + section);

            if (hash != "")
            {
                palautettavadata =
                    stringpalautus.GetDeceased(username, hash, maxvalue, orderfield, srk, cemetary, section);

                if (palautettavadata.IndexOf("error code") < 0)
                {
                    StringReader stream1 = new StringReader(palautettavadata);

                    //'tallenetetaan parametrit
                    currentSectionDeceased.ReadXml(stream1, XmlReadMode.ReadSchema);
                          if (currentSectionDeceased.Tables.Count > 0 && currentSectionDeceased.Tables[0].Rows.Count > 0)
                    {
                        this.currentDeceasedCemetery = cemetary;
                        this.currentDeceasedSection = section;
                    }

                        string parametrit = "username,password,maxvalue,orderfield,cemetary,section";
                        string parametriarvot = username + "," + passwor + "," + maxvalue.ToString() +
                                                "," + orderfield + "," + cemetary + "," + section;
                        string metodi = "GetDeceased";

                        TallennaForDebug(parametriarvot, currentSectionDeceased, parametrit, metodi);
                }
                else
                {
                    currentSectionDeceased = null;
                    this.errorviesti = "Virhe tietojen haussa.";
                }
            }
            return currentSectionDeceased;
        }

        /// <summary>
        /// Passes the string to the service's GetHashValue and returns its reply unchanged; the
        /// hashing happens remotely, unlike in laskeHashArvo.
        /// </summary>
        public string HaeHash(string parametrit)
        {
            return stringpalautus.GetHashValue(parametrit);
        }

        /// <summary>
        /// Writes the DataSet's XML to "tiedot.xml", relative to the current working directory,
        /// replacing any earlier file.
        /// </summary>
        public void TallennaXml(DataSet tallennettavatieto)
        {
            //Here it is used for testing/debugging purposes only.

            System.Xml.XmlDataDocument xmlDocument = new System.Xml.XmlDataDocument();

            xml = tallennettavatieto.GetXml();

            // The XML string goes through XmlDataDocument only so that it can be saved to the
            // file.
            xmlDocument.LoadXml(xml);
            xmlDocument.Save("tiedot.xml");
        }

        /// <summary>
        /// Encodes with code page 1252, so "ä" hashes as the single byte 0xE4 rather than its two
        /// UTF-8 bytes. SHA-256 always yields 32 bytes, and BitConverter turns them into
        /// dash-separated hex. For example, 0x0A and 0xFF become "0A-FF" and then "0AFF", so the
        /// result is always 64 characters.
        /// </summary>
        public string laskeHashArvo(string merkkijono)
        {
            byte[] arvo;
            byte[] value;
            string kuitti = string.Empty;

            arvo = Encoding.GetEncoding(1252).GetBytes(merkkijono);

            // This local hides the hash field; callers store the result there themselves.
            HashAlgorithm hash = new SHA256Managed();
            hash.ComputeHash(arvo);
            value = hash.Hash;
            // Clear runs only after Hash has been read, because reading Hash from a cleared
            // algorithm throws ObjectDisposedException.
            hash.Clear();
            kuitti = BitConverter.ToString(value).Replace("-", "").ToUpper();

            return kuitti;
        }

        /// <summary>
        /// Overwrites logburial.xml with the reply's XML on each call and appends a timestamped
        /// text entry to logburial.txt. Both files are in debugpath, joined with a backslash. It
        /// returns false if either file cannot be written or opened, and true otherwise.
        /// </summary>
        public bool TallennaForDebug(string parametriarvot, System.Data.DataSet
                                           palautus, string parametrit, string metodi)
        {
            //Annetut parametrit.
            var Param = new[] { "" };
            // If the values start with the username and password, the password is masked. For
            // example, "u,p,100,c" becomes "u,****,100,c".
            string alku = username + "," + passwor + ",";
            if (parametriarvot.StartsWith(alku, StringComparison.Ordinal))
                parametriarvot = username + ",****," + parametriarvot.Substring(alku.Length);
            // Values are paired with names by position, so a value that contains a comma splits in
            // two and shifts every later pairing.
            Param = parametriarvot.Split(',');

            //Kutsun nimi.
            var ParamNimet = new[] { "" };
            ParamNimet = parametrit.Split(',');

            //Metodin palauttama tieto.
            string xmll1 = "";
            xmll1 = palautus.GetXml();

            System.Xml.XmlDataDocument xmlDocument = new System.Xml.XmlDataDocument();

            xmlDocument.LoadXml(xmll1);
            try
            {
                // Save replaces the file, so only the last reply is kept. An empty debugpath gives
                // "\logburial.xml", which is the root of the current drive.
                xmlDocument.Save(debugpath + "\\logburial.xml");
            }
            catch
            {
                return false;
            }

            System.IO.FileStream logfile;

            try
            {
                // FileMode.Append creates the file if it is missing and starts writing at its end.
                logfile = new System.IO.FileStream(debugpath + "\\logburial.txt", System.IO.FileMode.Append);
            }
            catch
            {
                return false;
            }

            System.IO.StreamWriter sw = new System.IO.StreamWriter(logfile,
                                                        System.Text.Encoding.GetEncoding(1252));

            // AutoFlush writes out each line at once, so lines already written reach the file even
            // if a later write throws.
            sw.AutoFlush = true;


            sw.WriteLine("");
            sw.WriteLine(System.DateTime.Now.ToString());
            sw.WriteLine("Annetut parametrit:");

            // The loop stops at the shorter of the two lists, so any extra names or values are not
            // written. The name "password" is masked here as well, whatever value sits in its
            // position.
            for (int i = 0; i < Param.Length && i < ParamNimet.Length; i++)
            {
                if (ParamNimet[i] == "password")
                    sw.WriteLine(ParamNimet[i] + ": ****");
                else
                    sw.WriteLine(ParamNimet[i] + ": " + Param[i]);
            }

            sw.WriteLine("Käytetty metodi:");
            sw.WriteLine(metodi);
            // Closing the writer also closes the underlying FileStream, which releases the file
            // for the next call.
            sw.Close();

            return true;
        }
        
        /// <summary>
        /// Drops all three caches and their keys so that the next GetGrave, GetGraveDeceased or
        /// GetGraveTreatments call fetches again, except for a call with an empty cemetery and
        /// section, which matches the empty key and returns null.
        /// </summary>
        public void ClearCurrentSection()
        {
            currentSectionGraves = null;
            currentSectionDeceased = null;
            currentSectionTreatments = null;

            currentSection = "";
            currentCemetery = "";
            currentDeceasedSection = "";
            currentDeceasedCemetery = "";
            currentTreatmentsSection = "";
            currentTreatmentsCemetery = "";
        }
    }
}
