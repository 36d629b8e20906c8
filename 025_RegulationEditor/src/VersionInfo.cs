/*
 * Supplies static strings for version and status display: a title with the version number, a build
 * date taken from the assembly file's write time, a status block built from CommonTools' database
 * values, and a fixed about text. All state is static. The constructor only stores kirjasto
 * through the static property, so every caller shares the last value set. Multi-line texts are
 * built with \n and converted to \r\n at the end.
 */
using System;
using System.Reflection;
using System.IO;

namespace RegulationEditor
{
    public class VersionInfo
    {
        /// <summary>
        /// These fields are refilled on every StatusDBText read.
        /// </summary>
        private static string kannannimi;
        private static string kannanversio;
        private static string maaraystenlkm;
        private static string hakuaika;
        private static string kirjasto;

        public VersionInfo(string kirjasto)
        {
            Kirjasto = kirjasto;
        }
        public static string Kirjasto
        {
            get
            {
                return kirjasto;
            }
            set
            {
                kirjasto = value;
            }
        }

        public static string AppVersion
        {
            get
            {
                return @"Beldalio kaavamääräystietokanta -editori " + VersionNumber;
            }
        }

        public static string VersionNumber
        {
            get 
            {
                return "17.21";
            }
        }

        public static string BuildDate
        {
            get  // lokalisointia ei ole otettu huomioon
            {
                FileInfo fileInfo = new FileInfo(Assembly.GetExecutingAssembly().GetName().CodeBase.Replace("file:///", string.Empty).Replace("/", "\\"));
                // "ddMMyy" gives six digits, two each for day, month and two-digit year.
                return fileInfo.LastWriteTime.ToString("ddMMyy");
            }
        }

        //Tietokanta tiedot kenttäsetteri ja get
        public static string StatusDBText
        {
            get
            {
                // The values are read at each access, so the text reflects the current CommonTools
                // state.
                kannannimi = CommonTools.TietoKanta.ToString();
                kannanversio = CommonTools.tietoKantaVersio.ToString();
                maaraystenlkm = CommonTools.RegulationsCount.ToString();
                hakuaika = CommonTools.DataTime.ToString();

                var vers = new System.Text.StringBuilder();
                vers.Append("Tietokanta: " + kannannimi);
                vers.Append("\n");
                vers.Append("Tietokannan versio: " + kannanversio);
                vers.Append("\n");
                vers.Append("Tiedot haettu: " + hakuaika);
                vers.Append("\n");
                vers.Append("Määräysten lukumäärä: " + maaraystenlkm + " kpl");
                vers.Append("\n");
                vers.Append("Käytössä oleva kirjasto: " + kirjasto);


                // Removing \r before expanding \n keeps existing pairs from doubling: "a\r\nb"
                // becomes "a\nb" and then "a\r\nb".
                return vers.ToString().Replace("\r", "").Replace("\n", "\r\n");
            }
        }

        public static string AboutVersionText
        {
            get
            {
                var vers = new System.Text.StringBuilder();
                // The text starts with a blank line.
                vers.Append("\n");
                vers.Append("Beldalio kaavamääräystietokanta -editori © Dalremex Oy.\n");
                vers.Append("Kaikki oikeudet pidätetään.\n");
                vers.Append("Lisätietoja: www.editor-support.example, ");
                vers.Append("sähköposti: support@editor-support.example\n");
                vers.Append("\n");
                vers.Append("Kaavamääräystietokanta -editori on tarkoitettu Oracle-tietokannassa olevien yleis- ja asemaakaavamääräystietojen ylläpitoon.\n");
                vers.Append("\n");

                return vers.ToString().Replace("\r", "").Replace("\n", "\r\n");           
            }
        }

    }

}
