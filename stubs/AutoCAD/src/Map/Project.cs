// Stand-in for Map 3D's application and project (Autodesk.Gis.Map): the project of the active
// drawing, through which the plug-ins reach its object data tables.
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Gis.Map.ObjectData;
using Autodesk.Gis.Map.Project;

namespace Autodesk.Gis.Map
{
    public static class HostMapApplicationServices
    {
        public static MapApplication Application { get; } = new MapApplication();
    }

    public sealed class MapApplication
    {
        internal MapApplication() { }

        public ProjectModel ActiveProject =>
            new ProjectModel(AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database);
    }

    public sealed class MapUtility
    {
        internal MapUtility() { }

        public FieldDefinitions NewODFieldDefinitions() => new FieldDefinitions();
    }
}

namespace Autodesk.Gis.Map.Project
{
    /// <summary>The Map project of one drawing.</summary>
    public sealed class ProjectModel
    {
        private readonly Database database;

        internal ProjectModel(Database database) { this.database = database; }

        public Tables ODTables => new Tables(database);
        public MapUtility MapUtility { get; } = new MapUtility();
    }
}
