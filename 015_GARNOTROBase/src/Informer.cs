/*
 * Collects counts, missing-item flags and a selection filter from callers, then turns them into
 * one-line Finnish status messages built from the numbered fragments in _infoText. Callers fill
 * the state through SetCount, SetMissing, SetMissingCount and SetFilter, then ask GetInfo for a
 * topic. Each report reads fixed keys straight from the dictionaries, so those keys must already
 * be set or the lookup throws KeyNotFoundException. Plural endings and list joining work by
 * appending further numbered fragments, so the wording changes only through the text table.
 */
using System.Collections.Generic;

namespace GARNOTRO.Base
{
    internal class Informer
    {
        /// <summary>
        /// Counts by name; GetInfoFile reads the keys points, lines, linePoints, notes and errors.
        /// </summary>
        Dictionary<string, int> _count = new Dictionary<string, int>();
        /// <summary>
        /// Missing flags by name; the reports read the keys layers and symbols.
        /// </summary>
        Dictionary<string, bool> _missing = new Dictionary<string, bool>();
        /// <summary>
        /// Counts of missing items, read only when the matching flag in _missing is true.
        /// </summary>
        Dictionary<string, int> _missingCount = new Dictionary<string, int>();
        /// <summary>
        /// Maps each selectable item to whether it is selected; it stays empty until SetFilter
        /// replaces it.
        /// </summary>
        Dictionary<string, bool> _filter = new Dictionary<string, bool>();
        /// <summary>
        /// Message fragments addressed by number; reports join them with counts and spaces, so
        /// editing one fragment changes every sentence that uses it.
        /// </summary>
        Dictionary<string, string> _infoText = new Dictionary<string, string>
        {
            //base information texts
            { "1", "Tiedostosta löydettiin" }, //"Tiedostosta löydettiin 28 pistettä ja 32 viivaa (41 viivan taitepistettä)"
            { "2", "piste" },
            { "3", "viiva" },
            { "4", "viivan taitepiste" },
            { "5", "koodin määrittely puuttuu tasomäärittelystä, katso lisätiedot Loki-välilehdeltä" },
            { "6", "Kaikki koodit löytyvät tasomäärittelystä" },//"Kaikki koodit löytyvät tasomäärittelystä"
            { "7", "koodia joiden symboliikka puuttuu. Lisätiedot Loki-välilehdeltä" },
            { "8", "Kaikkien määriteltyjen koodien symbolit löytyvät hakemistosta" },//"Kaikkien määriteltyjen koodien symbolit löytyvät hakemistosta"
            { "9", "(huom. koodien määrittelyjä puuttuu)" },//"Kaikkien määriteltyjen koodien symbolit löytyvät hakemistosta (huom. koodien määrittelyjä puuttuu)"
            { "10", "Pinnat" },//"Pinnat 1-8 ja 14 valittu piirrettäväksi, poista klikkaus piirtämättömistä pinnoista"
            { "11", "ja" },
            { "12", "Pinta" },//"Pinta 1 valittu piirrettäväksi, poista klikkaus piirtämättömistä pinnoista"
            { "13", "Kaikki pinnat valittu piirrettäväksi, tee muokkaukset Rajaa-välilehdellä" },
            { "14", "valittu piirrettäväksi" },
            { "15", "kommentti" },//"3 kommenttia"
            { "16", "virherivi" },//"2 virheriviä"
            { "17", "ttä" },
            { "18", "a" },
            { "19", "ä" },
            { "20", "Mitään pintaa ei valittu piirrettäväksi, mitään ei piirretä" },
            { "21", "Valitusta tiedostosta löytyy" }
        };

        //class initialization and setters

        public Informer()
        {
        }

        public void SetCount(string key, int value)
        {
            AddOrUpdateDictionary(_count, key, value);
        }

        public void SetMissing(string key, bool value)
        {
            AddOrUpdateDictionary(_missing, key, value);
        }

        public void SetMissingCount(string key, int value)
        {
            AddOrUpdateDictionary(_missingCount, key, value);
        }

        public void SetFilter(Dictionary<string, bool> filter)
        {
            // Keeps the caller's dictionary itself rather than a copy, so any later change to it
            // shows up in later reports.
            _filter = filter;
        }

        /// <summary>
        /// Sets the value whether or not the key exists; a repeated key simply overwrites the
        /// earlier value.
        /// </summary>
        private void AddOrUpdateDictionary<T>(Dictionary<string, T> dictionary, string key, T value)
        {
            if (dictionary.ContainsKey(key))
            {
                dictionary[key] = value;
            }
            else
            {
                dictionary.Add(key, value);
            }
        }
        // info methods

        public List<string> GetInfoFile()
        {
            //example output "Tiedostosta löydettiin 1 piste ja 2 viivaa (3 viivan taitepistettä)"
            List<string> infoList = new List<string>();

            // Each nonzero count adds one phrase, and fragment 17 is appended as a plural ending
            // when the count is above 1, so a count of 1 gives the bare word and 2 gives the word
            // plus fragment 17.
            if (_count["points"] > 0)
            {
                string pisteSuffix = _count["points"] > 1 ? _infoText["17"] : "";
                infoList.Add(_count["points"].ToString() + " " + _infoText["2"] + pisteSuffix);
            }
            if (_count["lines"] > 0)
            {
                // The line phrase carries the linePoints count in brackets, with its own plural
                // ending decided apart from the line count; linePoints is read only when lines is
                // above zero.
                string taiteSuffix = (_count["linePoints"] > 1) ? _infoText["17"] : "";
                string viivaSuffix = (_count["lines"] > 1) ? _infoText["18"] : "";

                infoList.Add(_count["lines"].ToString() + " " + _infoText["3"] + viivaSuffix + " (" + _count["linePoints"].ToString() + " " + _infoText["4"] + taiteSuffix + ")");
            }
            if (_count["notes"] > 0)
            {
                string noteSuffix = (_count["notes"] > 1) ? _infoText["18"] : "";
                infoList.Add(_count["notes"].ToString() + " " + _infoText["15"] + noteSuffix);
            }
            if (_count["errors"] > 0)
            {
                string errorSuffix = (_count["errors"] > 1) ? _infoText["19"] : "";
                infoList.Add(_count["errors"].ToString() + " " + _infoText["16"] + errorSuffix);
            }

            string output = _infoText["1"] + " ";

            int infosize = infoList.Count;
            // Joins phrases with commas except the last two, which get fragment 11 between them.
            // For phrases A, B and C, i=0 adds a comma, i=1 adds fragment 11 and i=2 adds nothing,
            // giving A, B 11 C. With no phrases the result is fragment 1 followed by a space.
            for (int i = 0; i < infosize; i++)
            {
                output += infoList[i];
                if ((infosize > 2) && (i < infosize - 2))
                {
                    output += ", ";
                }
                else if ((infosize > 1) && (i < infosize - 1))
                {
                    output += " " + _infoText["11"] + " ";
                }
            }
            return new List<string> { output };
        }

        public List<string> GetInfoLayers()
        {
            //example output "1 koodin määrittely puuttuu tasomäärittelystä, katso lisätiedot Loki-välilehdeltä"
            //if none missing "Kaikki koodit löytyvät tasomäärittelystä"
            List<string> outputList = new List<string>();

            // When the layers flag is true, _missingCount must also hold the key layers.
            if (_missing["layers"])
            {
                outputList.Add(_missingCount["layers"].ToString() + " " + _infoText["5"]);
            }
            else
            {
                outputList.Add(_infoText["6"]);
            }
            return outputList;
        }

        public List<string> GetInfoSymbols()
        {
            //example output "Kaikkien määriteltyjen koodien symbolit löytyvät hakemistosta"
            //layer missing add "(huom. koodien määrittelyjä puuttuu)"
            List<string> outputList = new List<string>();

            // If symbols are missing, the layers flag is not read; otherwise it decides whether
            // fragment 9 is added as a second line.
            if (_missing["symbols"])
            {
                outputList.Add(_infoText["21"] + " " + _missingCount["symbols"].ToString() + " " + _infoText["7"]);
            }
            else
            {
                outputList.Add(_infoText["8"]);
                if (_missing["layers"])
                {
                    outputList.Add(_infoText["9"]);
                }
            }
            return outputList;
        }

        public List<string> GetInfoErrors()
        {
            // Always returns one empty string, so the caller gets a line rather than an empty
            // list.
            List<string> outputList = new List<string>() { "" };

            return outputList;
        }

        public List<string> GetInfoFinal_OLD()
        {
            //example output "Pinnat 1-8 ja 14 valittu piirrettäväksi, poista klikkaus piirtämättömistä pinnoista"
            //one pinta "Pinta 1 valittu piirrettäväksi, poista klikkaus piirtämättömistä pinnoista"
            List<string> outputList = new List<string>();
            List<string> ekat = new List<string>();
            bool kaikki = true;
            int filterSize = 0;
            string output = _infoText["10"] + " ";
            // Collects the keys whose value is true; kaikki stays true only if none are.
            foreach (KeyValuePair<string, bool> item in _filter)
            {
                filterSize++;
                if (item.Value)
                {
                    kaikki = false;
                    ekat.Add(item.Key);
                }
            }
            // Fragment 11 goes before the last key and commas go between the earlier ones; with a
            // single key the whole string is replaced by fragment 12 plus that key.
            for (int i = 0; i < ekat.Count; i++)
            {
                output += ekat[i];
                if (ekat.Count > 1)
                {
                    if (i == ekat.Count - 2)
                    {
                        output += " " + _infoText["11"] + " ";
                    }
                    else if (i < ekat.Count - 1)
                    {
                        output += ", ";
                    }
                }
                else
                {
                    output = _infoText["12"] + " " + ekat[i];
                }
            }
            // Both cases, no key selected and every key selected, produce the fragment 13 message.
            if ((kaikki) || (_filter.Count == ekat.Count))
            {
                outputList.Add(_infoText["13"]);
            }
            else
            {
                outputList.Add(output + " " + _infoText["14"]);
            }

            return outputList;
        }
        public List<string> GetInfoFinal()
        {
            string output = "";
            List<string> selected = new List<string>();

            // Selected keys are taken in the order the dictionary enumerates them.
            foreach (KeyValuePair<string, bool> item in _filter)
            {
                if (item.Value)
                {
                    selected.Add(item.Key);
                }
            }
            int filterSize = this._filter.Count;
            int ekatSize = selected.Count;
            // An empty filter also lands here, since 0 equals 0, and so gives fragment 13.
            if (filterSize == ekatSize)
            {
                output = _infoText["13"];
            }
            else if (ekatSize == 0)
            {
                // Reached when the filter has entries but none of them is selected.
                output = _infoText["20"];
            }
            else
            {
                // Fragment 10 starts the sentence for several selections and fragment 12 for one.
                // For example, selections 1, 2 and 14 give fragment 10, then 1, 2 11 14, then
                // fragment 14.
                output = ((ekatSize > 1) ? _infoText["10"] : _infoText["12"]) + " ";
                for (int i = 0; i < ekatSize; i++)
                {
                    output += selected[i];
                    if (ekatSize > 2 && i < ekatSize - 2)
                    {
                        output += ", ";
                    }
                    else if (ekatSize > 1 && i < ekatSize - 1)
                    {
                        output += " " + _infoText["11"] + " ";
                    }
                }
                output += " " + _infoText["14"];
            }
            return new List<string> { output };
        }

        public List<string> GetInfo(string topic)
        {
            List<string> output = new List<string>();
            // An unknown topic returns the empty list created above.
            switch (topic)
            {
                case "file":
                    output = GetInfoFile();
                    break;
                case "layers":
                    output = GetInfoLayers();
                    break;
                case "symbols":
                    output = GetInfoSymbols();
                    break;
                case "errors":
                    output = GetInfoErrors();
                    break;
                case "final":
                    output = GetInfoFinal();
                    break;
            }
            return output;
        }
    }
}
