/*
 * Holds one planning regulation record: its Finnish and Swedish captions, code, drawing
 * description, flags and class data, kept as fields with get/set properties. The main constructor
 * stores every argument and then works out the regulation type name, its numeric code and the
 * parent group name. It takes these from the given type or, if that is empty, from the drawing
 * description. The boolean flags also have AsSql forms that return quoted '0' or '1' text. The
 * lookup methods turn drawing codes into full descriptions and back by reading XML files in the
 * application's startup folder on each call, matching on the text before the first space.
 */
#region -----Using directives-----

using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

#endregion

namespace RegulationEditor
{
    public class Regulation
    {
        /// <summary>
        /// Regulation type names with their numeric codes; 3 is not used. GetMaaraystyyppi and
        /// GetMaaraystyyppiKoodi turn the string forms of these values into names and back, and the
        /// constructor stores the name via ToString.
        /// </summary>
        public enum Maaraystyyppi
        {
            Aluekäyttötarkoitus = 0,
            Symbolimääräys = 1,
            Tekstimääräys = 2,
            Viivamääräys = 4
        }

        #region -----Member variables-----

        public string finselite;
        private string arvo;
        public string koodi;
        public string sweselite;
        private string kuvaus;
        private string viite;
        private string tyyppi;
        /// <summary>
        /// Numeric type code kept as a string ("0", "1", "2" or "4"), or null when the constructor
        /// returns early or gets an unknown type name.
        /// </summary>
        public string tyyppikoodi;
        /// <summary>
        /// Name of the group the regulation belongs under; the constructor sets it to
        /// "Käyttötarkoitukset" or "Määräykset" only when it classifies from the drawing
        /// description.
        /// </summary>
        public string parent;
        private bool pika;
        private bool katkaisu;
        private bool kaavakohtainen;
        public string piirtokuv;
        public string rivino;
        private bool passiivinen;
        private string paaluokka;
        private string aliluokka;
        private string aliluokkaId;
        private string info;
        public string taso;
        /// <summary>
        /// The decimal fields default to 0; nothing in this class assigns them beyond their
        /// property setters.
        /// </summary>
        public decimal korkeus;
        public decimal mapkoodi;
        public decimal legend;
        public decimal paramlkm;
        public decimal regtype;
        public string regtypedesc;

        /// <summary>
        /// Tree node reference set only through ParentNode; nothing here keeps it in step with the
        /// Parent string.
        /// </summary>
        public TreeNode parentnode;

        public decimal library;

        private CommonTools comtools = new CommonTools();

        #endregion

        #region -----Constructors-----

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="finselite">The Finnish caption</param>
        /// <param name="arvo">The parameter value</param>
        /// <param name="koodi">The code</param>
        /// <param name="sweselite">The Swedish caption</param>
        /// <param name="kuvaus">The display type</param>
        /// <param name="viite">The references</param>
        /// <param name="pika">Whether prefix is required</param>
        /// <param name="katkaisu">Whether line break is enabled</param>
        /// <param name="kaavakohtainen">Whether specific to a plan</param>
        /// <param name="tyyppi">The regulation type</param>
        /// <param name="passiivinen">Whether status is passive</param>
        /// <param name="paaluokka">The main class</param>
        /// <param name="aliluokka">The sub class</param>
        /// <param name="aliluokkaId">The sub class id</param>
        /// <param name="info">Object status</param>
        public Regulation(
            string finselite,
            string arvo,
            string koodi,
            string sweselite,
            string kuvaus,
            string viite,
            bool pika,
            bool katkaisu,
            bool kaavakohtainen,
            string tyyppi,
            bool passiivinen,
            string paaluokka,
            string aliluokka,
            string aliluokkaId,
            string info
        )
        {
            // Every argument is stored before any classification, so the record is complete even
            // when the code check below returns early.
            this.finselite = finselite;
            this.arvo = arvo;
            this.koodi = koodi;
            this.sweselite = sweselite;
            this.kuvaus = kuvaus;
            this.viite = viite;
            this.pika = pika;
            this.katkaisu = katkaisu;
            this.kaavakohtainen = kaavakohtainen;
            this.passiivinen = passiivinen;
            this.paaluokka = paaluokka;
            this.aliluokka = aliluokka;
            this.aliluokkaId = aliluokkaId;
            this.tyyppi = tyyppi;
            this.info = info;

            // Osayleiskaavamääräyksillä ei ole luokkaa
            if (koodi.IndexOf('Y') >= 0)
                return;
            // A non-empty type name is trusted and only translated to its code; an unknown name
            // leaves tyyppikoodi null. Because null is not equal to "", a null tyyppi also takes
            // this branch and gets a null code.
            if (tyyppi != "")
                tyyppikoodi = GetMaaraystyyppiKoodi(tyyppi);
            // Jos piirtokuvaus on tyhjä, kyseessä on kaavakartan selite -> käyttötarkoitus
            else if (kuvaus == "")
            {
                // An empty drawing description gives area use: name from the enum, code "0",
                // matching what GetMaaraystyyppiKoodi returns for that name.
                Tyyppi = Maaraystyyppi.Aluekäyttötarkoitus.ToString();
                tyyppiKoodi = "0"; // Sql:ään vain koodi
                Parent = "Käyttötarkoitukset";
            }
            // Muut määräykset, jotka ovat kartalla: ei tyyppi attribuuttia
            else if (kuvaus.Length > 5)
            {
                // Length above 5 makes sure index 5 exists; the sixth character picks the type.
                // For a description like "xxxxx0yy" the result is area use; any other sixth
                // character, such as in "xxxxx3yy", gives a text regulation with code "2". A null
                // description throws here, since Length is read on it.
                if (kuvaus.Substring(5, 1) == "0")
                {
                    Tyyppi = Maaraystyyppi.Aluekäyttötarkoitus.ToString();
                    tyyppiKoodi = "0"; // Sql:ään vain koodi
                    Parent = "Käyttötarkoitukset";
                }
                else
                {
                    Tyyppi = Maaraystyyppi.Tekstimääräys.ToString();
                    tyyppiKoodi = "2"; // Sql:ään vain koodi
                    Parent = "Määräykset";
                }
            }
            // Muut määräykset, jotka eivät ole kartalla: piirtokuvaus on lyhyempi kuin 5 merkkiä, kuten DIV2
            else
            {
                // Descriptions of five characters or fewer, which cannot be checked at index 5,
                // also fall back to area use with code "0".
                Tyyppi = Maaraystyyppi.Aluekäyttötarkoitus.ToString();
                tyyppiKoodi = "0"; // Sql:ään vain koodi
                Parent = "Käyttötarkoitukset";
            }
        }

        /// <summary>
        /// Builds a nearly empty record with one field set: "mtyyppi" fills the type name,
        /// "piirtoteksti" fills the drawing text, and any other selector leaves every field at its
        /// default. No classification is run, so tyyppikoodi and Parent stay null.
        /// </summary>
        public Regulation(
            string mika,
            string muuttuja
        )
        {
            if (mika == "mtyyppi")
                tyyppi = muuttuja;
            if (mika == "piirtoteksti")
                piirtokuv = muuttuja;
        }

        #endregion

        #region -----Properties-----

        /// <summary>
        /// Plain accessor over the public taso field; both the field and the property can be used
        /// to change it.
        /// </summary>
        public string Taso
        {
            get
            {
                return this.taso;
            }
            set
            {
                this.taso = value;
            }
        }

        public decimal Korkeus
        {
            get
            {
                return this.korkeus;
            }
            set
            {
                this.korkeus = value;
            }
        }

        public decimal Mapkoodi
        {
            get
            {
                return this.mapkoodi;
            }
            set
            {
                this.mapkoodi = value;
            }
        }

        public decimal Legend
        {
            get
            {
                return this.legend;
            }
            set
            {
                this.legend = value;
            }
        }

        public decimal ParamLkm
        {
            get
            {
                return this.paramlkm;
            }
            set
            {
                this.paramlkm = value;
            }
        }

        public decimal RegType
        {
            get
            {
                return this.regtype;
            }
            set
            {
                this.regtype = value;
            }
        }
        public string RegTypeDesc
        {
            get
            {
                return this.regtypedesc;
            }
            set
            {
                this.regtypedesc = value;
            }
        }

        public decimal Library
        {
            get
            {
                return this.library;
            }
            set
            {
                this.library = value;
            }
        }

        public void YleiskaavaMaarays()
        {

        }

        public string finSelite
        {
            get
            {
                return this.finselite;
            }
            set
            {
                this.finselite = value;
            }
        }

        public string Arvo
        {
            get
            {
                return this.arvo;
            }
            set
            {
                this.arvo = value;
            }
        }

        /// <summary>
        /// Get the koodi parameter, which is the unique id
        /// </summary>
        public string Koodi
        {
            get
            {
                return this.koodi;
            }
            set
            {
                this.koodi = value;
            }
        }

        /// <summary>
        /// Read-only view of the code without a two-character suffix whenever the code contains
        /// '$'. For example, "AB$1" gives "AB" and "AB12" is returned unchanged. A null code
        /// throws, and so does a one-character code "$", because its Substring length is -1.
        /// </summary>
        public string FixedKoodi
        {
            get
            {
                if (this.koodi.IndexOf("$") < 0)
                    return this.koodi;
                else
                    return this.koodi.Substring(0, this.koodi.Length - 2);
            }
        }

        /// <summary>
        /// Get the Swedish caption
        /// </summary>
        public string sweSelite
        {
            get
            {
                return this.sweselite;
            }
            set
            {
                this.sweselite = value;
            }
        }

        /// <summary>
        /// Get the status
        /// </summary>
        public string Info
        {
            get
            {
                return this.info;
            }
            set
            {
                this.info = value;
            }
        }

        /// <summary>
        /// Get the display type
        /// </summary>
        public string Kuvaus
        {
            get
            {
                return this.kuvaus;
            }
            set
            {
                this.kuvaus = value;
            }
        }

        /// <summary>
        /// Get the references
        /// </summary>
        public string Viite
        {
            get
            {
                return this.viite;
            }
            set
            {
                this.viite = value;
            }
        }

        public string Tyyppi
        {
            get
            {
                return this.tyyppi;
            }
            set
            {
                this.tyyppi = value;
            }
        }

        /// <summary>
        /// The constructor writes the type code through this property, so the field and the
        /// property always hold the same value.
        /// </summary>
        public string tyyppiKoodi
        {
            get
            {
                return this.tyyppikoodi;
            }
            set
            {
                this.tyyppikoodi = value;
            }
        }

        /// <summary>
        /// Get the parent name
        /// </summary>
        public string Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.parent = value;
            }
        }

        public TreeNode ParentNode
        {
            get
            {
                return this.parentnode;
            }
            set
            {
                this.parentnode = value;
            }
        }

        public bool Pika
        {
            get
            {
                return this.pika;
            }
            set
            {
                this.pika = value;
            }
        }

        /// <summary>
        /// Returns the quotes as part of the string, so the result can be put straight into SQL
        /// text as a literal; false gives '0' and true gives '1'.
        /// </summary>
        public string PikaAsSql
        {
            get
            {
                if (this.pika == false)
                    return "'0'";
                else
                    return "'1'";
            }
        }

        public bool Katkaisu
        {
            get
            {
                return this.katkaisu;
            }
            set
            {
                this.katkaisu = value;
            }
        }

        /// <summary>
        /// Same quoted '0'/'1' form as PikaAsSql, for the line-break flag.
        /// </summary>
        public string KatkaisuAsSql
        {
            get
            {
                if (this.katkaisu == false)
                    return "'0'";
                else
                    return "'1'";
            }
        }

        public bool Passiivinen
        {
            get
            {
                return this.passiivinen;
            }
            set
            {
                this.passiivinen = value;
            }
        }

        /// <summary>
        /// Same quoted '0'/'1' form, for the passive status flag.
        /// </summary>
        public string PassiivinenAsSql
        {
            get
            {
                if (this.passiivinen == false)
                    return "'0'";
                else
                    return "'1'";
            }
        }

        public bool Kaavakohtainen
        {
            get
            {
                return this.kaavakohtainen;
            }
            set
            {
                this.kaavakohtainen = value;
            }
        }

        /// <summary>
        /// Same quoted '0'/'1' form, for the plan-specific flag.
        /// </summary>
        public string KaavakohtainenAsSql
        {
            get
            {
                if (this.kaavakohtainen == false)
                    return "'0'";
                else
                    return "'1'";
            }
        }

        public string piirtoKuv
        {
            get
            {
                return this.piirtokuv;
            }
            set
            {
                this.piirtokuv = value;
            }
        }

        public string Paaluokka
        {
            get
            {
                return this.paaluokka;
            }
            set
            {
                this.paaluokka = value;
            }
        }

        /// <summary>
        /// Adds the "mc_" prefix to form a key; string concatenation treats a null main class as
        /// empty, so null gives "mc_".
        /// </summary>
        public string PaaluokkaKey
        {
            get
            {
                return "mc_" + this.paaluokka;
            }
        }

        public string Aliluokka
        {
            get
            {
                return this.aliluokka;
            }
            set
            {
                this.aliluokka = value;
            }
        }

        /// <summary>
        /// Same pattern with the "sc_" prefix for the sub class, for example sub class "12" gives
        /// "sc_12".
        /// </summary>
        public string AliluokkaKey
        {
            get
            {
                return "sc_" + this.aliluokka;
            }
        }

        public string AliluokkaId
        {
            get
            {
                return this.aliluokkaId;
            }
            set
            {
                this.aliluokkaId = value;
            }
        }

        /// <summary>
        /// For debugging
        /// </summary>
        public string riviNo
        {
            get
            {
                return this.rivino;
            }
            set
            {
                this.rivino = value;
            }
        }

        #endregion

        /// <summary>
        /// Get the parameter type from its code
        /// </summary>
        public string GetMaaraystyyppi(string kuvauskoodi)
        {
            // Works the other way from GetMaaraystyyppiKoodi; any code outside "0", "1", "2" and
            // "4" (including "3" and null) gives null.
            switch (kuvauskoodi)
            {
                case "0":
                    return Maaraystyyppi.Aluekäyttötarkoitus.ToString();

                case "1":
                    return Maaraystyyppi.Symbolimääräys.ToString();

                case "2":
                    return Maaraystyyppi.Tekstimääräys.ToString();

                case "4":
                    return Maaraystyyppi.Viivamääräys.ToString();

                default:
                    return null;
            }
        }

        /// <summary>
        /// Get the parameter type code from its value
        /// </summary>
        public string GetMaaraystyyppiKoodi(string mtyyppi)
        {
            // Matching is exact and case-sensitive on the enum names, so the input must be spelled
            // with the same Finnish characters; anything else gives null.
            switch (mtyyppi)
            {
                case "Aluekäyttötarkoitus":
                    return "0";

                case "Symbolimääräys":
                    return "1";

                case "Tekstimääräys":
                    return "2";

                case "Viivamääräys":
                    return "4";

                default:
                    return null;
            }
        }

        /// <summary>
        /// Get the drawing type from its code
        /// </summary>
        public string GetPiirtokuvausViiva(string piirtokoodi)
        {
            // Reloads the XML file from the startup folder on every call, so each lookup costs a
            // file read and parse, and a missing file makes Load throw.
            XmlDataDocument xmldoc = new XmlDataDocument();
            string fileName = System.IO.Path.Combine(Application.StartupPath, "SelitysosanPiirtoKuvausViiva.xml");
            xmldoc.Load(fileName);
            // kuvausKoodit is used only for its Count; the loop reads kuvaukset by the same index,
            // so the two node lists must be the same length and in the same order.
            XmlNodeList kuvausKoodit = xmldoc.SelectNodes("//SelitysosanPiirtoKuvausViivaDs/SelitysosanPiirtoKuvausViiva/PiirtoKoodi");
            XmlNodeList kuvaukset = xmldoc.SelectNodes("//SelitysosanPiirtoKuvausViivaDs/SelitysosanPiirtoKuvausViiva/PiirtoKuvaus");

            string kuvaus = "";

            for (int i = 0; i < kuvausKoodit.Count; i++)
            {
                // The code is the PiirtoKuvaus text up to its first space, for example "AB12 some
                // text" gives "AB12". Every description must contain a space, or IndexOf returns
                // -1 and Substring throws. InnerXml gives escaped markup, so an ampersand is
                // compared as "&amp;".
                kuvaus = kuvaukset[i].InnerXml.ToString().Substring(0, kuvaukset[i].InnerXml.ToString().IndexOf(" "));
                // The first matching entry wins; later entries with the same leading code are
                // never reached.
                if (piirtokoodi == kuvaus)
                    return kuvaukset[i].InnerXml.ToString();
            }

            // Null means no entry matched, which also covers a file with no matching nodes.
            return null;
        }

        /// <summary>
        /// Get the drawing type code from its value
        /// </summary>
        public string GetPiirtokuvausViivaKoodi(string piirtokuvaus)
        {
            // Reverse of GetPiirtokuvausViiva on the same file: the whole description must match
            // exactly, and the text before its first space is returned as the code.
            XmlDataDocument xmldoc = new XmlDataDocument();
            string fileName = System.IO.Path.Combine(Application.StartupPath, "SelitysosanPiirtoKuvausViiva.xml");
            xmldoc.Load(fileName);
            XmlNodeList kuvausKoodit = xmldoc.SelectNodes("//SelitysosanPiirtoKuvausViivaDs/SelitysosanPiirtoKuvausViiva/PiirtoKoodi");
            XmlNodeList kuvaukset = xmldoc.SelectNodes("//SelitysosanPiirtoKuvausViivaDs/SelitysosanPiirtoKuvausViiva/PiirtoKuvaus");

            string kuvaus = "";

            for (int i = 0; i < kuvausKoodit.Count; i++)
            {
                // Whole InnerXml is compared here, so a caller must pass the full text, including
                // any escaping, exactly as GetPiirtokuvausViiva returns it.
                kuvaus = kuvaukset[i].InnerXml.ToString();
                if (piirtokuvaus == kuvaus)
                    return kuvaukset[i].InnerXml.ToString().Substring(0, kuvaukset[i].InnerXml.ToString().IndexOf(" "));
            }

            return null;
        }

        /// <summary>
        /// Get the drawing type from its code
        /// </summary>
        public string GetPiirtokuvausMuut(string piirtokoodi)
        {
            // Same code-to-description lookup as GetPiirtokuvausViiva, but it reads the other
            // legend drawing file with its own root and record element names.
            XmlDataDocument xmldoc = new XmlDataDocument();
            string fileName = System.IO.Path.Combine(Application.StartupPath, "SelitysosanPiirtoKuvausMuut.xml");
            xmldoc.Load(fileName);
            XmlNodeList kuvausKoodit = xmldoc.SelectNodes("//SelitysosanPiirtoKuvausMuutDs/SelitysosanPiirtoKuvausMuut/PiirtoKoodi");
            XmlNodeList kuvaukset = xmldoc.SelectNodes("//SelitysosanPiirtoKuvausMuutDs/SelitysosanPiirtoKuvausMuut/PiirtoKuvaus");

            string kuvaus = "";

            for (int i = 0; i < kuvausKoodit.Count; i++)
            {
                kuvaus = kuvaukset[i].InnerXml.ToString().Substring(0, kuvaukset[i].InnerXml.ToString().IndexOf(" "));
                if (piirtokoodi == kuvaus)
                    return kuvaukset[i].InnerXml.ToString();
            }

            return null;
        }

        /// <summary>
        /// Get the drawing type code from its value
        /// </summary>
        public string GetPiirtokuvausMuutKoodi(string piirtokuvaus)
        {
            // Reverse lookup on the same file as GetPiirtokuvausMuut; a full description returned
            // by that method maps back to its leading code.
            XmlDataDocument xmldoc = new XmlDataDocument();
            string fileName = System.IO.Path.Combine(Application.StartupPath, "SelitysosanPiirtoKuvausMuut.xml");
            xmldoc.Load(fileName);
            XmlNodeList kuvausKoodit = xmldoc.SelectNodes("//SelitysosanPiirtoKuvausMuutDs/SelitysosanPiirtoKuvausMuut/PiirtoKoodi");
            XmlNodeList kuvaukset = xmldoc.SelectNodes("//SelitysosanPiirtoKuvausMuutDs/SelitysosanPiirtoKuvausMuut/PiirtoKuvaus");

            string kuvaus = "";

            for (int i = 0; i < kuvausKoodit.Count; i++)
            {
                kuvaus = kuvaukset[i].InnerXml.ToString();
                if (piirtokuvaus == kuvaus)
                    return kuvaukset[i].InnerXml.ToString().Substring(0, kuvaukset[i].InnerXml.ToString().IndexOf(" "));
            }

            return null;
        }

        /// <summary>
        /// Same lookup pattern, but it reads the map drawing line file and matches the additional
        /// code against the text before each description's first space.
        /// </summary>
        public string GetLisakoodiViiva(string lisakoodi)
        {
            XmlDataDocument xmldoc = new XmlDataDocument();
            string fileName = System.IO.Path.Combine(Application.StartupPath, "KartanPiirtoKuvausViiva.xml");
            xmldoc.Load(fileName);
            XmlNodeList lisakoodit = xmldoc.SelectNodes("//KartanPiirtoKuvausViivaDs/KartanPiirtoKuvausViiva/PiirtoKoodi");
            XmlNodeList kuvaukset = xmldoc.SelectNodes("//KartanPiirtoKuvausViivaDs/KartanPiirtoKuvausViiva/PiirtoKuvaus");

            string lisakoodikuvaus = "";

            for (int i = 0; i < lisakoodit.Count; i++)
            {
                // Each description needs a space; a description without one throws before any
                // later entries are checked.
                lisakoodikuvaus = kuvaukset[i].InnerXml.ToString().Substring(0, kuvaukset[i].InnerXml.ToString().IndexOf(" "));
                if (lisakoodi == lisakoodikuvaus)
                    return kuvaukset[i].InnerXml.ToString();
            }

            return null;
        }

        /// <summary>
        /// Reverse of GetLisakoodiViiva: exact full-description match, returning the leading code.
        /// </summary>
        public string GetLisakoodiViivaKoodi(string lisakoodikuvaus)
        {
            XmlDataDocument xmldoc = new XmlDataDocument();
            string fileName = System.IO.Path.Combine(Application.StartupPath, "KartanPiirtoKuvausViiva.xml");
            xmldoc.Load(fileName);
            XmlNodeList lisakoodit = xmldoc.SelectNodes("//KartanPiirtoKuvausViivaDs/KartanPiirtoKuvausViiva/PiirtoKoodi");
            XmlNodeList kuvaukset = xmldoc.SelectNodes("//KartanPiirtoKuvausViivaDs/KartanPiirtoKuvausViiva/PiirtoKuvaus");

            string lisakoodi = "";

            for (int i = 0; i < lisakoodit.Count; i++)
            {
                lisakoodi = kuvaukset[i].InnerXml.ToString();
                if (lisakoodikuvaus == lisakoodi)
                    return kuvaukset[i].InnerXml.ToString().Substring(0, kuvaukset[i].InnerXml.ToString().IndexOf(" "));
            }

            return null;
        }

        /// <summary>
        /// Same lookup against the map drawing file for the other, non-line kinds; the first entry
        /// whose leading code matches is returned in full.
        /// </summary>
        public string GetLisakoodiMuut(string lisakoodi)
        {
            XmlDataDocument xmldoc = new XmlDataDocument();
            string fileName = System.IO.Path.Combine(Application.StartupPath, "KartanPiirtoKuvausMuut.xml");
            xmldoc.Load(fileName);
            XmlNodeList lisakoodit = xmldoc.SelectNodes("//KartanPiirtoKuvausMuutDs/KartanPiirtoKuvausMuut/PiirtoKoodi");
            XmlNodeList kuvaukset = xmldoc.SelectNodes("//KartanPiirtoKuvausMuutDs/KartanPiirtoKuvausMuut/PiirtoKuvaus");

            string lisakoodikuvaus = "";

            for (int i = 0; i < lisakoodit.Count; i++)
            {
                lisakoodikuvaus = kuvaukset[i].InnerXml.ToString().Substring(0, kuvaukset[i].InnerXml.ToString().IndexOf(" "));
                if (lisakoodi == lisakoodikuvaus)
                    return kuvaukset[i].InnerXml.ToString();
            }

            return null;
        }

        /// <summary>
        /// Reverse of GetLisakoodiMuut; null if no description in the file matches exactly.
        /// </summary>
        public string GetLisakoodiMuutKoodi(string lisakoodikuvaus)
        {
            XmlDataDocument xmldoc = new XmlDataDocument();
            string fileName = System.IO.Path.Combine(Application.StartupPath, "KartanPiirtoKuvausMuut.xml");
            xmldoc.Load(fileName);
            XmlNodeList lisakoodit = xmldoc.SelectNodes("//KartanPiirtoKuvausMuutDs/KartanPiirtoKuvausMuut/PiirtoKoodi");
            XmlNodeList kuvaukset = xmldoc.SelectNodes("//KartanPiirtoKuvausMuutDs/KartanPiirtoKuvausMuut/PiirtoKuvaus");

            string lisakoodi = "";

            for (int i = 0; i < lisakoodit.Count; i++)
            {
                lisakoodi = kuvaukset[i].InnerXml.ToString();
                if (lisakoodikuvaus == lisakoodi)
                    return kuvaukset[i].InnerXml.ToString().Substring(0, kuvaukset[i].InnerXml.ToString().IndexOf(" "));
            }

            return null;
        }
    }
}
