/*
 * Turns drawing entities into plan data. It builds a plan identifier from the info block, reads a
 * regulation table from a settings file, and matches text-carrying lines to their nearest label.
 * For lines and texts the regulation code is cut from the layer name by GetDbRegulationCode, and
 * that code keys both the static regulation table and the layerLineTexts buckets. GetLineText
 * therefore returns text only after ReadDescriptionsFromRegulationFile and
 * CombineLineRegulationObjects have run. EditPlanInfo copies the info block's attributes into a
 * dialog and back, and the static helpers split MText into single-line texts and pick a code out
 * of XData.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;

namespace AreaPlanningDatabase
{

    public partial class PlanDatabase : GARNOTRODatabase
    {

        /// <summary>
        /// EncodeName escapes characters that are not valid in an XML name as _xHHHH_. For example,
        /// kuntakoodi "091" and kaavatunnus "12/3" give "k091-12_x002F_3". The leading "k" also
        /// keeps a code that starts with a digit from having that digit escaped.
        /// </summary>
        public string PlanId
        {
            get
            {

                // koska posti antaa kaavatunnuksen usein kauttaviivalla, sitä ei voi käyttää luokan nimeksi
                return XmlConvert.EncodeName("k" + infoBlockAttributes.GetValue("kuntakoodi") + "-" + infoBlockAttributes.GetValue("kaavatunnus"));
            }
        }

        public void Unhighlight() {
            planObjects.Highlight(false); 
        }

        public static Regulation GetRegulation(string regulationCode)
        {
            // Dictionary lookups throw on a null key, and GetDbRegulationCode returns null for
            // short layer names, so null is answered here.
            if (regulationCode == null ) {
                return null;
            }
            Regulation regulation;
            return regulations.TryGetValue(  regulationCode , out regulation) ? regulation : null;
        }

        /// <summary>
        /// Returns null when the layer is too short, when no bucket exists for its code, when the
        /// regulation is not text-carrying, or when the nearest text is farther than maxDist.
        /// </summary>
        public static string GetLineText(Transaction tr, Polyline pline, double maxDist)
        {
            DBText dbText = null;
            string regulationCode = GetDbRegulationCode(pline.Layer);
            if (regulationCode == null) {
                return null;
            }
            // if the regulation requires text, get the category,
            // get all texts for the category, 
            // find the closest one

            ObjectIdCollection textIds;
            if (layerLineTexts.TryGetValue(regulationCode, out textIds)) {
                dbText = FindClosestText(tr, pline, textIds, maxDist);
            }

            return dbText?.TextString;
        }


        public bool ReadDescriptionsFromRegulationFile(string fileName = null)
        {
            string filePath = fileName;
            // An empty or blank argument falls back to the regulation menu file in the user
            // directory.
            if ( String.IsNullOrWhiteSpace(filePath) ) {
                filePath = FindUserDirectory() + @"\" + regulationMenuFileName;
            }
            
            // A path containing "_gp_" switches to general plan mode. That changes both the
            // command name that rows must carry and the gp flag given to each Regulation.
            bool gp = filePath.Contains("_gp_");
            bool succeeded = true;
            string commandName = gp ? Regulation.SettingsFunctionNameGp : Regulation.SettingsFunctionNameAp;
            // The table is emptied before reading, so a failure partway leaves only the rows read
            // so far.
            regulations.Clear();
            StreamReader settingsRead = null;
            try {
                // Encoding.Default is the system's ANSI code page on .NET Framework, so the file
                // is expected in that encoding rather than UTF-8.
                settingsRead = new StreamReader(filePath, Encoding.Default);
                string settingsRow = settingsRead.ReadLine();
                while ( settingsRow != null ) { 
                    bool featureLine = false;
                    bool designLine = false;
                    // Only rows starting with one of three section prefixes are parsed. The first
                    // sets featureLine, the third sets designLine, and every other row is skipped.
                    if ( settingsRow.StartsWith("Käyttötarkoitukset") ) {
                        featureLine = true;
                    }
                    else if ( settingsRow.StartsWith("Määräykset") ) {
                        featureLine = false;
                    }
                    else if (settingsRow.StartsWith("Aluerajat")) { 
                        designLine = true;
                    }
                    else {
                        settingsRow = settingsRead.ReadLine();
                        continue;
                    }
                    // A section row must also carry the command for the current mode, so rows of
                    // the other plan kind are ignored.
                    if (!settingsRow.Contains("|command=(" + commandName)) {
                            settingsRow = settingsRead.ReadLine();
                        continue;
                    }
                    Regulation RegulationSettings = new Regulation(settingsRow, featureLine, designLine, gp);
                    // Rows that the Regulation constructor rejects are dropped. A later row with
                    // the same Code replaces an earlier one.
                    if ( RegulationSettings.IsOk ) { 
                        regulations [ RegulationSettings .Code ] = RegulationSettings;
                    }
                    settingsRow = settingsRead.ReadLine();
                }
            }
            catch (Exception ex) {

                // Any read error is shown to the user and reported as false. The finally block
                // still closes the reader.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Määräystiedoston luku ei onnistunut.");
                succeeded = false;
            }
            finally {
                settingsRead?.Close();
            }
            return succeeded;
        }
        

       



        /// <summary>
        /// Shows the info dialog for the current or a newly picked info block and writes the edited
        /// values back on OK. With useExistingBlock true, no prompt appears and whatever block
        /// infoBlockAttributes already holds is used. Returns false when no block is available or
        /// the dialog is not confirmed.
        /// </summary>
        public bool EditPlanInfo(bool useExistingBlock, bool isGeneralPlan)
        {

            string plotIdInDwg = "";

            bool isNew = false;

            // SelectBlock returning false, for example when the user presses Enter, leads to
            // inserting a new block prefilled with the municipality code from the registry.
            if (useExistingBlock == false && ! infoBlockAttributes.SelectBlock("\nValitse infosymboli, <enter> = uusi symboli : ") ) {

                if (FindGARNOTROSettings() == false) 
                    return false;

                Microsoft.Win32.RegistryKey garnotroSettings = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(GARNOTRODatabase.GarnotroRegistryKeyName);

                try {
                    // A missing key or value ends in an exception here, which leaves the code
                    // empty instead of aborting.
                    plotIdInDwg = garnotroSettings.GetValue("ApCommuneNr").ToString();
                }
                catch { 
                    plotIdInDwg = "";
                }

                if (infoBlockAttributes.InsertBlock("\nOsoita uuden infosymbolin paikka : ") == false)
                    return false;

                infoBlockAttributes.SetValue("kuntakoodi", plotIdInDwg);

                isNew = true;
            }
            if (infoBlockAttributes.BlockId == ObjectId.Null)
                return false;

            AreaPlanInfoDialog dialog = new AreaPlanInfoDialog();
            dialog.IsGeneralPlan = isGeneralPlan;
            // Only the plan type list differs between general and ordinary plans.
            if (isGeneralPlan) { 
                dialog.FillComboLists(languageValues,
                                 planTypesGp,
                                 planPhases,
                                 regulationCollections,
                                 undergroundStatuses,
                                 legalityStatuses);
            }
            else {
                dialog.FillComboLists(languageValues,
                                  planTypes,
                                  planPhases,
                                  regulationCollections,
                                  undergroundStatuses,
                                  legalityStatuses);
            }
            dialog.Versio = infoBlockAttributes.GetValue("versio");
            dialog.Kieli1 = infoBlockAttributes.GetValue("kieli1");
            dialog.Kieli2 = infoBlockAttributes.GetValue("kieli2");
            dialog.Kaavatunnus = infoBlockAttributes.GetValue("kaavatunnus");
            dialog.Arkistotunnus = infoBlockAttributes.GetValue("arkistotunnus");
            dialog.Kaavanimi1 = infoBlockAttributes.GetValue("kaavanimi1");
            dialog.Kaavanimi2 = infoBlockAttributes.GetValue("kaavanimi2");
            dialog.Kaavanlaatija = infoBlockAttributes.GetValue("kaavanlaatija");
            dialog.Hyvaksyja = infoBlockAttributes.GetValue("hyvaksyja");
            dialog.Vireilletulopvm = infoBlockAttributes.GetValue("vireilletulopvm");
            dialog.Hyvaksymispvm = infoBlockAttributes.GetValue("hyvaksymispvm");
            dialog.Voimaantulopvm = infoBlockAttributes.GetValue("voimaantulopvm");
            dialog.Kuntakoodi = infoBlockAttributes.GetValue("kuntakoodi");
            dialog.Kaavanvaihe = infoBlockAttributes.GetValue("kaavanvaihe");
            dialog.Kaavatyyppi = infoBlockAttributes.GetValue("kaavatyyppi");
            dialog.Nahtavillealkupvm = infoBlockAttributes.GetValue("nahtavillealkupvm");
            dialog.Nahtavillaviimpvm = infoBlockAttributes.GetValue("nahtavillaviimpvm");
            dialog.Kaavamerkkikokoelma = infoBlockAttributes.GetValue("kaavamerkkikokoelma");
            dialog.Kaavamaarayskirjasto = infoBlockAttributes.GetValue("kaavamaarayskirjasto");
            dialog.Maanalaisuus = infoBlockAttributes.GetValue(BlockAttributes.UndergroundStatusTag);
            dialog.Oikeusvaikutteisuus = infoBlockAttributes.GetValue(BlockAttributes.LegalityStatusTag);
            dialog.IsNew = isNew;

            // ShowDialog is modal, so the attribute values are read only after the user has closed
            // the dialog.
            dialog.ShowDialog();

            if (dialog.DialogResult == System.Windows.Forms.DialogResult.OK) {

                dialog.SavePosition();

                infoBlockAttributes.SetValue("versio",	dialog.Versio);
                infoBlockAttributes.SetValue("kieli1", dialog.Kieli1);
                infoBlockAttributes.SetValue("kieli2",	dialog.Kieli2);
		        infoBlockAttributes.SetValue("kaavatunnus",	dialog.Kaavatunnus);
                infoBlockAttributes.SetValue("arkistotunnus", dialog.Arkistotunnus);
                infoBlockAttributes.SetValue("kaavanimi1",	dialog.Kaavanimi1);
                infoBlockAttributes.SetValue("kaavanimi2", dialog.Kaavanimi2);
                infoBlockAttributes.SetValue("kaavanlaatija",	dialog.Kaavanlaatija);
		        infoBlockAttributes.SetValue("hyvaksyja", dialog.Hyvaksyja);
		        infoBlockAttributes.SetValue("vireilletulopvm", dialog.Vireilletulopvm);
		        infoBlockAttributes.SetValue("hyvaksymispvm", dialog.Hyvaksymispvm);
		        infoBlockAttributes.SetValue("voimaantulopvm", dialog.Voimaantulopvm);
		        infoBlockAttributes.SetValue("kuntakoodi", dialog.Kuntakoodi);
		        infoBlockAttributes.SetValue("kaavanvaihe",	dialog.Kaavanvaihe);
		        infoBlockAttributes.SetValue("kaavatyyppi", dialog.Kaavatyyppi);
                infoBlockAttributes.SetValue("nahtavillealkupvm", dialog.Nahtavillealkupvm);
                infoBlockAttributes.SetValue("nahtavillaviimpvm", dialog.Nahtavillaviimpvm);
                infoBlockAttributes.SetValue("kaavamerkkikokoelma", dialog.Kaavamerkkikokoelma);
		        infoBlockAttributes.SetValue("kaavamaarayskirjasto", dialog.Kaavamaarayskirjasto);
                infoBlockAttributes.SetValue(BlockAttributes.UndergroundStatusTag, dialog.Maanalaisuus);
                infoBlockAttributes.SetValue(BlockAttributes.LegalityStatusTag, dialog.Oikeusvaikutteisuus);
                // SetValue only stages the values; Update is what writes them to the block.
                infoBlockAttributes.Update();
                return true;
            }

            // A block inserted for this edit is erased on cancel so that no empty info block is
            // left behind. An existing block stays as it was.
            if ( isNew == true ) {
                infoBlockAttributes.EraseBlock();
            }

            return false;
        }

        public bool SelectPlanInfoBlock()
        {
            if ( ! infoBlockAttributes.SelectBlock("\nValitse suunnitelman infosymboli : ") ) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The code is everything after the first nine characters. For example, "123456789ABC"
        /// gives "ABC", a ten-character name gives one character, and nine characters or fewer give
        /// null.
        /// </summary>
        protected static string GetDbRegulationCode(string layerName)
        {
            if (layerName == null || layerName.Length < 10) {
                return null;
            }
            return layerName.Substring(9);
        }

        /// <summary>
        /// Opens its own transaction around the private overload. It returns ObjectId.Null for an
        /// invalid line id or when no text qualifies.
        /// </summary>
        protected static ObjectId FindClosestText(ObjectId lineId, ObjectIdCollection textIds, 
                                                  double maxDist)
        {
            if ( ! lineId.IsValid ) {
                return ObjectId.Null;
            }
            ObjectId result = ObjectId.Null;
            using (Transaction tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction()) {
                Polyline pline = tr.GetObject(lineId, OpenMode.ForRead, false, true) as Polyline;
                DBText resultText = FindClosestText(tr, pline, textIds, maxDist);
                if (resultText != null) {
                    result = resultText.ObjectId;
                }
                tr.Commit();
            }
            return result;
        }

        /// <summary>
        /// Scans every text id and keeps the first one with the smallest distance, since ties do
        /// not replace it. The search runs only for regulations flagged IsLineWithText.
        /// </summary>
        private static DBText FindClosestText(Transaction tr, Polyline pline, ObjectIdCollection textIds, 
                                              double maxDist)
        {
            DBText resultText = null;
            Regulation regulation = GetRegulation(GetDbRegulationCode(pline.Layer));
            if (regulation != null && regulation.IsLineWithText) { 

                // With no text ids, this sentinel stays above any ordinary maxDist, so the result
                // becomes null.
                double minimumDistance = 1e33;
                foreach ( ObjectId textId in textIds ) {
                    DBText text = tr.GetObject(textId, OpenMode.ForRead, false, true) as DBText;
                    Point3d textPos = text.AlignmentPoint;
                    // Left-aligned DBText normally leaves AlignmentPoint at the origin, so an
                    // origin value is treated as unset and Position is used. A text truly aligned
                    // at the origin takes the same fallback.
                    if (textPos.IsEqualTo(new Autodesk.AutoCAD.Geometry.Point3d(0,0,0))) {
                        textPos = text.Position;
                    }
                    // With extend false, the closest point stays on the polyline itself and not on
                    // its extended ends.
                    double distance = textPos.DistanceTo(pline.GetClosestPointTo(textPos, /* extend = */ false));

                    if (distance < minimumDistance) {
                        minimumDistance = distance;
                        resultText = text;
                    }
                }
                // For example, with texts at 2.5 and 0.8 from the line, maxDist 1.0 returns the
                // 0.8 text, while maxDist 0.5 returns null.
                if ( minimumDistance > maxDist ) {
                    resultText = null;
                }
            }
            return resultText;
        }

        /// <summary>
        /// Exploding gives new objects that are not in the database, so the caller owns the
        /// returned DBText objects. A failed explode yields an empty list.
        /// </summary>
        public static List<DBText> GetMTextRows(MText mText)
        {
            List<DBText> result = new List<DBText>();
            string layer = mText.Layer;
            DBObjectCollection collection = new DBObjectCollection();
            try {
                mText.Explode(collection);
            }
            catch {
                collection.Clear();
            }
            foreach(DBObject obj in collection) {
                Entity entity = obj as Entity;
                if (entity != null && entity is DBText) {
                    // SetDatabaseDefaults resets the layer, so the MText's layer is applied
                    // afterwards. That keeps each row's regulation code the same as the MText's.
                    entity.SetDatabaseDefaults();
                    entity.Layer = layer;
                    result.Add(entity as DBText);
                }
                else {
                    // Non-text pieces are disposed here because nothing else holds them.
                    obj.Dispose();
                }
            }
            return result;
        }

        /// <summary>
        /// Checks the string form of every XData value, including application names, in order, and
        /// returns the first one starting with "A_".
        /// </summary>
        public static string GetRegCodeFromXData(Entity ent) {

            ResultBuffer rb = ent.XData;

            if ( rb == null ) {
                // With no XData, and when nothing matches, the result is a single space, not null
                // or an empty string.
                return " ";
            }

            ResultBufferEnumerator rbEnum = rb.GetEnumerator();
            while (rbEnum.MoveNext()) {
                TypedValue tVal = rbEnum.Current;
                if (tVal.Value.ToString().StartsWith("A_")) {
                    return tVal.Value.ToString();
                }
            }
            return " ";
        }
    }
}
