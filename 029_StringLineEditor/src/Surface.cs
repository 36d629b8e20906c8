/*
 * Builds a triangulated surface from 3D faces picked in the drawing, or from numbered points given
 * as coordinate text. It redraws the surface as 3D faces on a layer named from its infra code and
 * name, and trims or extends lines and 3D polylines to where they meet it. Triangles refer to
 * points by integer key. Draw and IntersectsLine skip any triangle whose key is missing from
 * Points. Vertices of picked faces are merged by a millimetre XY key, while the checked-point maps
 * only serve duplicate reporting for points added by id. Trimming edits objects inside the
 * caller's transaction, and committing it is left to the caller.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.EditorInput;
using System.Globalization;
using Autodesk.AutoCAD.Colors;
using System;

namespace StringLineEditor
{
    class Surface : Drawing
    {
        /// <summary>
        /// Set from the first accepted face whose layer name has a number in characters 1 to 5,
        /// unless already set; LayerName is built from it.
        /// </summary>
        internal string InfraCode { get; set; }
        internal string Name { get; set; }

        private List<Triangle> triangles = new List<Triangle>();
        internal List<Triangle> Triangles { get { return triangles; } set { triangles = value; } }

        /// <summary>
        /// Keys come from pointIndex for faces read by ReadTriangle, or from the parsed id in the
        /// string AddPoint; Triangle indexes refer to these keys.
        /// </summary>
        private Dictionary<int, Point3d> points = new Dictionary<int, Point3d>();
        internal Dictionary<int, Point3d> Points { get { return points; } set { points = value; } }

        /// <summary>
        /// Points added by id that found no match within the tolerance, keyed by id; a later match
        /// is looked up here to print the earlier point.
        /// </summary>
        private Dictionary<int, Point3d> chkPoints = new Dictionary<int, Point3d>();
        /// <summary>
        /// Maps the millimetre XY key from GetCoordinateIndex to a point key, so a vertex shared by
        /// several faces gets one key.
        /// </summary>
        private Dictionary<string, int> ptIndexes = new Dictionary<string, int>();
        /// <summary>
        /// Maps the same kind of key to the id passed to the key-based FindPoint overload.
        /// </summary>
        private Dictionary<string, int> chkPtIndexes = new Dictionary<string, int>();

       internal int NumTriangles { get { return this.triangles.Count; } }
        internal int NumPoints { get { return this.points.Count; } }
        
        /// <summary>
        /// Last key handed out by AddPoint(Point3d); it is pre-incremented, so the first key is 1.
        /// </summary>
        private int pointIndex = 0;

        /// <summary>
        /// Example: InfraCode "13" and Name "rail" give "T00013_rail", while a null InfraCode gives
        /// "T11_rail" unpadded. When ValidateSymbolName throws on the name, the name part is
        /// replaced by "line".
        /// </summary>
        private string LayerName
        {
            get 
            {
                string ic = (this.InfraCode == null ? "11" : this.InfraCode.PadLeft(5, '0')); // pad code to 5 digits -> "00011", "00013"...
                string layerName = string.Format("T{0}_{1}", ic, this.Name); 
                try
                {
                    SymbolUtilityServices.ValidateSymbolName(layerName, false);
                }
                catch
                {
                    layerName = string.Format("T{0}_line", ic);
                }

                return layerName;
            } 
        }

        /// <summary>
        /// Returns false only when the selection comes back null. Otherwise the triangle list is
        /// replaced by the picked faces, while Points and the key map keep their earlier entries,
        /// and the number of rejected faces is printed.
        /// </summary>
        internal bool Select(string prompt)
        {
            ObjectId[] objIds = SelectObjects(prompt, "3DFACE", null);
            if (objIds == null) return false;

            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                this.triangles.Clear();
                int errors = 0;
                foreach (ObjectId objId in objIds)
                {
                    if (!this.ReadTriangle(tr, objId))
                        errors++;
                }
                tr.Commit();

                if (errors > 0)
                    WriteLine("Hylättiin {0} virheellistä kolmiota.", errors);                
            }

            return true;
        }

        /// <summary>
        /// Returns false when there are no triangles, no active document or the layer could not be
        /// made. Otherwise each triangle whose three keys resolve becomes a 3D face, and the rest
        /// are skipped without a message.
        /// </summary>
        internal bool Draw()
        {
            if (this.NumTriangles < 1)
                return false;
            
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return false;
            Editor ed = doc.Editor;

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {                
                ObjectId layerId = CreateLayer(LayerName, tr, 253);
                if (layerId.IsNull) return false;

                foreach (Triangle t in this.triangles)
                {
                    bool valid = true;
                    List<Point3d> ptList = new List<Point3d>(3);
                    foreach(int ptIndex in t.Indexes)
                    {
                        Point3d pt;
                        if (!this.points.TryGetValue(ptIndex, out pt))
                        {
                            valid = false;
                            break;
                        }
                        // Stored points keep the order they were read in. Only the drawn faces get
                        // the swap, while IntersectsLine tests against the unswapped values.
                        ptList.Add(new Point3d(pt.Y, pt.X, pt.Z)); // World coordinates X and Y switched!
                    }

                    if (valid)
                    {
                        // The four flags make every edge of the face visible.
                        Face faceEnt = new Face(ptList[0], ptList[1], ptList[2], true, true, true, true);

                        AddToModelSpace(tr, layerId, faceEnt);
                    }
                }

                tr.Commit();
            }

            return true;
        }

        /// <summary>
        /// When a point with the same millimetre XY key is already stored, its key is returned, so
        /// Z is ignored and the first Z seen stays. Otherwise the point is stored under the next
        /// key.
        /// </summary>
        private int AddPoint(Point3d pt)
        {
            string coordIndex = this.GetCoordinateIndex(pt); // Karsitaan duplikaatit

            int ptIndex;
            if (this.ptIndexes.TryGetValue(coordIndex, out ptIndex))
                return ptIndex;

            this.points[++this.pointIndex] = pt;
            this.ptIndexes[coordIndex] = this.pointIndex;

            return this.pointIndex;
        }

        /// <summary>
        /// Does a linear scan comparing X and Y separately against tol, which is a square window
        /// rather than a distance, with Z ignored. It returns the first matching key. Only a point
        /// with no match is recorded under nr, so a duplicate is never added to chkPoints.
        /// </summary>
        private int FindPoint(Point3d pt, double tol, int nr)
        {
            foreach (KeyValuePair<int, Point3d> chkPt in this.chkPoints)
            {
                if (Math.Abs(pt.X - chkPt.Value.X) < tol)
                {
                    if (Math.Abs(pt.Y - chkPt.Value.Y) < tol)
                    {
                        return chkPt.Key;
                    }
                }
            }

            chkPoints[nr] = pt;

            return -1;
        }

        /// <summary>
        /// Does the same check through the millimetre key: it returns the id already stored for
        /// that key, or else records nr and returns -1.
        /// </summary>
        private int FindPoint(Point3d pt, int nr)
        {
            string coordIndex = this.GetCoordinateIndex(pt);

            int ptIndex;
            if (this.chkPtIndexes.TryGetValue(coordIndex, out ptIndex))
                return ptIndex;

            this.chkPtIndexes[coordIndex] = nr;

            return -1;
        }

        /// <summary>
        /// The long cast truncates toward zero rather than rounding, and the modulo keeps the last
        /// eight digits. Example: X = 6712345.6789 gives 6712345678 mm and then 12345678; with Y =
        /// 3456789.0124 the key is "12345678_56789012". Points whose millimetre values differ by
        /// multiples of 100000000 in both axes share a key.
        /// </summary>
        private string GetCoordinateIndex(Point3d pt)
        {
            // Käytetään vain pisteen X ja Y koordinaatteja.
            // Lisäksi pyöristetään koordinaatit millimetrin tarkkuuteen ja otetaan viimeiset kahdeksan numeroa.

            int x = (int)((long)(pt.X * 1000) % 100000000);
            int y = (int)((long)(pt.Y * 1000) % 100000000);

            return x.ToString() + "_" + y.ToString();
        }
                
        /// <summary>
        /// Returns false when the object is not a 3D face or its three keys do not form a valid
        /// Triangle. Vertices are added before the validity check, so those of a rejected face stay
        /// in Points. A layer "T00013_rail" sets InfraCode to "13" and Name to "rail", each only
        /// while still empty.
        /// </summary>
        internal bool ReadTriangle(Transaction tr, ObjectId objId)
        {
            // The false skips erased objects, and the true allows opening faces on locked layers.
            Face face = tr.GetObject(objId, OpenMode.ForRead, false, true) as Face;
            if (face == null) return false;

            int[] ptIndexes = new int[3];
            for (short i = 0; i < 3; i++)
            {
                Point3d pt = face.GetVertexAt(i);
                ptIndexes[i] = AddPoint(new Point3d(pt.X, pt.Y, pt.Z));
            }

            Triangle triangle = new Triangle(ptIndexes);
            if (triangle.IsValid)
                this.triangles.Add(triangle);
            else
                return false;

            string layer = face.Layer;
            int ic;
            if (string.IsNullOrEmpty(this.InfraCode) && layer.Length > 5 && int.TryParse(layer.Substring(1, 5), out ic))
                this.InfraCode = ic.ToString();

            if (string.IsNullOrEmpty(this.Name))
            {
                // Takes only the part after the first underscore, so "T00013_rail_x" gives "rail".
                string[] split = layer.Split('_');
                if (split.Length > 1)
                    this.Name = split[1];
            }

            return true;
        }

        /// <summary>
        /// Compares every pair once and queues the earlier triangle of each similar pair, so the
        /// last triangle of a similar set stays. A triangle that matches several later ones is
        /// queued once per match, and the result is the queue length. With fewer than two triangles
        /// it returns 0.
        /// </summary>
        internal int FixDuplicates()
        {
            int count = this.triangles.Count;
            if (count < 2)
                return 0;

            List<Triangle> remList = new List<Triangle>();
            for (int i = 0; i < count; i++)
            {
                Triangle t1 = this.triangles[i];
                for (int j = i + 1; j < count; j++)
                {
                    Triangle t2 = this.triangles[j];
                    if (t1.IsSimilar(t2))
                        remList.Add(t1);
                }
            }

            foreach (Triangle t in remList)
            {
                this.triangles.Remove(t);
            }

            return remList.Count;
        }

        internal enum IntersectionMode
        {
            NoIntersect,
            Intersects,
            ExtendsAtStart,
            ExtendsAtEnd
        }

        /// <summary>
        /// Opens the object for read in the caller's transaction and dispatches on its type;
        /// anything other than Polyline3d or Line returns NoIntersect. The changes persist only
        /// once the caller commits.
        /// </summary>
        internal IntersectionMode TrimOrExtendToSurface(Transaction tr, ObjectId lineObjId, double extensionDistance = 100)
        {
            DBObject polylineOrLine = tr.GetObject(lineObjId, OpenMode.ForRead);

            // Trim or extend line according to object type
            IntersectionMode result = IntersectionMode.NoIntersect; 

            if (polylineOrLine is Polyline3d)
            {
                Polyline3d pl = polylineOrLine as Polyline3d;
                result = TrimOrExtendToSurface(tr, pl, extensionDistance);
            }
            else if (polylineOrLine is Line)
            {
                Line ln = polylineOrLine as Line;
                result = TrimOrExtendToSurface(ln, extensionDistance);
            }

            return result;
        }

        /// <summary>
        /// Pairs each vertex with the previous one as a segment. Extension past the start is
        /// allowed only on the first segment, and past the end only on the last. The first segment
        /// that meets the surface wins. Example with vertices v0 to v4 and a hit on v1-v2: if the
        /// hit is nearer v4 than v0, v2 moves to it and v3 and v4 are erased; otherwise v1 moves
        /// and v0 is erased.
        /// </summary>
        private IntersectionMode TrimOrExtendToSurface(Transaction tr, Polyline3d pline, double extensionDistance)
        {
            ObjectId[] vertexIds = pline.Cast<ObjectId>().ToArray();
            int numVertexIds = vertexIds.Length;
            int vertIdx = 0;
            // At least one segment is needed.
            if (numVertexIds < 2) return IntersectionMode.NoIntersect;

            int? intersectedVertexId = null;
            Point3d? intersectionPoint = null;
            ObjectIdCollection remVertexIds = new ObjectIdCollection();
            ObjectIdCollection keepVertexIds = new ObjectIdCollection();
            IntersectionMode intersectionMode = IntersectionMode.NoIntersect;
            Point3d? first = null;
            Point3d? p1 = null;
            Point3d? p2 = null;
            Point3d? lastPt = null;
            foreach (ObjectId vertexId in pline)
            {
                vertIdx++;
                PolylineVertex3d vertex = tr.GetObject(vertexId, OpenMode.ForRead, false, true) as PolylineVertex3d;
                if (vertex == null)
                {
                    WriteLine("\nPolyline vertex open for read failed. Polyline not changed");
                    return IntersectionMode.NoIntersect;
                }
                else
                {
                    if (intersectionMode == IntersectionMode.NoIntersect)
                        remVertexIds.Add(vertexId);
                    else
                        keepVertexIds.Add(vertexId);
                    
                    if (p1 == null)
                        first = p1 = vertex.Position;
                    else
                    {
                        // p2 is still null only while the second vertex is handled, so atStart
                        // marks the first segment.
                        bool atStart = p2 == null;
                        bool atEnd = vertIdx == numVertexIds;

                        p2 = vertex.Position;
                        if (atEnd)
                            lastPt = p2;

                        if (intersectionMode == IntersectionMode.NoIntersect)
                        {
                            intersectionMode = this.IntersectsLine(p1.Value, p2.Value, atStart, atEnd, extensionDistance, out intersectionPoint);
                            if (intersectionMode != IntersectionMode.NoIntersect)
                            {
                                // vertIdx is 1-based and the current vertex ends the segment, so
                                // subtracting 2 gives the 0-based index of the segment's start
                                // vertex.
                                intersectedVertexId = vertIdx - 2;
                                // The segment's end vertex must survive the erase on the start
                                // side.
                                remVertexIds.Remove(vertexId);
                            }
                        }

                        p1 = p2;
                    }
                }
            }

            if (intersectedVertexId == null || intersectionPoint == null) return IntersectionMode.NoIntersect;

            // The end to move is chosen by the hit's distance to the first and last vertices, not
            // by the returned mode.
            bool movingLastVertex = lastPt != null && lastPt.Value.DistanceTo(intersectionPoint.Value) < first.Value.DistanceTo(intersectionPoint.Value);
            int movedVertexId = movingLastVertex
                              ? intersectedVertexId.Value + 1
                              : intersectedVertexId.Value;
            PolylineVertex3d updVertex = tr.GetObject(vertexIds[movedVertexId], OpenMode.ForWrite) as PolylineVertex3d;
            if (updVertex == null)
            {
                WriteLine("\nPolyline vertex move failed : open for write failed.");
                return IntersectionMode.NoIntersect;
            }
            {
                updVertex.Position = intersectionPoint.Value;

                // For an extension only the moved vertex changes and nothing is erased.
                if (intersectionMode == IntersectionMode.Intersects)
                {
                    if (movingLastVertex)
                        this.EraseObjects(tr, keepVertexIds);
                    else
                    {
                        if (remVertexIds.Count > 0)
                            remVertexIds.RemoveAt(remVertexIds.Count - 1); // Viimeisen ei pitää poistaa, siirretään sitä.
                        this.EraseObjects(tr, remVertexIds);
                    }
                }

                // The polyline was opened for read, so it is upgraded before its graphics change
                // is recorded.
                pline.UpgradeOpen();
                pline.RecordGraphicsModified(true);
            }

            return intersectionMode;
        }

        /// <summary>
        /// Objects that do not open as an Entity are reported and skipped; the rest are erased in
        /// the caller's transaction.
        /// </summary>
        private void EraseObjects(Transaction tr, ObjectIdCollection objIds)
        {
            foreach(ObjectId id in objIds)
            {
                Entity ent = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                if (ent == null)
                {
                    WriteLine("\nObject erase failed : open for write failed.");
                    continue;
                }
                ent.Erase();
            }
        }

        /// <summary>
        /// Both ends may be extended, and an extension moves the matching end. A direct hit moves
        /// whichever end is nearer the intersection. Example: a line from (0,0,0) to (10,0,0) hit
        /// at (9,0,0) gets its end point moved to (9,0,0).
        /// </summary>
        private IntersectionMode TrimOrExtendToSurface(Line line, double extensionDistance)
        {
            Point3d? intersectionPt;

            IntersectionMode status = this.IntersectsLine(line.StartPoint, line.EndPoint, true, true, extensionDistance, out intersectionPt);

            if (intersectionPt == null)
                return IntersectionMode.NoIntersect;
            
            line.UpgradeOpen();
            if (status == IntersectionMode.ExtendsAtStart)
                line.StartPoint = intersectionPt.Value;
            else if (status == IntersectionMode.ExtendsAtEnd)
                line.EndPoint = intersectionPt.Value;
            else if (status == IntersectionMode.Intersects)
            {
                // NC linjat jäävät hieman lyhyiksi, lopetetaan lyhyempään päähän.
                if (line.StartPoint.DistanceTo(intersectionPt.Value) < line.EndPoint.DistanceTo(intersectionPt.Value))
                    line.StartPoint = intersectionPt.Value;
                else
                    line.EndPoint = intersectionPt.Value;
            }
            
            return status;
        }

        /// <summary>
        /// For each triangle whose keys all resolve, it tries the segment itself, then the segment
        /// lengthened past pt2, then past pt1, and returns on the first hit. So an extension hit on
        /// an earlier triangle wins over a direct hit on a later one. Example: pt1 (0,0,0), pt2
        /// (10,0,0) and distance 100 give the vector (100,0,0), so the end test uses (0,0,0) to
        /// (110,0,0).
        /// </summary>
        private IntersectionMode IntersectsLine(Point3d pt1, Point3d pt2, bool extendAtStart, bool extendAtEnd, double extensionDistance, out Point3d? intersectionPt)
        {
            Vector3d extensionVector = (pt2 - pt1).GetNormal() * extensionDistance;

            intersectionPt = new Point3d();

            foreach (Triangle t in this.Triangles)
            {
                bool valid = true;
                List<Point3d> ptList = new List<Point3d>(3);
                foreach (int ptKey in t.Indexes)
                {                    
                    if (!this.Points.TryGetValue(ptKey, out Point3d pt))
                    {
                        valid = false;
                        break;
                    }
                    ptList.Add(new Point3d(pt.X, pt.Y, pt.Z));
                }

                if (valid)
                {
                    intersectionPt = Triangle.IntersectWithLine(pt1, pt2, ptList);
                    if (intersectionPt != null)
                        return IntersectionMode.Intersects;

                    // Viimeisen pisteen laajennus kolmioon:
                    if (extendAtEnd)
                    {
                        intersectionPt = Triangle.IntersectWithLine(pt1, pt2 + extensionVector, ptList);
                        if (intersectionPt != null)
                            return IntersectionMode.ExtendsAtEnd;
                    }

                    // Ensimmäisen pisteen laajennus kolmioon:
                    if (extendAtStart)
                    {
                        intersectionPt = Triangle.IntersectWithLine(pt1 - extensionVector, pt2, ptList);
                        if (intersectionPt != null)
                            return IntersectionMode.ExtendsAtStart;
                    }
                }
            }

            return IntersectionMode.NoIntersect;
        }

        /// <summary>
        /// Returns false for an empty id or coordinate text, a non-integer id, or text that does
        /// not split on spaces into exactly three invariant-culture numbers such as "2500.125
        /// 6700.5 12.3". The point is stored under its id even when it is reported as a duplicate,
        /// replacing any point already under that id. pointIndex and the key map are left as they
        /// are.
        /// </summary>
        internal bool AddPoint(string id, string imCoords, double checkTolerence)
        {
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(imCoords))
                return false;

            int ptId;
            if (!Int32.TryParse(id, out ptId))
                return false;

            string[] split = imCoords.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length != 3)
                return false;

            double[] coord = new double[3];
            for (int i = 0; i < 3; ++i)
            {
                double d;
                if (!Double.TryParse(split[i], NumberStyles.Any, CultureInfo.InvariantCulture, out d))
                    return false;
                coord[i] = d;
            }

            Point3d pt = new Point3d(coord);
            
            // A tolerance at or below 1e-7 turns the duplicate check off.
            if (checkTolerence > 0.0000001)
            {
                int dupIndex = this.FindPoint(pt, checkTolerence, ptId);
                if (dupIndex >= 0)
                {
                    Point3d dupPt = this.chkPoints[dupIndex];
                    // Prints both points in Y, X, Z order, followed by the distance between them.
                    WriteLine("Dulikaattipiste pintamallissa : " + pt.Y.ToString() + "," + pt.X.ToString() + "," + pt.Z.ToString() + " -- " +
                        dupPt.Y.ToString() + "," + dupPt.X.ToString() + "," + dupPt.Z.ToString() + " ero = " + pt.DistanceTo(dupPt).ToString() + " m.");
                }
            }

            this.points[ptId] = pt;

            return true;
        }
    }
}
