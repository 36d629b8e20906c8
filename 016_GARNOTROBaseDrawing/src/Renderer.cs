/*
 * Turns drawing geometries into CAD host entities, one transaction per single Draw, committed only
 * when an entity was made. ToEntity picks the entity by geometry type: arcs and polylines go
 * through PolyArc so every curve ends in Polyline, and blocks may first be defined from a drawing
 * file. Draw then gives the entity its layer (made when missing) and a linetype (loaded when
 * missing), appends it to the current space, and only after that adds block attributes. The list
 * overload calls the single Draw per pair, then writes extended data in a separate transaction on
 * the returned id.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using GARNOTRO.Base.Drawing.AutocadSpecific;
using AcadEntity = Autodesk.AutoCAD.DatabaseServices.Entity;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace GARNOTRO.Base.Drawing
{
    /// <summary>
    /// Draws geometries into the current space of the CAD host's active drawing.
    /// </summary>
    public class Renderer
    {
        /// <summary>
        /// Draws the geometry with the settings; the layer is made when the drawing lacks it. A
        /// point becomes a point, a line a line, a PolyLine or PolyArc a polyline (a 3D one when
        /// its straight vertices differ in height), a text a text and a block an insert of the
        /// block of that name, with its attributes. A block name that is the path of a drawing
        /// file (separators '\\' or '/') names the block of the file's name, defined from the file the first time. Null for
        /// a geometry it cannot draw.
        /// </summary>
        public ObjectId Draw(VidLibNet.Geometry geometry, RenderSettings rs)
        {
            Database db = AcadApp.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                AcadEntity ent = ToEntity(geometry, tr, db);
                // Returning inside the using ends the transaction without Commit, so nothing it
                // touched is kept and the caller gets null.
                if (ent == null)
                    return null;
                ent.Layer = Layer(tr, db, rs.Layer);
                // A linetype the drawing neither has nor can load from acad.lin is skipped, and
                // the entity keeps its default linetype.
                if (rs.LineType != null && HasLinetype(tr, db, rs.LineType.Name))
                    ent.Linetype = rs.LineType.Name;
                ent.LinetypeScale = rs.LineTypeScale;
                // Only a lightweight Polyline has Plinegen; a Polyline3d from the uneven-height
                // path never gets this setting.
                if (ent is Polyline pl)
                    pl.Plinegen = rs.AcadLinetypeGeneration;
                var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                space.AppendEntity(ent);
                tr.AddNewlyCreatedDBObject(ent, true);
                // Attributes are added only after the reference is appended and added to the
                // transaction. The cast holds because ToEntity makes a BlockReference only from an
                // Entity.Block.
                if (ent is BlockReference br)
                    AddAttributes(tr, br, ((Entity.Block)geometry).Attributes);
                tr.Commit();
                return new AutocadObjectId(ent.ObjectId);
            }
        }

        /// <summary>
        /// Draws each pair; a GeometryPacket's extended data goes on its entity.
        /// </summary>
        public List<ObjectId> Draw(List<GeomRenderPair> pairs)
        {
            var ids = new List<ObjectId>();
            foreach (GeomRenderPair pair in pairs)
            {
                ObjectId id = Draw(pair.Geometry, pair.RenderSettings);
                // The cast holds because the single Draw returns only AutocadObjectId or null; a
                // null id gets no extended data.
                if (id != null && pair is GeometryPacket packet && packet.Xdata != null && packet.Xdata.Count > 0)
                    WriteXdata(((AutocadObjectId)id).AcadObjId, packet.Xdata);
                // Null ids stay in the list, so each result keeps the index of its pair.
                ids.Add(id);
            }
            return ids;
        }

        /// <summary>
        /// Each application's values as one list of groups "{" name value "}".
        /// </summary>
        private static void WriteXdata(Autodesk.AutoCAD.DatabaseServices.ObjectId id, List<Xdata> xdata)
        {
            Database db = id.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                DBObject obj = tr.GetObject(id, OpenMode.ForWrite);
                var apps = (RegAppTable)tr.GetObject(db.RegAppTableId, OpenMode.ForRead);
                // Each application name is registered in the RegAppTable before its data is
                // written, and the table is opened for write at most once.
                foreach (var app in xdata.GroupBy(x => x.AppName))
                {
                    if (!apps.Has(app.Key))
                    {
                        if (!apps.IsWriteEnabled)
                            apps.UpgradeOpen();
                        var record = new RegAppTableRecord();
                        record.Name = app.Key;
                        apps.Add(record);
                        tr.AddNewlyCreatedDBObject(record, true);
                    }
                    // The buffer opens with the application name, then one group per value. Two
                    // entries a=1 and b=2 for app X give X { a 1 } { b 2 }.
                    var rb = new ResultBuffer(new TypedValue((int)DxfCode.ExtendedDataRegAppName, app.Key));
                    foreach (Xdata x in app)
                    {
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataControlString, "{"));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataAsciiString, x.Name));
                        rb.Add(new TypedValue((int)x.Type, x.Value));
                        rb.Add(new TypedValue((int)DxfCode.ExtendedDataControlString, "}"));
                    }
                    // Each assignment carries one application's buffer, built from all its entries
                    // together.
                    obj.XData = rb;
                }
                tr.Commit();
            }
        }

        private static AcadEntity ToEntity(VidLibNet.Geometry g, Transaction tr, Database db)
        {
            switch (g)
            {
                // Arc and PolyLine are wrapped in a PolyArc and passed through again, so each
                // curve shape is built by Polyline.
                case VidLibNet.Point3d p:
                    return new DBPoint(Point(p));
                case VidLibNet.Line l:
                    return new Line(Point(l.Point1), Point(l.Point2));
                case VidLibNet.Arc a:
                    return ToEntity(new VidLibNet.PolyArc(a), tr, db);
                case VidLibNet.PolyLine pl:
                    return ToEntity(new VidLibNet.PolyArc(pl), tr, db);
                case VidLibNet.PolyArc pa:
                    return Polyline(pa);
                case Entity.Text t:
                    return Text(t);
                case Entity.Block b:
                    var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    // Backslashes become the platform separator so a path with either separator is
                    // tested. When no such file exists, the block name stays as given.
                    string name = b.Name, path = b.Name.Replace('\\', Path.DirectorySeparatorChar);
                    if (File.Exists(path))
                    {
                        name = Path.GetFileNameWithoutExtension(path);
                        if (!bt.Has(name))
                        {
                            // The source database has no default objects and no document. Insert
                            // defines a block called name from its contents, so the file is read
                            // only while the drawing lacks that block.
                            using (var source = new Database(false, true))
                            {
                                source.ReadDwgFile(path, FileShare.Read, true, "");
                                db.Insert(name, source, true);
                            }
                        }
                    }
                    // A name matching neither a file nor a block in the drawing gives null, and
                    // Draw draws nothing.
                    if (!bt.Has(name))
                        return null;
                    var br = new BlockReference(Point(b.InsertPt), bt[name]);
                    br.ScaleFactors = new Scale3d(b.XScale, b.YScale, b.ZScale);
                    br.Rotation = b.RotRad;
                    return br;
            }
            return null;
        }

        /// <summary>
        /// The block's attributes, with the given values by tag.
        /// </summary>
        private static void AddAttributes(Transaction tr, BlockReference br, Attributes values)
        {
            var btr = (BlockTableRecord)tr.GetObject(br.BlockTableRecord, OpenMode.ForRead);
            foreach (Autodesk.AutoCAD.DatabaseServices.ObjectId id in btr)
            {
                var def = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                if (def == null)
                    continue;
                var att = new AttributeReference();
                // SetAttributeFromBlock places the attribute by the reference's transform, so it
                // follows the insert's position, scale and rotation.
                att.SetAttributeFromBlock(def, br.BlockTransform);
                // A tag without a value keeps the definition's default text. NameValueCollection
                // by default compares keys ignoring case, so tags match case-insensitively.
                if (values[def.Tag] != null)
                    att.TextString = values[def.Tag];
                att.Layer = br.Layer;
                br.AttributeCollection.AppendAttribute(att);
                tr.AddNewlyCreatedDBObject(att, true);
            }
        }

        private static AcadEntity Polyline(VidLibNet.PolyArc pa)
        {
            bool flat = true;
            // Every vertex's Z is compared with the first one's. Heights 0, 0, 5 make flat false.
            for (int i = 1; i < pa.Count; i++)
                flat &= pa.GetVertexAt(i).Z == pa.GetVertexAt(0).Z;
            // Only a straight polyline with uneven heights becomes a Polyline3d, since that type
            // carries no bulges. A curved one stays 2D at the first vertex's height, and the other
            // heights are dropped.
            if (!flat && !pa.HasCurves)
            {
                var points = new Point3dCollection();
                for (int i = 0; i < pa.Count; i++)
                    points.Add(Point(pa.GetVertexAt(i)));
                return new Polyline3d(Poly3dType.SimplePoly, points, false);
            }
            var pl = new Polyline();
            for (int i = 0; i < pa.Count; i++)
            {
                VidLibNet.Point3d v = pa.GetVertexAt(i);
                pl.AddVertexAt(i, new Point2d(v.X, v.Y), pa.BulgeAt((uint)i), 0, 0);
            }
            // An empty PolyArc gives an empty polyline with the default elevation.
            if (pa.Count > 0)
                pl.Elevation = pa.GetVertexAt(0).Z;
            return pl;
        }

        /// <summary>
        /// The justification's halves (see Entity.Text): left, centre, right; baseline, middle, top.
        /// </summary>
        private static AcadEntity Text(Entity.Text t)
        {
            var text = new DBText();
            text.TextString = t.TextString;
            text.Height = t.Height;
            text.Rotation = t.Rotation;
            text.Position = Point(t.InsertionPoint);
            // BottomLeft keeps the default left-baseline placement at Position. Other
            // justifications index the arrays by their halves: Middle (4) gives 4 % 3 = 1 centre
            // and 4 / 3 = 1 middle, and TopRight (8) gives 8 % 3 = 2 right and 8 / 3 = 2 top.
            if (t.Justify != Drawing.Entity.Text.JustifyType.BottomLeft)
            {
                text.HorizontalMode = new[] { TextHorizontalMode.TextLeft, TextHorizontalMode.TextCenter, TextHorizontalMode.TextRight }[(int)t.HorJustify];
                text.VerticalMode = new[] { TextVerticalMode.TextBase, TextVerticalMode.TextVerticalMid, TextVerticalMode.TextTop }[(int)t.VerJustify];
                // A justified text without its own AlignmentPoint is aligned on its insertion
                // point.
                text.AlignmentPoint = Point(t.AlignmentPoint ?? t.InsertionPoint);
            }
            return text;
        }

        private static Point3d Point(VidLibNet.Point3d p)
        {
            return new Point3d(p.X, p.Y, p.Z);
        }

        /// <summary>
        /// The layer's name; the layer is made first when the drawing lacks it.
        /// </summary>
        private static string Layer(Transaction tr, Database db, string name)
        {
            var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
            if (!layers.Has(name))
            {
                // The table is opened for write only when a layer must be added.
                layers.UpgradeOpen();
                var record = new LayerTableRecord();
                record.Name = name;
                layers.Add(record);
                tr.AddNewlyCreatedDBObject(record, true);
            }
            return name;
        }

        /// <summary>
        /// True when the drawing has the linetype, loaded from acad.lin first when it lacks it.
        /// </summary>
        private static bool HasLinetype(Transaction tr, Database db, string name)
        {
            var linetypes = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);
            if (linetypes.Has(name))
                return true;
            try
            {
                // A failed load from acad.lin is swallowed, so an unknown name simply yields false
                // below.
                db.LoadLineTypeFile(name, "acad.lin");
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
            catch (System.IO.IOException)
            {
            }
            // The table is asked again, because the load may have added the linetype.
            return linetypes.Has(name);
        }
    }
}
