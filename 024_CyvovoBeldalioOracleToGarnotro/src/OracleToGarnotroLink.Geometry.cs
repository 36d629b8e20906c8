using VidLibNet;

namespace Cyvovo.Beldalio.OracleToGarnotro
{
    public partial class OracleToGarnotroLink
    {
        /// <summary>
        /// The geometry as an MDSYS.SDO_GEOMETRY literal of an INSERT. Blocks and texts are written
        /// at their insertion point, where ConvertDataRow puts them back; a PolyLine is written as a
        /// PolyArc. Any other geometry gives "NULL" and geometryConverted false, and its packet is
        /// left out.
        /// </summary>
        private string BuildQueryGeometryPart(Geometry geom, out bool geometryConverted)
        {
            geometryConverted = true;
            if (geom is GARNOTRO.Base.Drawing.Entity.Block)
                return conv.PointToOracleMdsysString(((GARNOTRO.Base.Drawing.Entity.Block)geom).InsertPt);
            if (geom is GARNOTRO.Base.Drawing.Entity.Text)
                return conv.PointToOracleMdsysString(((GARNOTRO.Base.Drawing.Entity.Text)geom).InsertionPoint);
            if (geom is Point3d)
                return conv.PointToOracleMdsysString((Point3d)geom);
            if (geom is Line)
                return conv.LineToOracleMdsysString((Line)geom);
            if (geom is Arc)
                return conv.ArcToOracleMdsysString((Arc)geom);
            if (geom is PolyArc)
                return conv.PolyArcToOracleMdsysString((PolyArc)geom);
            if (geom is PolyLine)
            {
                PolyLine pl = (PolyLine)geom;
                PolyArc pa = new PolyArc();
                for (int i = 0; i < pl.Count; i++)
                    pa.Append(pl.get_VertexAt(i));
                return conv.PolyArcToOracleMdsysString(pa);
            }
            geometryConverted = false;
            return "NULL";
        }
    }
}
