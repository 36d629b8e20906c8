/*
 * Loads regulation descriptions from an Oracle database into lists of Regulation objects, builds
 * WinForms tree nodes for them, and checks and reformats the text a user edits.
 * WriteRegulationsTree reads one joined view row by row and groups consecutive rows by code.
 * WriteGeneralRegulationsTree walks typed DataSet rows for one library and fetches the Swedish
 * text for each code. Both clear the caller's list, refill it and set the static dataTime after a
 * completed read. CreateNode and FindSelectedNode build and locate tree nodes whose Tag holds a
 * Regulation. The parse, check and wrap helpers convert between the stored form, where '¤' marks a
 * line break and '$' separates a code from a row number, and the multi-line form used in text
 * boxes; the remaining methods each give a generated table adapter the caller's connection and run
 * one query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Oracle.ManagedDataAccess.Client;
using System.Windows.Forms;

namespace RegulationEditor
{
    using RegulationEditor.RegulationDsTableAdapters;

    /// <summary>
    /// Instance state is the database helper and the class dictionaries filled by
    /// WriteRegulationsTree. The static fields are shared by every instance, so a reload through
    /// any instance changes what all callers read from RegulationsCount and DataTime.
    /// </summary>
    public class CommonTools
    {
        /// <summary>
        /// Cached by the NumFmt getter on first use and then reused for every later parse.
        /// </summary>
        public static NumberFormatInfo numFmt;

        /// <summary>
        /// Supplies UserLanguage, which decides between the Finnish and Swedish text in CreateNode
        /// and is read at the start of both tree loaders.
        /// </summary>
        private RegulationEditorDatabase rdb;

        /// <summary>
        /// Subclass description to id as text, plus a "0" to "" entry that ReadDictionary always
        /// adds. Null if that query failed, in which case subclassDescsById is left as it was.
        /// </summary>
        public Dictionary<string, string> subclassIdsByDesc;
        /// <summary>
        /// Reverse of subclassIdsByDesc built in WriteRegulationsTree, so it holds "" to "0" for
        /// the added entry.
        /// </summary>
        public Dictionary<string, string> subclassDescsById;
        /// <summary>
        /// Subclass id to main class description. Null if its query failed.
        /// </summary>
        public Dictionary<string, string> mainclassDescsBySubclassId;

        public OracleConnection oConnection;

        /// <summary>
        /// Time of the last completed load by either tree loader; RegulationsCount is updated only
        /// by WriteRegulationsTree.
        /// </summary>
        public static DateTime dataTime;
        public static int regulationsCount;

        private static bool designMode;

        /// <summary>
        /// Static, so one value is shared process-wide; the matching properties below are plain
        /// get/set wrappers with no checks.
        /// </summary>
        public static string tietoKanta;
        public static string tietoKantaVersio;
        public static string connString;
        public static string passWord;

        public static string TietoKanta
        {
            set
            {
                tietoKanta = value;
            }
            get
            {
                return tietoKanta;
            }
        }

        public static string ConnString
        {
            set
            {
                connString = value;
            }
            get
            {
                return connString;
            }
        }

        public static string PassWord
        {
            set
            {
                passWord = value;
            }
            get
            {
                return passWord;
            }
        }
        public static string TietoKantaVersio
        {
            set
            {
                tietoKantaVersio = value;
            }
            get
            {
                return tietoKantaVersio;
            }
        }
        private ArrayList arrmaar = new ArrayList();
        private ArrayList arrkayt = new ArrayList();

        public static int RegulationsCount
        {
            get { return regulationsCount; }
        }

        public static DateTime DataTime
        {
            get { return dataTime; }
        }

        /// <summary>
        /// Each instance creates its own RegulationEditorDatabase, whose UserLanguage is read
        /// later.
        /// </summary>
        public CommonTools()
        {
            rdb = new RegulationEditorDatabase();
        }

        public bool CheckDesignmode()
        {
            if (designMode)
                return true;
            return false;
        }


        /// <summary>
        /// Accepts either a comma or a dot as the decimal mark by turning commas into dots before
        /// parsing with a dot-decimal format. For example, "1,5" and "1.5" both give 1.5. Any group
        /// separators in the current culture still apply, and a null string throws before parsing.
        /// </summary>
        public double ParseDouble(string s)
        {
            s = s.Replace(",", ".");
            return Double.Parse(s, NumFmt);
        }

        /// <summary>
        /// Built once from a clone of the current culture's number format, so the culture's own
        /// settings are not altered. Only the decimal separator is forced to ".".
        /// </summary>
        public static NumberFormatInfo NumFmt
        {
            get 
            {
                if (numFmt == null)
                {
                    CultureInfo savedCulture = CultureInfo.CurrentCulture;
                    numFmt = new CultureInfo("en-US", false).NumberFormat;
                    numFmt = (NumberFormatInfo)savedCulture.NumberFormat.Clone();
                    numFmt.NumberDecimalSeparator = ".";
                }
                return numFmt;
            }
        }

        /// <summary>
        /// Builds a detached tree node labelled as the value in parentheses followed by the
        /// description in the user's language, and tags it with the Regulation so selection
        /// handlers can read it back.
        /// </summary>
        public TreeNode CreateNode(string finseli, string arv, string code, string sweselite, Regulation reg)
        {
            TreeNode specnode;
            // For area-use types the value may hold two parts split by '?'. For example, "A?Text"
            // becomes "(A) Text", while a value without '?' becomes "(A)". Any parts after the
            // second are not shown.
            if (reg.Tyyppi == Regulation.Maaraystyyppi.Aluekäyttötarkoitus.ToString())
            {
                string[] a = arv.Split('?');
                if (a.Length > 1)
                    arv = "(" + a[0] + ") " + a[1];
                else
                    arv = "(" + arv + ")";
            }
            else
                arv = "(" + arv + ")";


            specnode = new TreeNode();
            string seli = "";
            // Only "FIN" selects the Finnish text. Every other language value uses the Swedish
            // text, and embedded line breaks become spaces so the label stays on one line.
            if (rdb.UserLanguage == "FIN")
                seli = finseli.Replace("\n", " ");
            else
                seli = sweselite.Replace("\n", " ");

            // Labels keep at most 90 characters of description plus "...", the same limit
            // CheckString sets on a single description line.
            if (seli.Length > 90)
                specnode.Text = arv + " " + seli.Substring(0, 90) + "...";
            else
                specnode.Text = arv + " " + seli;

            specnode.Tag = reg;

            return specnode;
        }

        /// <summary>
        /// Locates the node whose Regulation matches selreg's code and returns null if none does.
        /// As a side effect it sets selreg.Parent from its type. The tree shape is chosen by
        /// whether a top-level node is named after that parent.
        /// </summary>
        public TreeNode FindSelectedNode(Regulation selreg, TreeView tvRegulations, bool isClassified)
        {
            bool findParentNode = false;
            if (selreg.Tyyppi == "Aluekäyttötarkoitus")
                selreg.Parent = "Käyttötarkoitukset";
            else
                selreg.Parent = "Määräykset";

            // Only top-level nodes are checked here. A match selects the first search layout
            // below; otherwise the three-level layout in the else branch is used.
            for (int i = 0; i < tvRegulations.Nodes.Count; i++)
            {
                if (tvRegulations.Nodes[i].Text == selreg.parent)
                {
                    findParentNode = true;
                    break;
                }
            }
            if (findParentNode)
            {
                foreach (TreeNode topNode in tvRegulations.Nodes)
                {
                    // In the classified view the classification branch is skipped, so a regulation
                    // is found under its type branch rather than its class grouping.
                    if ((isClassified) && (topNode.Text == "Luokittelu")) continue;
                    foreach (TreeNode secondNode in topNode.Nodes)
                    {
                        // A second-level node whose Tag is a Regulation is compared directly. A
                        // null or string Tag marks a grouping node, whose regulations sit two
                        // levels further down.
                        if (secondNode.Tag != null && secondNode.Tag.GetType() != typeof(string))
                        {
                            Regulation node = (Regulation)secondNode.Tag;
                            if (node.FixedKoodi == selreg.Koodi)
                            {
                                return secondNode;
                            }
                        }
                        else
                        {
                            // Every fourth-level node is expected to carry a Regulation Tag; its
                            // FixedKoodi is compared with selreg.Koodi.
                            foreach (TreeNode thirdNode in secondNode.Nodes)
                            {
                                foreach (TreeNode forthNode in thirdNode.Nodes)
                                {
                                    Regulation node = (Regulation)forthNode.Tag;
                                    if (node.FixedKoodi == selreg.Koodi)
                                    {
                                        return forthNode;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Here regulations are expected at exactly the third level, each with a Regulation
                // Tag.
                foreach (TreeNode topNode in tvRegulations.Nodes)
                {
                    foreach (TreeNode midNode in topNode.Nodes)
                    {
                        foreach (TreeNode secondNode in midNode.Nodes)
                        {
                            Regulation selnode = (Regulation)secondNode.Tag;
                            if (selnode.koodi == selreg.koodi)
                            {
                                // The matched node's label and tooltip are rebuilt from the
                                // Regulation's current fields. The "Y_" prefix is dropped from the
                                // shown code, so "Y_001" is labelled "(001) ...".
                                secondNode.Text = "(" + selnode.koodi.Replace("Y_", "") + ") " + selnode.Viite + " " + selnode.finselite;
                                secondNode.ToolTipText = selnode.finselite;
                                return secondNode;
                            }

                        }
                    }
                }
            }
            return null;
        }


        /// <summary>
        /// Shows a Finnish validation error for the named field. The first sentence names the
        /// field, and the four known keys add a second line with the rule that failed; any other
        /// key shows only the first sentence.
        /// </summary>
        public void ShowMessage(string tallennettava)
        {

            string alku = tallennettava + " ei ole oikeanmuotoinen, eikä sitä voida tallentaa.";
            // The "Liian pitkä" key is not a field name, so its first sentence names the
            // description text instead.
            if (tallennettava == "Liian pitkä")
                alku = "Selitysteksti ei ole oikeanmuotoinen, eikä sitä voida tallentaa.";

            switch (tallennettava)
            {
                case "Määräyskoodi":
                    alku += "\nKoodin pitää alkaa perusmääräyksen numerolla ja jatkua yksilöivällä tunnisteella, esim. 001-1.";
                    break;
                case "Suomenkielinen teksti":
                    alku += "\nMääräyksellä on oltava suomenkielinen selitysteksti.";
                    break;
                case "Liian pitkä":
                    alku += "\nSelitystekstissä on liian pitkiä rivejä, yhden rivin pituus on korkeintaan 90 merkkiä.";
                    break;
                case "Infoteksti":
                    alku += "\nInfotekstin maksimipituus on 300 merkkiä.";
                    break;
            }

            MessageBox.Show(alku, "Virhe tiedoissa");
        }

        /// <summary>
        /// Opens the new-code dialog modally and returns the code it produced, or "" when the
        /// dialog leaves uusikoodi null or empty. Assigning the parameter has no effect outside
        /// this method.
        /// </summary>
        public string GenerateNewCode(string txtEditKoodiText, OracleConnection oConnection, string maarays, int libraryId)
        {
            UusiMaarays uusiMaarays = new UusiMaarays(txtEditKoodiText, oConnection, maarays, libraryId);
            uusiMaarays.ShowDialog();
            if (uusiMaarays.uusikoodi != "" && uusiMaarays.uusikoodi != null)
            {
                txtEditKoodiText = uusiMaarays.uusikoodi;
                return txtEditKoodiText;
            }
            else
                return "";
        }

        /// <summary>
        /// Returns false when the text breaks a rule for the given field name. Description fields
        /// may be empty and contain '/', but no line of theirs may exceed 90 characters. "newinfo"
        /// is capped at 298 characters. Every field rejects the quote, '|', apostrophe, backslash,
        /// '¤' and '$', since '¤' and '$' are used as separators in the stored form.
        /// </summary>
        public bool CheckString(string mika, string tarkista)
        {
            // Lines are split only on "\r\n", so a description with 95 characters on its second
            // line fails even if the total is otherwise valid.
            if (mika == "newsweselite" || mika == "newfinselite")
            {
                string[] arr = tarkista.Split(new[] { "\r\n" }, StringSplitOptions.None);

                foreach (string str in arr)
                {
                    if (str.Length > 90)
                        return false;
                }
            }

            // Any field name other than the four listed must be non-empty; for example, an empty
            // value for an unknown field name returns false.
            if (mika != "newsweselite" && mika != "newkuvaus" &&
                mika != "newfinselite" && mika != "newinfo" &&
                tarkista == "")
                return false;

            // A slash is accepted only in the two description fields.
            if (mika != "newsweselite" && mika != "newfinselite" && tarkista.IndexOf("/") >= 0)
                return false;

            // More than 298 characters fails; exactly 298 passes.
            if (mika == "newinfo" && tarkista.Length > 298)
                return false;

            if (tarkista.IndexOf("\"") >= 0)
                return false;

            if (tarkista.IndexOf("|") >= 0)
                return false;

            if (tarkista.IndexOf("'") >= 0)
                return false;

            if (tarkista.IndexOf(@"\") >= 0)
                return false;

            if (tarkista.IndexOf("¤") >= 0)
                return false;

            if (tarkista.IndexOf("$") >= 0)
                return false;

            return true;
        }

        /// <summary>
        /// Returns the part of a code before its first '$', so "001$1" becomes "001". The input
        /// must contain a '$', because IndexOf returns -1 otherwise and Substring then throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static string CleanCode(string code)
        {
            int indeksi = -1;
            indeksi = code.IndexOf('$');
            code = code.Substring(0, indeksi);
            return code;
        }


        // CommonTools
        public string parsiSelite(string selitys)
        {
            // Turns a stored description into text-box form: each '¤' becomes a line break and
            // every line is joined with "\r\n". For example, "a¤b" becomes "a\r\nb". An empty
            // input gives "" because the one empty piece gains "\r\n", which is then cut off.
            string myString = selitys;

            if (selitys.IndexOf("¤") >= 0)
            {
                myString = selitys.Replace("¤", "\n");
            }

            // Splitting after the replacement handles stored '¤' marks and plain '\n' line breaks
            // the same way.
            string[] johno = myString.Split('\n');

            string wrapped = "";
            for (int i = 0; i < johno.Length; i++)
            {
                wrapped += johno[i] + "\r\n";
            }

            // Removes only the "\r\n" added after the last piece, so no trailing line break is
            // left.
            wrapped = wrapped.Substring(0, wrapped.Length - 2);

            return wrapped;
        }

        /// <summary>
        /// Rebuilds regus from the joined view, one Regulation per code. Returns false with a
        /// message box on a query error or an empty view; the list has already been cleared by
        /// then. On success it also reloads the class dictionaries and returns true when any
        /// regulation was built.
        /// </summary>
        public bool WriteRegulationsTree(OracleConnection oConnection, ref List<Regulation> regus, bool isClassifiedView)
        {
            // A null list is replaced with a new one; otherwise the caller's existing list is
            // emptied, so earlier references see the new contents.
            if (regus == null)
                regus = new List<Regulation>();
            else
                regus.Clear();

            String lang = rdb.UserLanguage.ToString();

            string ordered = "";
            // Both queries order by KOODI, LANG, RIVINO, so all rows of one code arrive together
            // and each language's lines arrive in row order. The grouping below depends on that
            // order. The classified view first orders by class numbers.
            if (isClassifiedView)
                ordered = "SELECT KOODI,LANG,RIVINO,RIVI,KUVAUS,VIITE,ARVO,PIKAVALINTA,KATKAISUESTO,KAAVAKOHTAINEN,PASSIIVINEN,MAINCLASS,SUBCLASS,SUBCLASSID,OHJE FROM NPAPREGEDIT_V ORDER BY MAINCLASSNR,SUBCLASSNR,KOODI,LANG,RIVINO";
            else
                ordered = "SELECT KOODI,LANG,RIVINO,RIVI,KUVAUS,VIITE,ARVO,PIKAVALINTA,KATKAISUESTO,KAAVAKOHTAINEN,PASSIIVINEN,MAINCLASS,SUBCLASS,SUBCLASSID,OHJE FROM NPAPREGEDIT_V ORDER BY KOODI,LANG,RIVINO";

            OracleCommand myOracleCommand = new OracleCommand(ordered, oConnection);
            OracleDataReader myOracleDataReader = null;

            string lang_str = "";
            string rivi_str = "";
            string kuvaus_str = "";
            string viite_str = "";
            string selitys_fi = "";
            string selitys_sv = "";
            string pikavalinta = "";
            string katkaisuesto = "";
            string kaavakohtainen = "";
            string passiivinen = "";
            string maincl_str = "";
            string subcl_str = "";
            // "0" is the id used when a row has no subclass, matching the "0" key that
            // ReadDictionary adds.
            string subid_str = "0";
            string whereis_str = "";

            string hold_koodi_str = "";
            string holdv_rivi_str = "";
            string holdv_kuvaus_str = "";
            string holdv_viite_str = "";
            string holdv_pikavalinta = "";
            string holdv_katkaisuesto = "";
            string holdv_kaavakohtainen = "";
            string holdv_passiivinen = "";
            string holdv_maincl_str = "";
            string holdv_subcl_str = "";
            string holdv_subid_str = "0";
            string holdv_guide_str = "";

            // Counts rows read. It keeps the first row from closing a group and, after the loop,
            // tells an empty result apart.
            int i = 0;
            // Regulations are sorted into two lists by Parent so that the final list has every
            // non-"Määräykset" entry first, each list keeping its query order.
            List<Regulation> regsUS = new List<Regulation>();
            List<Regulation> regsKT = new List<Regulation>();

            Regulation reg;

            try
            {
                myOracleDataReader = myOracleCommand.ExecuteReader();
                while (myOracleDataReader.Read())
                {
                    string koodi_str = myOracleDataReader.GetString(0);
                    lang_str = myOracleDataReader.GetString(1);

                    int rivi_int = myOracleDataReader.GetInt32(2);

                    string tulostus = "";

                    rivi_str = myOracleDataReader.IsDBNull(3) ? "" : myOracleDataReader.GetString(3);
                    kuvaus_str = myOracleDataReader.IsDBNull(4) ? "" : myOracleDataReader.GetString(4);
                    viite_str = myOracleDataReader.IsDBNull(5) ? "" : myOracleDataReader.GetString(5);
                    tulostus = myOracleDataReader.IsDBNull(6) ? "" : myOracleDataReader.GetString(6);
                    pikavalinta = myOracleDataReader.IsDBNull(7) ? "" : myOracleDataReader.GetString(7);
                    katkaisuesto = myOracleDataReader.IsDBNull(8) ? "" : myOracleDataReader.GetString(8);
                    kaavakohtainen = myOracleDataReader.IsDBNull(9) ? "" : myOracleDataReader.GetString(9);
                    passiivinen = myOracleDataReader.IsDBNull(10) ? "" : myOracleDataReader.GetString(10);
                    maincl_str = myOracleDataReader.IsDBNull(11) ? "" : myOracleDataReader.GetString(11);
                    subcl_str = myOracleDataReader.IsDBNull(12) ? "" : myOracleDataReader.GetString(12);

                    // SUBCLASSID is read as a number and kept as text, with "0" for null.
                    subid_str = myOracleDataReader.IsDBNull(13) ? "0" : myOracleDataReader.GetInt32(13).ToString();
                    whereis_str = myOracleDataReader.IsDBNull(14) ? "" : myOracleDataReader.GetString(14).ToString();

                    // When the code changes, the previous code's group is complete. Its Regulation
                    // is built from the held values and the joined texts, and the texts are reset
                    // for the new code.
                    if ((koodi_str != hold_koodi_str) && (i > 0))
                    {
                        reg = new Regulation(selitys_fi, holdv_viite_str, hold_koodi_str, selitys_sv,
                            holdv_rivi_str, holdv_kuvaus_str, "1" == holdv_pikavalinta, "1" == holdv_katkaisuesto,
                            "1" == holdv_kaavakohtainen, "", "1" == holdv_passiivinen, holdv_maincl_str, holdv_subcl_str,
                            holdv_subid_str, holdv_guide_str);

                        // Parent is read after construction, so it is set from the arguments
                        // passed to the Regulation constructor.
                        if (reg.Parent == "Määräykset")
                            regsUS.Add(reg);
                        else
                            regsKT.Add(reg);

                        selitys_fi = "";
                        selitys_sv = "";
                    }

                    // Rows with LANG "FIN" extend the Finnish text and every other language
                    // extends the Swedish text, one line per row joined with "\n". For example,
                    // FIN rows "A" and "B" give "A\nB".
                    if (lang_str == "FIN")
                    {
                        if (selitys_fi != "") selitys_fi += "\n";
                        selitys_fi += rivi_str;
                    }
                    else
                    {
                        if (selitys_sv != "") selitys_sv += "\n";
                        selitys_sv += rivi_str; ;
                    }


                    // The columns are kept for building the group when it closes. The last row of
                    // a code wins for each of them. holdv_rivi_str takes KUVAUS, holdv_kuvaus_str
                    // takes VIITE and holdv_viite_str takes ARVO, matching the argument positions
                    // they fill.
                    hold_koodi_str = koodi_str;
                    holdv_rivi_str = kuvaus_str;
                    holdv_kuvaus_str = viite_str;
                    holdv_viite_str = tulostus;
                    holdv_pikavalinta = pikavalinta;
                    holdv_katkaisuesto = katkaisuesto;
                    holdv_kaavakohtainen = kaavakohtainen;
                    holdv_passiivinen = passiivinen;
                    holdv_maincl_str = maincl_str;
                    holdv_subcl_str = subcl_str;
                    holdv_subid_str = subid_str;
                    holdv_guide_str = whereis_str;

                    i++;
                }
            }
            catch (OracleException eTie)
            {
                // Database errors show only the message; other exceptions show the full exception
                // text. Both abort the load with the list left empty.
                MessageBox.Show(eTie.Message, "Tietokannan hakuvirhe");
                return false;
            }
            catch (System.Exception eGen)
            {
                MessageBox.Show(eGen.ToString(), "Tietokannan hakuvirhe");
                return false;
            }
            finally
            {
                // The reader is disposed on every path, including the early returns above.
                if (myOracleDataReader != null)
                    myOracleDataReader.Dispose();
            }

            // No rows means no group to close, so the load reports an empty view instead of
            // building an empty Regulation.
            if (i == 0)
            {
                MessageBox.Show("Tietokannassa ei ollut määräyskuvauksia.", "Tietokannan lukuvirhe");
                return false;
            }

            // The last code's group never sees a code change inside the loop, so it is closed
            // here.
            reg = new Regulation(selitys_fi, holdv_viite_str, hold_koodi_str, selitys_sv,
                holdv_rivi_str, holdv_kuvaus_str, "1" == holdv_pikavalinta, "1" == holdv_katkaisuesto,
                "1" == holdv_kaavakohtainen, "", "1" == holdv_passiivinen, holdv_maincl_str, holdv_subcl_str,
                holdv_subid_str, holdv_guide_str);

            if (reg.Parent == "Määräykset")
                regsUS.Add(reg);
            else
                regsKT.Add(reg);

            foreach (Regulation regKT in regsKT)
            {
                regus.Add(regKT);
            }

            foreach (Regulation regUS in regsUS)
            {
                regus.Add(regUS);
            }

            // Counts the regulations built, not the rows read.
            regulationsCount = regus.Count;

            // The same command object is reused for the class queries. TO_CHAR makes the id a
            // string so ReadDictionary can read both columns with GetString.
            myOracleCommand.CommandText = "SELECT SUBCLASSDESC,TO_CHAR(SUBCLASSID) FROM NPAPREGCLASSSUB ORDER BY SUBCLASSNR";
            this.subclassIdsByDesc = this.ReadDictionary(myOracleCommand);
            if (this.subclassIdsByDesc != null)
            {
                // If two descriptions share one id, Add throws ArgumentException. That exception
                // is outside the try above and reaches the caller.
                this.subclassDescsById = new Dictionary<string, string>(this.subclassIdsByDesc.Count);
                foreach (KeyValuePair<string, string> pair in this.subclassIdsByDesc)
                {
                    this.subclassDescsById.Add(pair.Value, pair.Key);
                }
            }

            // Keyed by subclass id, so each subclass maps to the description of its main class.
            myOracleCommand.CommandText = "SELECT TO_CHAR(SUBCLASSID),MAINCLASSDESC FROM NPAPREGCLASSES_V ORDER BY MAINCLASSNR,SUBCLASSNR";
            this.mainclassDescsBySubclassId = this.ReadDictionary(myOracleCommand);

            myOracleCommand.Dispose();

            dataTime = DateTime.Now;

            // Always true here, since at least one group was built once a row was read.
            return (regus.Count > 0);
        }

        /// <summary>
        /// Parses first two columns of a query as a dictionary.
        /// </summary>
        private Dictionary<string, string> ReadDictionary(OracleCommand cmd)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            OracleDataReader myOracleDataReader = null;
            try
            {
                myOracleDataReader = cmd.ExecuteReader();
                // The "0" entry is added before any row, so a lookup of the no-subclass id finds
                // "" unless the query itself returns key "0". Later rows with a repeated key
                // overwrite earlier ones.
                dict["0"] = "";
                while (myOracleDataReader.Read())
                {
                    string key = myOracleDataReader.GetString(0);
                    string value = myOracleDataReader.GetString(1);
                    dict[key] = value;
                }
                return dict;

            }
            catch (OracleException eTie)
            {
                // Any failure, including reading a null column with GetString, shows a message and
                // returns null instead of a partial dictionary.
                MessageBox.Show(eTie.Message, "Tietokannan hakuvirhe");
                return null;
            }
            catch (Exception eGen)
            {
                MessageBox.Show(eGen.ToString(), "Tietokannan hakuvirhe");
                return null;
            }
            finally
            {
                if (myOracleDataReader != null)
                    myOracleDataReader.Dispose();
            }
        }


        /// <summary>
        /// Same conversion as parsiSelite, with an early return for empty input; both give "" for
        /// "".
        /// </summary>
        public string parsiSeliteYK(string selitys)
        {

            if (selitys == "")
                return selitys;

            string myString = selitys;

            if (selitys.IndexOf("¤") >= 0)
            {
                myString = selitys.Replace("¤", "\n");
            }

            string[] johno = myString.Split('\n');

            string wrapped = "";
            for (int i = 0; i < johno.Length; i++)
            {
                wrapped += johno[i] + "\r\n";
            }

            wrapped = wrapped.Substring(0, wrapped.Length - 2);

            return wrapped;
        }

        /// <summary>
        /// Rebuilds regus for one library from the Finnish rows of GetRegulations, one Regulation
        /// per REGCODE. Finnish lines are joined with spaces into finSelite, and each code's
        /// Swedish rows are joined with spaces into sweSelite. Rows of one code must come together
        /// and start with row 1, since a code change starts a new entry. Returns true when any
        /// entry was built.
        /// </summary>
        public bool WriteGeneralRegulationsTree(OracleConnection oConnection, Int32 library, ref List<Regulation> regus)
        {
            if (regus == null)
                regus = new List<Regulation>();
            else
                regus.Clear();

            String lang = rdb.UserLanguage.ToString();

            string libraryKoodi;
            string lang_str = "FIN";
            string svensk_str = "";
            string selitys_fi = "";
            bool shortc_bln = false;
            string showlocation_str = "";
            bool canbecut_bln = false;
            string canbecut_str;
            string showtext_str = "";
            string svensktext_str = "";
            string hold_koodi_str = "";
            string showtextsv_str = "";

            // Index of the Regulation most recently added, so later rows of the same code can
            // update it through regus[k].
            int k = -1;

            // lang_str holds the REGCODE of the current row, and hold_koodi_str holds that of the
            // previous row.
            foreach (RegulationDs.DataTable1Row myrow in GetRegulations(oConnection, "FIN", (decimal)library))
            {
                string pre = myrow.REGCODE;
                string post = "$";
                decimal passthrough = myrow.REGDESCROWNUM;
                // The code stored in the Regulation carries the row number after '$'. For example,
                // REGCODE "001" on row 1 gives "001$1", which CleanCode turns back into "001".
                libraryKoodi = pre + post + passthrough.ToString();

                lang_str = myrow.REGCODE;

                // A new code takes the first row's text as the start of its Finnish description
                // and fetches all its Swedish rows at once.
                if (lang_str != hold_koodi_str)
                {
                    showtext_str = myrow.IsREGDESCROWNull() ? "" : myrow.REGDESCROW;
                    showtextsv_str = showtext_str;

                    string holdswe = myrow.REGDESCLANG;

                    svensk_str = "";

                    // Swedish rows after row 1 are appended with a space to the text built so far.
                    // For example, rows "A" and "B" give "A B". Row 1 restarts the text, so text
                    // from the previous code is not carried in.
                    foreach (RegulationDs.NPAPREGDESCRow mycol2 in GetSvenskTextAllRows(oConnection, lang_str, "SWE", library))
                    {
                        if (mycol2.REGDESCROWNUM > 1)
                        {
                            if (!mycol2.IsREGDESCROWNull())
                                svensk_str = svensktext_str + " " + mycol2.REGDESCROW;
                            else
                                svensk_str = svensktext_str + " ";
                        }
                        else
                            if (!mycol2.IsREGDESCROWNull())
                            svensk_str = mycol2.REGDESCROW;
                        else
                            svensk_str = "";

                        svensktext_str = svensk_str;
                    }

                    // REGTEXT is passed as the sixth constructor argument, and the joined Finnish
                    // row text as the first.
                    selitys_fi = myrow.IsREGTEXTNull() ? "" : myrow.REGTEXT;

                    // Shortcut and truncate flags are true for any non-empty value other than "0".
                    showlocation_str = myrow.IsREGSHORTCUTNull() ? "" : myrow.REGSHORTCUT;
                    if (showlocation_str != "0" && showlocation_str != "")
                        shortc_bln = true;
                    else
                        shortc_bln = false;

                    canbecut_str = myrow.IsREGTRUNCATENull() ? "" : myrow.REGTRUNCATE;
                    if (canbecut_str != "0" && canbecut_str != "")
                        canbecut_bln = true;
                    else
                        canbecut_bln = false;

                    // Nullable numeric columns default to 0 and the type description defaults to
                    // "".
                    Regulation reg = new Regulation(showtext_str, libraryKoodi, lang_str, svensk_str, "", selitys_fi, shortc_bln, canbecut_bln, false, "", false, "", "", "0", "");
                    reg.Taso = myrow.REGLAYER;
                    reg.Korkeus = myrow.IsREGSIZENull() ? 0 : myrow.REGSIZE;
                    reg.Mapkoodi = myrow.IsREGMAPTYPENull() ? 0 : myrow.REGMAPTYPE;
                    reg.Legend = myrow.IsREGLEGENDTYPENull() ? 0 : myrow.REGLEGENDTYPE;
                    reg.ParamLkm = myrow.IsREGTEXTPARAMSNull() ? 0 : myrow.REGTEXTPARAMS;
                    reg.RegTypeDesc = myrow.IsREGTYPEDESCNull() ? "" : myrow.REGTYPEDESC;
                    reg.RegType = myrow.REGTYPE;
                    reg.Library = myrow.REGLIBID;

                    passthrough = reg.RegType;

                    // Type 0 is filed under "Käyttötarkoitukset", and types 1, 2, 4 and 9 under
                    // "Määräykset". Other types keep the Parent the constructor gave them. Each
                    // ParentNode is a new detached TreeNode, not a node in any shown tree.
                    switch (passthrough.ToString())
                    {
                        case "0":  //kayttotarkoitukset
                            reg.Parent = "Käyttötarkoitukset";
                            TreeNode topnodeKT = new TreeNode("Käyttötarkoitukset");
                            reg.ParentNode = topnodeKT;
                            break;
                        case "1":
                            reg.Parent = "Määräykset";
                            TreeNode topnodeUS = new TreeNode("Määräykset");
                            reg.ParentNode = topnodeUS;
                            break;
                        case "2":
                            reg.Parent = "Määräykset";
                            TreeNode topnodeUS2 = new TreeNode("Määräykset");
                            reg.ParentNode = topnodeUS2;
                            break;
                        case "4":
                            reg.Parent = "Määräykset";
                            TreeNode topnodeUS4 = new TreeNode("Määräykset");
                            reg.ParentNode = topnodeUS4;
                            break;
                        case "9":
                            reg.Parent = "Määräykset";
                            TreeNode topnodeUS9 = new TreeNode("Määräykset");
                            reg.ParentNode = topnodeUS9;
                            break;
                    }


                    // Tyyppi is derived from the numeric type through GetMaaraystyyppi, and
                    // tyyppiKoodi keeps the number as text.
                    reg.Tyyppi = reg.GetMaaraystyyppi(reg.regtype.ToString());
                    passthrough = reg.RegType;
                    reg.tyyppiKoodi = passthrough.ToString();

                    regus.Add(reg);
                    k++;

                }
                else
                {
                    // A later Finnish row is appended with a space, and the joined text replaces
                    // the entry's finSelite. For example, rows "A" then "B" give "A B".
                    if (myrow.REGDESCROWNUM > 1)
                    {
                        if (!myrow.IsREGDESCROWNull())
                            showtext_str = showtextsv_str + " " + myrow.REGDESCROW;
                        else
                            showtext_str = showtextsv_str + " ";

                        regus[k].finSelite = showtext_str;
                    }
                    else
                        showtext_str = myrow.IsREGDESCROWNull() ? "" : myrow.REGDESCROW;

                    // Holds the joined Finnish text so the next row of the same code can extend
                    // it.
                    showtextsv_str = showtext_str;

                    // The all-rows query above already included the Swedish row with the same row
                    // number, so the joined Swedish text is kept as it is.
                    foreach (RegulationDs.NPAPREGDESCRow mycol2 in GetSvenskText(oConnection, lang_str, "SWE", myrow.REGDESCROWNUM, library))
                    {
                        if (myrow.REGDESCROWNUM > 1)
                        {
                            svensk_str = svensktext_str;

                            regus[k].sweSelite = svensk_str;
                        }
                        else
                        {
                            if (!mycol2.IsREGDESCROWNull())
                                svensk_str = mycol2.REGDESCROW;
                            else
                                svensk_str = "";
                        }

                    }

                    // Carries the Swedish text forward; it is reset when the next code's row-1
                    // Swedish text is read.
                    svensktext_str = svensk_str;
                }

                // Recorded after each row, so the next row can tell whether the code changed.
                hold_koodi_str = lang_str;
            }

            // RegulationsCount is not updated by this loader.
            dataTime = DateTime.Now;

            return (regus.Count > 0);
        }

        /// <summary>
        /// Fetches the text of rows 1 to maxrow one query at a time and appends each as a string,
        /// with "" for a null row. A row number with no record adds nothing, so the list can be
        /// shorter than maxrow. A row with several records adds each of them.
        /// </summary>
        public ArrayList GetTextByRow(OracleConnection oConnection, string regcode, decimal library, string lang, decimal maxrow)
        {
            ArrayList arr = new ArrayList();

            for (int p = 0; p < maxrow; p++)
            {
                foreach (RegulationDs.NPAPREGDESCRow mycol3 in GetRowText(oConnection, regcode, lang, library, p + 1))
                {
                    string regdescrow_str = mycol3.IsREGDESCROWNull() ? "" : mycol3.REGDESCROW;

                    arr.Add(regdescrow_str);
                }
            }

            return arr;
        }

        /// <summary>
        /// Each wrapper creates a new adapter and gives it the caller's connection, so the query
        /// runs on that connection and no adapter is kept between calls.
        /// </summary>
        public RegulationDs.DataTable1DataTable GetRegs(OracleConnection oConnection)
        {
            DataTable1TableAdapter dtbl = new DataTable1TableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetData();
        }

        public RegulationDs.DataTable1DataTable GetRegulations(OracleConnection oConnection, string lang, Decimal lib)
        {
            DataTable1TableAdapter dtbl = new DataTable1TableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetRegulations(lang, lib); ;
        }
        
        /// <summary>
        /// The fixed type passed here (2) is one of the values WriteGeneralRegulationsTree files
        /// under "Määräykset".
        /// </summary>
        public RegulationDs.DataTable1DataTable GetRegsByLibraryByLang(OracleConnection oConnection, string lang, decimal lib)
        {
            DataTable1TableAdapter dtbl = new DataTable1TableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetRegulationsByLangByLibByType(lang, lib, 2); ;
        }

        /// <summary>
        /// Type 0 is the value WriteGeneralRegulationsTree files under "Käyttötarkoitukset".
        /// </summary>
        public RegulationDs.DataTable1DataTable GetPurposesByLibraryByLang(OracleConnection oConnection, string lang, decimal lib)
        {
            DataTable1TableAdapter dtbl = new DataTable1TableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetRegulationsByLangByLibByType(lang, lib, 0); ;
        }

        public RegulationDs.DataTable1DataTable GetSymbByLibraryByLang(OracleConnection oConnection, string lang, decimal lib)
        {
            DataTable1TableAdapter dtbl = new DataTable1TableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetRegulationsByLangByLibByType(lang, lib, 1); ;
        }

        public RegulationDs.DataTable1DataTable GetLineAreaByLibraryByLang(OracleConnection oConnection, string lang, decimal lib)
        {
            DataTable1TableAdapter dtbl = new DataTable1TableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetRegulationsByLangByLibByType(lang, lib, 4); ;
        }

        public RegulationDs.DataTable1DataTable GetRegulationByLibraryByLang(OracleConnection oConnection, string lang, Decimal lib, Decimal regtype)
        {
            DataTable1TableAdapter dtbl = new DataTable1TableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetRegulationsByLangByLibByType(lang, lib, regtype); ;
        }

        public RegulationDs.DataTable1DataTable GetRegsByLibrary(OracleConnection oConnection, Decimal lib)
        {
            DataTable1TableAdapter dtbl = new DataTable1TableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetRegulationsByLibByType(lib, 2); ;
        }

        public RegulationDs.DataTable1DataTable GetPurposesByLibrary(OracleConnection oConnection, Decimal lib)
        {
            DataTable1TableAdapter dtbl = new DataTable1TableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetRegulationsByLibByType(lib, 0); ;
        }

        /// <summary>
        /// Returns the rows for one code, language, row number and library.
        /// </summary>
        public RegulationDs.NPAPREGDESCDataTable GetSvenskText(OracleConnection oConnection, string regcode, string lang, Decimal rownum, decimal lib)
        {
            NPAPREGDESCTableAdapter dtbl = new NPAPREGDESCTableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetDescByCodeByLangByRow(regcode, lang, rownum, lib);
        }

        /// <summary>
        /// Returns every row for one code and language in the library. WriteGeneralRegulationsTree
        /// joins these to build sweSelite.
        /// </summary>
        public RegulationDs.NPAPREGDESCDataTable GetSvenskTextAllRows(OracleConnection oConnection, string regcode, string lang, decimal lib)
        {
            NPAPREGDESCTableAdapter dtbl = new NPAPREGDESCTableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetDescByCodeByLang(regcode, lang, lib);
        }

        public RegulationDs.NPAPREGMAPTYPESDataTable GetMaps(OracleConnection oConnection, Decimal regtype)
        {
            NPAPREGMAPTYPESTableAdapter dtbl = new NPAPREGMAPTYPESTableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetMapTypes(regtype);
        }

        public RegulationDs.NPAPREGLEGENDTYPESDataTable GetLegends(OracleConnection oConnection, Decimal regtype)
        {
            NPAPREGLEGENDTYPESTableAdapter dtbl = new NPAPREGLEGENDTYPESTableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetLegendTypes(regtype);
        }

        public RegulationDs.NPAPREGSETTINGSDataTable GetRegcode(OracleConnection oConnection, string regcode, decimal library)
        {
            NPAPREGSETTINGSTableAdapter dtbl = new NPAPREGSETTINGSTableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetRegcode(regcode, library);
        }

        public RegulationDs.NPAPREGDESCDataTable GetRowText(OracleConnection oConnection, string regcode, string lang, decimal library, Decimal rownum)
        {
            NPAPREGDESCTableAdapter dtbl = new NPAPREGDESCTableAdapter();
            dtbl.Connection = oConnection; 
            return dtbl.GetDataByLangRowLib(regcode, lang, rownum, library);
        }

        /// <summary>
        /// Returns the highest stored row number for the code, language and library, or 0 when the
        /// scalar is null or empty.
        /// </summary>
        public Decimal RowCount(OracleConnection oConnection, string regcode, string lang, decimal library)
        {
            NPAPREGDESCTableAdapter dtbl = new NPAPREGDESCTableAdapter();
            dtbl.Connection = oConnection; 
            object o = dtbl.GetMaxRow(regcode, library, lang);

            if (o != null && o.ToString() != "")
                return (Decimal)dtbl.GetMaxRow(regcode, library, lang);
            else
                return 0;
        }

        /// <summary>
        /// Formats a legend as "code: description". For example, code 3 with description "X" gives
        /// "3: X".
        /// </summary>
        public string LegendDesc(OracleConnection oConnection, decimal legendcode, Decimal regtype)
        {
            NPAPREGLEGENDTYPESTableAdapter dtbl = new NPAPREGLEGENDTYPESTableAdapter();
            dtbl.Connection = oConnection; 

            dtbl.GetLegendDesc(legendcode, regtype);
            object o = dtbl.GetLegendDesc(legendcode, regtype);

            return legendcode.ToString() + ": " + o.ToString();
        }

        /// <summary>
        /// Formats a map type the same way as LegendDesc, as "code: description".
        /// </summary>
        public string MapDesc(OracleConnection oConnection, decimal mapcode, Decimal regtype)
        {
            NPAPREGMAPTYPESTableAdapter dtbl = new NPAPREGMAPTYPESTableAdapter();
            dtbl.Connection = oConnection; 

            dtbl.GetMapDesc(mapcode, regtype);
            object o = dtbl.GetMapDesc(mapcode, regtype);

            return mapcode.ToString() + ": " + o.ToString();
        }

        /// <summary>
        /// Inserts '\n' into a copy of the text so that lines break after the last space before the
        /// width is reached. For example, width 5 turns "aaa bbb ccc" into "aaa \nbbb \nccc",
        /// keeping each space at the end of its line. A word with no space before it is cut hard,
        /// so width 3 turns "abcdefgh" into "abc\ndef\ngh".
        /// </summary>
        public static string DoWordWrap(int lineWidth, string text)
        {
            StringBuilder sb = new StringBuilder(text);
            // lastSpace is an index in the original text. numChars counts the newlines inserted so
            // far, and numCars is the start of the current line.
            int lastSpace = -1;
            int numChars = 0;
            int numCars = 0;

            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] == ' ')
                    lastSpace = i;

                else if (text[i] == '\n')
                {
                    // An existing line break starts a new line, so the column count restarts after
                    // it.
                    lastSpace = i;
                    numCars = i + 1;
                }

                // i + numChars is where character i now sits in the builder; subtracting the line
                // start gives its column.
                if (i - numCars + numChars >= lineWidth)
                {
                    numChars++;

                    // With no usable space on the current line, the break goes just before the
                    // current character.
                    if (lastSpace < numCars || lastSpace == i)
                        lastSpace = i - 1;

                    // numChars has already been increased, so the offset lands just after
                    // lastSpace once the earlier insertions are counted.
                    sb.Insert(numChars + lastSpace, "\n");
                    // The next line starts after the newline just inserted.
                    numCars = numChars + lastSpace + 1;
                }
            }

            return sb.ToString();
        }
    }
}
