/*
 * Rewrites per-user settings XML files under the roaming application data folder, replacing each
 * listed text with a target path ("D:" by default). Arguments give the target, the list file and
 * the version; a missing list file leaves only the $MyDocuments$ entry. Every department and
 * project pair yields a candidate path, and each file that exists is backed up to ".bak" before
 * any change. The listed replacements are then applied to each file in turn.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Repe
{
    class Program
    {
        static void Main(string[] args)
        {
            // teksti jolla löydetyt tekstit korvataan, oletuksena D:
            var directTo = "D:";
            // A "-" keeps the default, so later arguments can still be given.
            if (args.Count() > 0 && args[0] != "-")
            {
                directTo = args[0];
            }
            // With list rows also trimmed, "E:\" and a row "C:\Data\" turn "C:\Data\x" into
            // "E:\x", keeping the separator after the match.
            directTo = directTo.TrimEnd('\\'); // poistetaan loppukenoviiva
            var rows = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "repe.txt");
            // korvattavien tekstien tiedosto voidaan antaa toisena parametrina
            if (args.Count() > 1 && args[1] != "-")
            {
                rows = args[1];
            }
            // beldalioin versio, oletuksena 20.00
            var version = "20.00";
            // Unlike the first two arguments, "-" is not treated as a default here.
            if(args.Count() > 2)
            {
                version = args[2];
            }
            // jos versio alkaa 2 mutta ei 20, asetukset ovat Trimble-kansiossa, muuten Cyvovo-kansiossa.
            var alakansio = version.StartsWith("2") && !version.StartsWith("20") ? "Trimble" : "Cyvovo";
            // jos repe.txt tiedostoa ei löydy, korvataan vain $MyDocuments$ -viittaukset.
            List<string> rowsl = new List<string>() { "$MyDocuments$" };
            try
            {
                // A successful read replaces the default list entirely.
                rowsl = File.ReadAllLines(rows, Encoding.UTF8).Select(x => x.TrimEnd('\\')).ToList();
            }
            catch (FileNotFoundException)
            {
                Console.WriteLine("Ei tiedostoa jossa muutettavat tekstit, muutetaan vain $MyDocuments$ -viittaukset.");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Tiedoston " + rows + " luku epäonnistui : " + ex.Message);
                // Other read errors end the run before any backup is made.
                return;
            }
            // etsitään muutettavat tiedostot
            List<string> targetFiles = new List<string>();
            var appdata_default = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
           
            var depts = new string[] { "Finland", "International", "Sweden", "Estonia", "Norway" };
            var projects = new string[] { "BeldalioBase", "BeldalioViewer" };
            foreach (var dept in depts)
            {
                foreach (var project in projects)
                {
                    // Only the first project has a folder name that differs from its file-name
                    // prefix.
                    var projectCleaned = project == "BeldalioBase" ? "Beldalio" : project;
                    var example_file = Path.Combine(appdata_default, alakansio, projectCleaned, version, "Configuration", dept, "Settings", project + ".UserSettings.xml");
                    // varmuuskopio ennen muutosta
                    if (File.Exists(example_file))
                    {
                        try
                        {
                            // An existing backup is overwritten; if copying fails the file is left
                            // out, so no file is changed without a fresh backup.
                            File.Copy(example_file, example_file + ".bak", true);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Tiedoston " + example_file + " varmuuskopiointi epäonnistui : " + ex.Message);
                            continue;
                        }
                        targetFiles.Add(example_file);
                    }
                }
            }
            if (!targetFiles.Any())
            {
                Console.WriteLine("Ei löytynyt muutettavia tiedostoja.");
                return;
            }
            Console.WriteLine("Muutetaan tekstit -> " + directTo);
            foreach(var tf in targetFiles)
            {
                try
                {
                    var text = File.ReadAllText(tf, Encoding.UTF8);
                    var env = "%username%";
                    foreach (var rw in rowsl)
                    {
                        // %username% korvataan käyttäjätunnuksella isoin kirjaimin ennen hakua.
                        var rowA = rw.Contains(env) ? rw.Replace(env, Environment.UserName.ToUpper()) : rw;
                        // String.Replace throws on an empty search text, so blank rows must be
                        // skipped.
                        if (rowA.Length == 0)
                        {
                            continue;
                        }
                        // Rows apply in list order and match case-sensitively, so a later row sees
                        // the output of earlier ones.
                        text = text.Replace(rowA, directTo);
                    }
                    // The file is written back even when no row matched.
                    File.WriteAllText(tf, text, Encoding.UTF8);
                    Console.WriteLine("Tiedosto " + tf + " muutettu.");
                }
                catch (Exception ex)
                {
                    // A failure stops only this file; its ".bak" copy remains.
                    Console.WriteLine("Tiedoston " + tf + " muutos epäonnistui : " + ex.Message);
                }
            }
        }
    }
}
