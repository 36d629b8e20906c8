// Short example of the area-planning libraries 009 AreaPlanningDatabase and 006
// AreaPlanningRegulations: a command for each public call that the area-planning commands (008)
// make, each printing what the call returned. NETLOAD AreaPlanningExample.dll, then the commands.
using System.Collections.Generic;
using System.Threading.Tasks;
using AreaPlanningDatabase;
using AreaPlanningRegulations;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: CommandClass(typeof(AreaPlanningExample.Commands))]

namespace AreaPlanningExample
{
    /// <summary>
    /// Each command makes one call, or one short chain of calls, and prints what it returned. The
    /// three database objects below last as long as this instance, so a logon made by one command
    /// is still there for the next.
    /// </summary>
    public class Commands
    {
        private readonly RegulationDatabase regDb = new RegulationDatabase();
        private readonly PlanPublishDatabase planDb = new PlanPublishDatabase();
        private readonly MapDatabase mapDb = new MapDatabase();

        /// <summary>
        /// Looked up on each use, so it follows whichever document is active.
        /// </summary>
        private static Editor Ed => Application.DocumentManager.MdiActiveDocument.Editor;

        /// <summary>
        /// Only K, in either case, counts as yes; Enter or any other answer is no.
        /// </summary>
        private static bool Ask(string question) => Ed.GetString("\n" + question + " [K/E] <E> : ").StringResult.ToUpper() == "K";

        /// <summary>
        /// The result is joined to the text with +, so a bool prints as True or False and a null
        /// prints nothing.
        /// </summary>
        private static void Tell(string call, object result) => Ed.WriteMessage("\n" + call + " : " + result);

        [CommandMethod("APDBLOGON")]
        public void Logon()
        {
            Tell("Logon", planDb.Logon(Ask("Kirjautumisikkuna")));
            Tell("LogonOk", planDb.LogonOk + ", IsConnected : " + planDb.IsConnected + ", " + planDb.userName + " @ " + planDb.DatabaseName);
        }

        [CommandMethod("APDBLOGOFF")]
        public void Logoff() => Tell("Logoff", planDb.Logoff());

        [CommandMethod("APDBREGULATIONS")]
        public void WriteRegulations()
        {
            // Yes gives plan type 1 and no gives 0; && calls WriteRegulationsFile only after a
            // successful Logon, and Logoff runs either way.
            regDb.PlanType = Ask("Yleiskaava") ? 1 : 0;
            Tell("WriteRegulationsFile", regDb.Logon(true) && regDb.WriteRegulationsFile());
            regDb.Logoff();
        }

        [CommandMethod("APDBSAVEREGULATIONS")]
        public void SaveRegulations() => Tell("SaveFile", regDb.SaveFile());

        [CommandMethod("APDBLOADREGULATIONS")]
        public void LoadRegulations() => Tell("LoadFile", regDb.LoadFile());

        [CommandMethod("APDBTESTCLIENT")]
        public void TestClient()
        {
            string email = Ed.GetString("\nSähköposti : ").StringResult;
            string password = Ed.GetString("\nSalasana : ").StringResult;
            // Task.Run runs the asynchronous test on the thread pool and Wait blocks the command
            // until it ends; the line printed afterwards shows the service address, not a result
            // of the test.
            Task.Run(() => regDb.TestClientAsync(email, password)).Wait();
            Tell("TestClientAsync", GARNOTRODatabase.ServiceAddress);
        }

        [CommandMethod("APDBREADREGULATIONS")]
        public void ReadRegulations()
        {
            string file = Ed.GetString("\nMääräystiedosto <käyttäjän> : ").StringResult;
            Tell("ReadDescriptionsFromRegulationFile", planDb.ReadDescriptionsFromRegulationFile(file));
            // Asks for codes until an empty answer; each code is looked up in the regulations just
            // read, and an unknown code prints a not-found text.
            for (string code; (code = Ed.GetString("\nMääräyksen koodi : ").StringResult) != "";)
            {
                var reg = PlanDatabase.GetRegulation(code);
                Tell(code, reg == null ? "ei löydy" : reg.Type + " " + reg.Layer + " " + reg.SymbolName + " " + reg.Size + " \"" + reg.TextTemplate + "\" "
                    + reg.NumTextParams + " " + reg.Description + " / " + reg.DescriptionSwe);
            }
        }

        [CommandMethod("APDBLINETEXTS")]
        public void LineTexts()
        {
            planDb.ReadDescriptionsFromRegulationFile();
            // The order matters: descriptions are read first, then plan objects are selected by
            // the layer wildcard (# a digit, ? one character, * any run) together with the info
            // block layer, and only then are line regulation objects combined.
            planDb.SelectPlanObjects(null, ObjectId.Null, "K0####T??A_*", new List<string> { BlockAttributes.InfoBlockLayer });
            planDb.CombineLineRegulationObjects();
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                // Only the selected lines that open as polylines are asked for their text, each
                // with 10.0 as the last argument.
                foreach (ObjectId id in planDb.PlanObjects.SelectedLines)
                    if (tr.GetObject(id, OpenMode.ForRead) is Polyline pline)
                        Tell("GetLineText " + pline.Handle, PlanDatabase.GetLineText(tr, pline, 10.0));
                tr.Commit();
            }
        }

        [CommandMethod("APDBPLANINFO")]
        public void EditPlanInfo()
        {
            Tell("EditPlanInfo", planDb.EditPlanInfo(false, Ask("Yleiskaava")));
            var info = planDb.infoBlockAttributes;
            // Without an info block there is nothing more to print.
            if (info.BlockId.IsNull)
                return;
            Tell("PlanId", planDb.PlanId);
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                foreach (var record in DwgSelection.GetXData(tr.GetObject(info.BlockId, OpenMode.ForRead) as Entity))
                    Tell("XData " + record.Key, record.Value);
                tr.Commit();
            }
        }

        [CommandMethod("APDBSAVEPLAN")]
        public void SavePlan() => Tell("SavePlanDesign", planDb.Logon(!planDb.LogonOk) && planDb.SavePlanDesign(false));

        [CommandMethod("APDBPUBLISHPLAN")]
        public void PublishPlan()
        {
            // The flag is set on the shared object before publishing and stays set for later
            // commands on this instance.
            planDb.isVidPlan = Ask("VID-kaava");
            bool automatic = Ask("Automaattinen");
            Tell("PublishPlanDesign", planDb.Logon(!planDb.LogonOk) && planDb.PublishPlanDesign(automatic, false));
        }

        [CommandMethod("APDBPUBLISHINFO")]
        public void PublishInfo() => Tell("PublishPlanInfo", planDb.Logon(!planDb.LogonOk) && planDb.PublishPlanInfo(ObjectId.Null, ObjectId.Null, false, false));

        [CommandMethod("APDBPUBLISHAREAS")]
        public void PublishAreas() => Tell("PublishPlanAreas", planDb.Logon(!planDb.LogonOk) && planDb.PublishPlanAreas(false));

        [CommandMethod("APDBPUBLISHLEGEND")]
        public void PublishLegend() => Tell("PublishPlanLegend", planDb.Logon(!planDb.LogonOk) && planDb.PublishPlanLegend(false));

        [CommandMethod("APDBPLANS")]
        public void ManagePlans()
        {
            bool publish = Ask("Julkaistut kaavat");
            if (!planDb.Logon(!planDb.LogonOk))
                return;
            var plans = planDb.GetSavedPlans(publish);
            // A null list of plans prints nothing; each entry prints its value as the label and
            // its key as the result.
            foreach (var plan in plans ?? new Dictionary<string, string>())
                Tell(plan.Value, plan.Key);
            var dialog = new PublishedPlanDialog(planDb, publish);
            // The dialog opens only when UpdatePlanList returns true.
            if (dialog.UpdatePlanList())
                dialog.ShowDialog();
        }

        [CommandMethod("APDBPUBLISHMAP")]
        public void PublishMap() => Tell("PublishMap", mapDb.Logon(!mapDb.LogonOk) && mapDb.PublishMap("\nValitse julkaistavat karttakohteet : "));

        [CommandMethod("-APDBPUBLISHMAP")]
        public void PublishMapAll() => Tell("PublishMap", mapDb.Logon(!mapDb.LogonOk) && mapDb.PublishMap(null));

        [CommandMethod("APDBMAPS")]
        public void ManageMaps()
        {
            if (!mapDb.Logon(!mapDb.LogonOk))
                return;
            // Prints each published map, then opens the dialog on the same database object.
            foreach (var map in mapDb.GetPublishedMaps())
                Tell(map.Value, map.Key);
            new PublishedMapDialog { db = mapDb }.ShowDialog();
        }

        [CommandMethod("APDBUPDATEGEOMETRY")]
        public void UpdateGeometry() => Tell("UpdateGeometryColumn", mapDb.Logon(!mapDb.LogonOk) && mapDb.UpdateGeometryColumn());
    }
}
