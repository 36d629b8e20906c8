// Short example of 010 AreaPlanningKuntaGml: a command for each public call that the
// area-planning commands (008) make, each printing what the call returned. NETLOAD
// AreaPlanningKuntaGmlExample.dll, then the commands; a drawing made with 009's example
// (AreaPlanningExample.dll: the info block, the regulation menu file) is the plan.
using AreaPlanningKuntaGml;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: CommandClass(typeof(AreaPlanningKuntaGmlExample.Commands))]

namespace AreaPlanningKuntaGmlExample
{
    public class Commands
    {
        private static Editor Ed => Application.DocumentManager.MdiActiveDocument.Editor;

        private static bool Ask(string question) => Ed.GetString("\n" + question + " [K/E] <E> : ").StringResult.ToUpper() == "K";

        private static void Tell(string call, object result) => Ed.WriteMessage("\n" + call + " : " + result);

        [CommandMethod("APKGEXPORT")]
        public void NationalSchemaExport() => Tell("Export", new NationalSchemaExporter(Ask("Yleiskaava")).Export(true));

        [CommandMethod("APKGIMPORT")]
        public void NationalSchemaImport() => Tell("Import", new NationalSchemaImporter(Ask("Yleiskaava")).Import(true));

        [CommandMethod("APKGKUNTAGMLEXPORT")]
        public void KuntaGmlExport() => Tell("Export", new KuntaGmlExporter(Ask("Yleiskaava")).Export(true));

        [CommandMethod("APKGKUNTAGMLIMPORT")]
        public void KuntaGmlImport() => Tell("Import", new Importer(Ask("Yleiskaava")).Import());

        [CommandMethod("APKGCREATELINK")]
        public void CreateDocumentLink() => InTransaction(Transformer.CreateDocumentLink);

        [CommandMethod("APKGATTACHLINK")]
        public void AttachDocumentLink() => InTransaction(Transformer.AttachDocumentLink);

        /// <summary>As 008 runs the link calls: committed when they return, aborted when they throw.</summary>
        private static void InTransaction(System.Action<Transaction> call)
        {
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                try
                {
                    call(tr);
                    tr.Commit();
                }
                catch (System.Exception ex)
                {
                    tr.Abort();
                    Tell("Virhe", ex.Message);
                }
            }
        }
    }
}
