/*
 * Registers the plug-in's AutoCAD commands, which read plan regulations, publish and save plans
 * and maps, and import or export plan files through the regulation, plan and map database helpers
 * and the import/export classes. A static resolver loads dependent assemblies from the plug-in's
 * own folder, and startup hooks every document's database so that editing a block reference named
 * "1599" copies its first hyperlink description into its first attribute. The command methods
 * share each instance's three database helpers. Login data moves between the regulation and plan
 * helpers in both directions, so a login made by one command can be reused by a later one. Most
 * database commands log on first, run one operation, and log off only when that operation
 * succeeds.
 */
using VNSF.TreeMenu;
using AreaPlanningRegulations;
using AreaPlanningDatabase;
using AreaPlanningKuntaGml;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System.Collections.Generic;
using System.Windows.Forms;
using System;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Runtime.CompilerServices;

[assembly: CommandClass(typeof(AreaPlanningCommands.AreaPlanningDrawCommands))]
[assembly: ExtensionApplication(typeof(AreaPlanningCommands.AreaPlanningDrawCommands))]

namespace AreaPlanningCommands {
    /// <summary>
    /// AutoCAD creates an instance of a command class for each document that runs an instance
    /// command, so the helpers, their login fields and the plan type below belong to that
    /// document's instance.
    /// </summary>
    public class AreaPlanningDrawCommands : IExtensionApplication {
        
        /// <summary>
        /// Guards Initialize so that calling it again does not attach a second ObjectModified
        /// handler to documents or a second DocumentCreated handler.
        /// </summary>
        static private bool initialized = false;
        /// <summary>
        /// Records which documents already have the ObjectModified handler. Initialize checks it to
        /// avoid subscribing twice, and DocumentManager_DocumentCreated only adds to it.
        /// </summary>
        static private Dictionary<Document, bool> initializedDocs = new Dictionary<Document, bool>();
        /// <summary>
        /// Its PlanType, set by many commands before they use regDb or hand it on, chooses between
        /// area plan and general plan regulations.
        /// </summary>
        RegulationDatabase regDb;
        /// <summary>
        /// Its userName, passWord, DatabaseName, authToken and authValidUntil are copied to and
        /// from regDb, so one login can serve both helpers.
        /// </summary>
        PlanPublishDatabase planDb;
        MapDatabase mapDb;
        
        /// <summary>
        /// Runs once, before the type is first used, and adds the resolver to the AppDomain so that
        /// later failed assembly loads are retried from the plug-in folder.
        /// </summary>
        static AreaPlanningDrawCommands() {

            // Asettaa assemblyjen reitin, jotta tietokantakirjastot löytyvät
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(ResolveDependentAssembly);
        }

        /// <summary>
        /// Attaches the modification handler to every document already open and subscribes to
        /// DocumentCreated, so documents opened later get the same handler.
        /// </summary>
        void IExtensionApplication.Initialize() {
            
            if (!initialized) {
                
                // Liitetään jokaiseen dokumenttiin tapahtumanvalvonta
                foreach (Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager) {
                    // A document found in the dictionary is skipped, which keeps its handler from
                    // running twice for one modification.
                    if (!initializedDocs.ContainsKey(doc)) {
                        doc.Database.ObjectModified += new ObjectEventHandler(onObjectModified);
                        initializedDocs[doc] = true;
                    }
                }

                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentCreated += new DocumentCollectionEventHandler(DocumentManager_DocumentCreated);

                initialized = true;
            }
        }

        void IExtensionApplication.Terminate() {
        }

        /// <summary>
        /// Hooks each newly created document's database. It does not check initializedDocs, because
        /// a new document cannot have been hooked yet.
        /// </summary>
        static private void DocumentManager_DocumentCreated(object sender, DocumentCollectionEventArgs e) {

            e.Document.Database.ObjectModified += new ObjectEventHandler(onObjectModified);
            initializedDocs[e.Document] = true;
        }

        /// <summary>
        /// Keeps the first attribute of a block reference named "1599" equal to the description of
        /// its first hyperlink. For example, a hyperlink with description "A" makes the attribute
        /// text "A" as soon as the block is modified. Writing the attribute modifies an
        /// AttributeReference, not a BlockReference, so the handler does not run itself again.
        /// </summary>
        static public void onObjectModified(object sender, ObjectEventArgs e) {
           
            // Erased objects and objects being restored by undo are skipped, so an undo is not
            // followed by a fresh write into the drawing.
            if (e.DBObject != null && !e.DBObject.IsErased && !e.DBObject.IsUndoing) {
                if (e.DBObject is BlockReference) {
                    BlockReference brf = e.DBObject as BlockReference;
                    AttributeCollection attColl = brf.AttributeCollection;
                    HyperLinkCollection linkColl = brf.Hyperlinks;
                    // Both collections must be non-empty because index 0 is read from each. Blocks
                    // with other names are left alone.
                    if (attColl.Count != 0 && linkColl.Count != 0 && brf.Name == "1599") {
                        HyperLink link = linkColl[0];
                        ObjectId attId = attColl[0];
                        // An open-close transaction on the active document's database opens the
                        // attribute for write. The commit then stores the new text.
                        using (Transaction tr = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartOpenCloseTransaction()) {
                            AttributeReference att = tr.GetObject(attId, OpenMode.ForWrite) as AttributeReference;
                            if (att != null) {
                                att.TextString = link.Description;
                            }
                            tr.Commit();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns the executing assembly's CodeBase URI into a plain directory path. Unescaping
        /// turns encoded characters such as %20 back into spaces before the file name is cut off.
        /// </summary>
        public static string AssemblyDirectory {
            get {
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                string path = Uri.UnescapeDataString(uri.Path);
                return Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// Called by the runtime when an assembly can't be found. It returns an already-loaded
        /// match or loads the DLL from the plug-in folder, and returns null to let the runtime
        /// report the failure.
        /// </summary>
        private static Assembly ResolveDependentAssembly(object sender, ResolveEventArgs args) {

            var assemblyName = args.Name;

            // We are not interested in loading resources
            if (assemblyName.Contains(".resources")) {
                return null;
            }

            // Check if the assembly is already loaded, if it is
            // then we do not have to do anything
            var loadedAssembly = AppDomain
                .CurrentDomain
                .GetAssemblies()
                .FirstOrDefault(a => a.FullName == assemblyName);
            if (loadedAssembly != null) {
                return loadedAssembly;
            }

            // The assembly was not found yet, now check
            // the startup path
            var dllName = assemblyName.Split(',')[0] + ".dll".ToLower();
            var filePath = Path.Combine(AssemblyDirectory, dllName);

            // Any load error is swallowed, and the method falls through to return null.
            try {
                // Load the assembly from the specified path 
                var thisAssembly = Assembly.LoadFrom(filePath);

                // Return the loaded assembly 
                return thisAssembly;
            } catch (System.Exception) {
                // Ignore exception 
            }

            return null;
        }

        /// <summary>
        /// Each command-class instance gets its own regulation, plan and map helper, and the
        /// commands on that instance reuse them.
        /// </summary>
        public AreaPlanningDrawCommands() {
            regDb = new RegulationDatabase();
            planDb = new PlanPublishDatabase();
            mapDb = new MapDatabase();
        }

        // Noutaa tietokannasta kaavaäärääräykset ja kirjoittaa valikkorakenteen määräyksistä tiedostoon.
        [CommandMethod("MILEREXApGetRegulationsToTreemenu")]
        public void GetRegulationsToTreemenu() {

            // When planDb is logged on, its credentials and auth token are copied into regDb
            // before Logon, and afterwards regDb's values are copied back. This keeps both helpers
            // on the same account and database for later plan commands.
            regDb.PlanType = (int)AreaPlanConstants.PlanTypeNumber.AreaPlan;
            if (planDb.LogonOk) {
                regDb.userName = planDb.userName;
                regDb.passWord = planDb.passWord;
                regDb.DatabaseName = planDb.DatabaseName;
                regDb.authToken = planDb.authToken;
                regDb.authValidUntil = planDb.authValidUntil;
            }
            // A failed logon returns before anything is written or copied back, so planDb keeps
            // its previous credentials.
            if (!regDb.Logon(true))
                return;
            if (!regDb.WriteRegulationsFile())
                MessageBox.Show("Asemakaavaääräysasetusten haku epäonnistui.", "Tietokantavirhe");
            regDb.Logoff();
            planDb.userName = regDb.userName;
            planDb.passWord = regDb.passWord;
            planDb.DatabaseName = regDb.DatabaseName;
            planDb.authToken = regDb.authToken;
            planDb.authValidUntil = regDb.authValidUntil;
        }
        /// <summary>
        /// Same as the area plan variant but for general plans, and without exchanging credentials
        /// with planDb.
        /// </summary>
        [CommandMethod("MILEREXGpGetRegulationsToTreemenu")]
        public void GpGetRegulationsToTreemenu() {

            regDb.PlanType = (int)AreaPlanConstants.PlanTypeNumber.GeneralPlan;
            if (!regDb.Logon(true))
                return;
            if (!regDb.WriteRegulationsFile())
                MessageBox.Show("Yleiskaavaääräysasetusten haku epäonnistui.", "Tietokantavirhe");
            regDb.Logoff();
        }

        /// <summary>
        /// The plan type set here decides which regulations the shared ShowRegulationList works
        /// with through regDb.
        /// </summary>
        [CommandMethod("MILEREXApShowRegulationList")]
        public void ApShowRegulationList() {
            regDb.PlanType = (int)AreaPlanConstants.PlanTypeNumber.AreaPlan;
            ShowRegulationList();
        }
        [CommandMethod("MILEREXGpShowRegulationList")]
        public void GpShowRegulationList() {
            regDb.PlanType = (int)AreaPlanConstants.PlanTypeNumber.GeneralPlan;
            ShowRegulationList();
        }
        /// <summary>
        /// Hands the shared regDb to the menu, reads the tree from the saved regulation file and
        /// shows it in the palette. A null tree shows nothing. Any exception is shown in full in a
        /// message box.
        /// </summary>
        public void ShowRegulationList() {
            RegulationMenu vpm = new RegulationMenu();
            vpm.regDb = regDb;
            try {
                TreeMenu t = vpm.ReadListFromFile();
                if (t != null)
                    TreeMenuPalette.ShowTreeMenu(t, vpm);
            } catch (System.Exception e2) {
                MessageBox.Show(e2.ToString(), "Virhe");
            }
        }

        /// <summary>
        /// Creates the link inside one transaction. Success commits and any exception aborts, so a
        /// partly created link is not kept. With no active document the command does nothing.
        /// </summary>
        [CommandMethod("MILEREXApCreateDocumentLink")]
        public void ApCreateDocumentLink() {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;

            if (db == null)
                return;
            using (Transaction tr = db.TransactionManager.StartTransaction()) {
                try {

                    Transformer.CreateDocumentLink(tr);
                    tr.Commit();
                } catch (System.Exception e2) {
                    tr.Abort();
                    MessageBox.Show("Virhe : " + e2.Message);
                }
            }
        }

        /// <summary>
        /// Same transaction pattern as ApCreateDocumentLink, applied to attaching a link.
        /// </summary>
        [CommandMethod("MILEREXApAttachDocumentLink")]
        public void ApAttachDocumentLink() {
            Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Database;
            
            if (db == null)
                return;
            using (Transaction tr = db.TransactionManager.StartTransaction()) {
                try {

                    Transformer.AttachDocumentLink(tr);
                    tr.Commit();
                }
                catch (System.Exception e2) {
                    tr.Abort();
                    MessageBox.Show("Virhe : " + e2.Message);
                }
            }
        }

        /// <summary>
        /// The area and general plan variants differ only in the second argument passed to
        /// EditPlanInfo.
        /// </summary>
        [CommandMethod("MILEREXApEditAreaPlanInfo")]
        public void ApEditAreaPlanInfo() {
            planDb.EditPlanInfo(false, false);
        }
        [CommandMethod("MILEREXGpEditAreaPlanInfo")]
        public void GpEditAreaPlanInfo() {
            planDb.EditPlanInfo(false, true);
        }
        /// <summary>
        /// Clears isVidPlan before publishing. A failed publish shows a message and returns before
        /// Logoff.
        /// </summary>
        [CommandMethod("MILEREXApPublishPlan")]
        public void ApPublishPlan() {

            if (!planDb.Logon(true))
                return;

            planDb.isVidPlan = false;
            if (!planDb.PublishPlanDesign(false, false)) {
                MessageBox.Show("Kaavaa ei talletettu.", "Kaavan julkaisu");
                return;
            }
            planDb.Logoff();
        }

        /// <summary>
        /// Sets isVidPlan before publishing. The flag is cleared again only on the success path,
        /// together with Logoff.
        /// </summary>
        [CommandMethod("MILEREXApPublishVidPlan")]
        public void ApPublishVidPlan() {

            if (!planDb.Logon(true))
                return;

            planDb.isVidPlan = true;
            if (!planDb.PublishPlanDesign(false, false)) {
                MessageBox.Show("Kaavaa ei talletettu.", "Kaavan julkaisu");
                return;
            }
            planDb.isVidPlan = false;
            planDb.Logoff();
        }

        /// <summary>
        /// Command-line variant. It logs on only when planDb has no connection, and passes true as
        /// PublishPlanDesign's first argument, unlike the dialog-driven commands.
        /// </summary>
        [CommandMethod("-MILEREXApPublishVidPlan")]
        public void ApPublishVidPlanCmdLine() {

            string un = "", pw = "", db = "";
            if (!planDb.IsConnected) {
                planDb.userName = un;
                planDb.passWord = pw;
                planDb.DatabaseName = db;
                if (!planDb.Logon(false))
                    return;
                un = planDb.userName;
                pw = planDb.passWord;
                db = planDb.DatabaseName;
            }

            planDb.isVidPlan = true;
            if (!planDb.PublishPlanDesign(true, false)) {
                MessageBox.Show("Kaavaa ei talletettu.", "Kaavan julkaisu");
                return;
            }
            planDb.isVidPlan = false;
            planDb.Logoff();
        }

        /// <summary>
        /// Passes a selection prompt to PublishMap. A failed publish returns before Logoff.
        /// </summary>
        [CommandMethod("MILEREXApPublishMap")]
        public void ApPublishMap() {

            if (!mapDb.Logon(true))
                return;

            if (!mapDb.PublishMap("\nValitse karttakohteet : ")) {
                MessageBox.Show("Karttaa ei talletettu.", "Kartan julkaisu");
                return;
            }
            mapDb.Logoff();
        }

        /// <summary>
        /// Command-line variant. It reuses an open connection or sets the map helper's user and
        /// password before Logon(false), passes a null prompt to PublishMap, and reports failure on
        /// the command line instead of in a dialog.
        /// </summary>
        [CommandMethod("-MILEREXApPublishMap")]
        public void ApPublishMapCmdLine() {
            string un = "mappub", pw = "<password>";

            if (!mapDb.IsConnected) {
                mapDb.userName = un;
                mapDb.passWord = pw;
                if (!mapDb.Logon(false))
                    return;
                un = mapDb.userName;
                pw = mapDb.passWord;
            }
            if (!mapDb.PublishMap(null)) {
                PromptMessage("\nKarttaa ei talletettu.");
                return;
            }
            mapDb.Logoff();
        }

        /// <summary>
        /// Logs on only when mapDb is not connected, clearing the user and password first. Then it
        /// updates the geometry column, and on failure returns before Logoff.
        /// </summary>
        [CommandMethod("MILEREXApUpdateGeometry")]
        public void ApUpdateGeometry() {

            string un = "", pw = "";

            if (!mapDb.IsConnected) {
                mapDb.userName = un;
                mapDb.passWord = pw;
                if (!mapDb.Logon(true))
                    return;
                un = mapDb.userName;
                pw = mapDb.passWord;
            }
            if (!mapDb.UpdateGeometryColumn()) {
                PromptMessage("\nGeometriaa ei päivitetty.");
                return;
            }
            mapDb.Logoff();
        }

        /// <summary>
        /// Passes two null object ids to PublishPlanInfo.
        /// </summary>
        [CommandMethod("MILEREXApPublishPlanInfo")]
        public void ApPublishPlanInfo() {

            if (!planDb.Logon(true))
                return;

            if (!planDb.PublishPlanInfo(ObjectId.Null, ObjectId.Null, false, false)) {
                MessageBox.Show("Kaavan yleistietoja ei talletettu.", "Yleistietojen talletus");
                return;
            }
            planDb.Logoff();
        }

        [CommandMethod("MILEREXApPublishPlanAreas")]
        public void ApPublishPlanAreas() {

            if (!planDb.Logon(true))
                return;

            if (!planDb.PublishPlanAreas(false)) {
                MessageBox.Show("Kaavaa-alueita ei talletettu.", "Kaava-alueiden julkaisu");
                return;
            }
            planDb.Logoff();
        }

        /// <summary>
        /// Sets a fixed user and database on planDb before Logon(false), overwriting whatever login
        /// planDb held before.
        /// </summary>
        [CommandMethod("MILEREXApPublishPlanLegend")]
        public void ApPublishPlanLegend() {

            planDb.userName = "appub";
            planDb.passWord = "<password>";
            planDb.DatabaseName = "devorac";

            if (!planDb.Logon(false))
                return;

            if (!planDb.PublishPlanLegend(false)) {
                MessageBox.Show("Kaavan selitysosaa ei talletettu.", "Selitysosan talletus");
                return;
            }
            planDb.Logoff();
        }

        /// <summary>
        /// A new logon is forced when planDb is not logged on or when regDb points at a different
        /// user or database. After logon, regDb is refreshed with planDb's credentials and language
        /// so the regulation file is rewritten from the same database before the plan is saved.
        /// </summary>
        [CommandMethod("MILEREXApSavePlanDesign")]
        public void ApSavePlanDesign() {

            planDb.Unhighlight();
            bool logon = !planDb.LogonOk;

            if (regDb.userName != planDb.userName || regDb.DatabaseName != planDb.DatabaseName) {
                logon = true;
            }

            if (!planDb.Logon(logon))
                return;

            regDb.PlanType = (int)AreaPlanConstants.PlanTypeNumber.AreaPlan;
            regDb.userName = planDb.userName;
            regDb.passWord = planDb.passWord;
            regDb.DatabaseName = planDb.DatabaseName;
            regDb.userLanguage = planDb.userLanguage;
            // Short-circuit: WriteRegulationsFile runs only after a successful logon. A failure
            // only warns, and the save continues with the regulation file already on disk.
            if (!regDb.Logon(false) || !regDb.WriteRegulationsFile())
                MessageBox.Show("Kaavaääräysasetusten tietokantahaku ei onnistunut. Käytetään aiemmin haettuja", "Tietokantavirhe");
            regDb.Logoff();

            if (!planDb.SavePlanDesign(false)) {
                MessageBox.Show("Kaavasuunnitelmaa ei talletettu tietokantaan.", "Suunnitelman talletus");
                return;
            }
            planDb.Logoff();
        }

        /// <summary>
        /// Success is confirmed on the command line and failure in a message box.
        /// ApLoadRegulationFile follows the same pattern.
        /// </summary>
        [CommandMethod("MILEREXApSaveRegulationFile")]
        public void ApSaveRegulationFile() {

            if (!regDb.SaveFile()) {
                MessageBox.Show("Määräysasetuksia ei talletettu.", "Asetusten talletus");
                return;
            }
            PromptMessage("Tiedosto talletettu.");
        }

        [CommandMethod("MILEREXApLoadRegulationFile")]
        public void ApLoadRegulationFile() {

            if (!regDb.LoadFile()) {
                MessageBox.Show("Määräysasetuksia ei ladattu.", "Asetusten haku");
                return;
            }
            PromptMessage("Tiedosto otettu käyttöön.");
        }

        /// <summary>
        /// Passes true to the dialog constructor and logs off once the modal dialog closes.
        /// </summary>
        [CommandMethod("MILEREXApManagePublishedPlans")]
        public void ApManagePublishedPlans() {

            if (!planDb.Logon(true))
                return;

            PublishedPlanDialog vd = new PublishedPlanDialog(planDb, true);
            vd.ShowDialog();

            planDb.Logoff();
        }

        /// <summary>
        /// Uses the same forced-logon rule as ApSavePlanDesign and passes false to the dialog. If
        /// UpdatePlanList fails, it returns without showing the dialog or logging off.
        /// </summary>
        [CommandMethod("MILEREXApManageSavedPlans")]
        public void ApManageSavedPlans() {

            planDb.Unhighlight();
            bool logon = !planDb.LogonOk;

            if (regDb.userName != planDb.userName || regDb.DatabaseName != planDb.DatabaseName) {
                logon = true;
            }

            if (!planDb.Logon(logon))
                return;

            PublishedPlanDialog vd = new PublishedPlanDialog(planDb, false);
            if (!vd.UpdatePlanList())
                return;

            vd.ShowDialog();

            planDb.Logoff();
        }

        /// <summary>
        /// Hands the logged-on mapDb to the dialog and logs off once the modal dialog closes.
        /// </summary>
        [CommandMethod("MILEREXApManagePublishedMaps")]
        public void ApManagePublishedMaps() {

            if (!mapDb.Logon(true))
                return;

            PublishedMapDialog vd = new PublishedMapDialog();
            vd.db = mapDb;
            vd.ShowDialog();

            mapDb.Logoff();
        }

        [CommandMethod("MILEREXAreaPlanKuntaGmlExport")]
        public void ApKuntaGmlExport() {
        }

        [CommandMethod("MILEREXAreaPlanKuntaGmlImport")]
        public void ApKuntaGmlImport() {
        }

        /// <summary>
        /// Sets regDb to general plans, then exports with an exporter built with true. Failure is
        /// shown in a message box.
        /// </summary>
        [CommandMethod("MILEREXGeneralPlanKuntaGmlExport")]
        public void GpKuntaGmlExport() {
            regDb.PlanType = (int)AreaPlanConstants.PlanTypeNumber.GeneralPlan;
            KuntaGmlExporter gmlExporter = new KuntaGmlExporter(true);
            if (!gmlExporter.Export(true))
                MessageBox.Show("KuntaGML-tiedoston kirjoitus ei onnistunut.", "Virhe");
        }

        /// <summary>
        /// Command-line variant. It does not set regDb.PlanType and reports the result only on the
        /// command line.
        /// </summary>
        [CommandMethod("-MILEREXGeneralPlanKuntaGmlExport")]
        public void GpKuntaGmlExportBatch() {
            KuntaGmlExporter gmlExporter = new KuntaGmlExporter(true);
            if (gmlExporter.Export(true))
                PromptMessage("\nTiedosto kirjoitettu.");
            else
                PromptMessage("\nKuntaGML-tiedoston kirjoitus ei onnistunut.");
        }

        /// <summary>
        /// Builds the importer with true and shows a message box if the import fails.
        /// </summary>
        [CommandMethod("MILEREXGeneralPlanKuntaGmlImport")]
        public void GpKuntaGmlImport() {
            Importer gmlImporter = new Importer(true);
            if (!gmlImporter.Import())
                MessageBox.Show("KuntaGML-tiedoston luku ei onnistunut.", "Virhe");
        }

        /// <summary>
        /// Runs the preparation command, exports, then runs the cleanup command. Each CommandAsync
        /// is awaited, so the export sees what the first command produced and the cleanup runs
        /// after the export ends, even when the export fails.
        /// </summary>
        [CommandMethod("MILEREXApNationalSchemaExport")]
        public async void ApNationalSchemaExport() {

            if (null == Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument) return;
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            await ed.CommandAsync("MILEREXApGenerateNationalSchemaExport");

            regDb.PlanType = (int)AreaPlanConstants.PlanTypeNumber.AreaPlan;
            // The area plan exporter is built with false, while GpNationalSchemaExport passes
            // true.
            NationalSchemaExporter nsExporter = new NationalSchemaExporter(false);
            if (!nsExporter.Export(true))
                MessageBox.Show("Kaavatietomallitiedoston vienti ei onnistunut.", "Virhe");
            await ed.CommandAsync("MILEREXApEraseExportBoundaries");
        }

        /// <summary>
        /// Sets regDb to area plans and imports with an importer built with false. With no active
        /// document it does nothing.
        /// </summary>
        [CommandMethod("MILEREXApNationalSchemaImport")]
        public void ApNationalSchemaImport() {

            if (null == Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument) return;
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            regDb.PlanType = (int)AreaPlanConstants.PlanTypeNumber.AreaPlan;
            NationalSchemaImporter nsImporter = new NationalSchemaImporter(false);
            if (!nsImporter.Import(true))
                MessageBox.Show("Kaavatietomallitiedoston tuonti ei onnistunut.", "Virhe");
        }

        /// <summary>
        /// General plan version of ApNationalSchemaExport. It awaits the same generate, export and
        /// erase order with general plan commands and an exporter built with true.
        /// </summary>
        [CommandMethod("MILEREXGpNationalSchemaExport")]
        public async void GpNationalSchemaExport() {

            if (null == Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument) return;
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            await ed.CommandAsync("MILEREXGpGenerateNationalSchemaExport");

            regDb.PlanType = (int)AreaPlanConstants.PlanTypeNumber.GeneralPlan;
            NationalSchemaExporter nsExporter = new NationalSchemaExporter(true);
            if (!nsExporter.Export(true))
                MessageBox.Show("Kaavatietomallitiedoston kirjoitus ei onnistunut.", "Virhe");
            await ed.CommandAsync("MILEREXGpEraseExportBoundaries");
        }

        /// <summary>
        /// General plan import: same as ApNationalSchemaImport but with the general plan type and
        /// an importer built with true.
        /// </summary>
        [CommandMethod("MILEREXGpNationalSchemaImport")]
        public void GpNationalSchemaImport() {

            if (null == Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument) return;
            Editor editor = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;

            regDb.PlanType = (int)AreaPlanConstants.PlanTypeNumber.GeneralPlan;
            NationalSchemaImporter nsImporter = new NationalSchemaImporter(true);
            if (!nsImporter.Import(true))
                MessageBox.Show("Kaavatietomallitiedoston tuonti ei onnistunut.", "Virhe");
        }

        /// <summary>
        /// Command-line export for area plans. It runs only the exporter, without the preparation
        /// and cleanup commands, and reports failure on the command line.
        /// </summary>
        [CommandMethod("-MILEREXApNationalSchemaExport")]
        public void ApNationalSchemaExportBatch() {

            regDb.PlanType = (int)AreaPlanConstants.PlanTypeNumber.AreaPlan;
            NationalSchemaExporter nsExporter = new NationalSchemaExporter(false);
            if (!nsExporter.Export(true))
                PromptMessage("Kaavatietomallitiedoston kirjoitus ei onnistunut.");
        }

        /// <summary>
        /// Sets regDb's user and password and awaits TestClientAsync with them. Any exception is
        /// written in full to the command line.
        /// </summary>
        [CommandMethod("VNNPAPTEST")]
        public async void Test() {

            regDb.userName = "test.user@company.example";
            regDb.passWord = "";
            try {
                await regDb.TestClientAsync(regDb.userName, regDb.passWord);
            } catch (System.Exception exc) {
                PromptMessage(exc.ToString());
            }
        }

        /// <summary>
        /// Writes to the active document's command line and does nothing when no document is
        /// active. The added leading newline means a caller's "\nText" prints after an empty line.
        /// </summary>
        private static void PromptMessage(string msg) {

            if (null == Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument) return;
            var ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Editor;
            ed.WriteMessage("\n" + msg);
        }
    }
}
