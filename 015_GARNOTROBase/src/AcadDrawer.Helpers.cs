/*
 * Helpers that turn dynamic vertex items into AutoCAD points and polyline vertices, and that open
 * the block table and model space inside the caller's transaction.
 */
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace GARNOTRO.Base
{
    partial class AcadDrawer
    {
        private void DrawVertexAsPoint(dynamic vertex, Transaction transaction, BlockTableRecord blockTableRecord)
        {
            using (var point = new DBPoint(LocationOf(vertex)))
            {
                blockTableRecord.AppendEntity(point);
                using (var attributeDefinition = new AttributeDefinition())
                { }
                // This must follow AppendEntity so that the transaction commits or aborts the new
                // point along with its other changes.
                transaction.AddNewlyCreatedDBObject(point, true);
            }
        }

        private PolylineVertex3d VertexAt(dynamic point) => new PolylineVertex3d(LocationOf(point));

        private Vertex2d Vertex2DAt(dynamic point) => new Vertex2d(LocationOf(point), 0, 0, 0, 0);

        private BlockTable FetchBlockTable(Transaction transaction, Database database) => (BlockTable)transaction.GetObject(database.BlockTableId, OpenMode.ForRead, false, true);

        /// <summary>
        /// Model space is opened for write, which AppendEntity on the returned record requires.
        /// </summary>
        private BlockTableRecord FetchBlockTableRecord(Transaction transaction, BlockTable blockTable) => (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

        /// <summary>
        /// If item.layer is not a name in the block table, the symbol named by _defaultSymbolName
        /// is used instead.
        /// </summary>
        private ObjectId SymbolFor(dynamic item, BlockTable from) => from.Has(item.layer) ? from[item.layer] : from[_defaultSymbolName];
    }
}
