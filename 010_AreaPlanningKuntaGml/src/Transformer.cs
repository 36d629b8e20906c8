using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using AreaPlanningDatabase;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace AreaPlanningKuntaGml
{
    /// <summary>
    /// Coordinates between the drawing and the files, the install's files, the ties of regulations
    /// and document links to the areas they concern, and area markings.
    /// </summary>
    public static class Transformer
    {
        /// <summary>The coordinate systems: root element with dwg, file and height EPSG codes.</summary>
        internal static string CoordinateSystemsFileName { get; set; } = "Koordinaatistot.xml";

        public static int DwgEPSGCode { get; private set; } = 3067;
        public static int FileHorizontalEPSGCode { get; private set; } = 3067;
        public static int FileVerticalEPSGCode { get; private set; } = 3900;

        private static MathTransform toFile, toDwg;

        /// <summary>Where the exports are written: the user's documents, under the product's folder.</summary>
        internal static string ExportDirectory => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "AS Value Pack for Infra");

        /// <summary>The file the import dialog offers first: the latest national-schema export.</summary>
        public static string DefaultFileName => Path.Combine(ExportDirectory, "KaavatietomalliExport.xml");

        /// <summary>The document link symbols' layer and block.</summary>
        internal static string DocumentLinkLayer { get; } = "K01599T__DL";
        internal static string DocumentLinkBlock { get; } = "1599";

        /// <summary>
        /// Reads the drawing's and the files' coordinate systems; a transformation is made only when
        /// they differ (ETRS-TM35FIN EPSG:3067 and ETRS-GK19...31 EPSG:3873...3885 are known).
        /// </summary>
        public static bool InitCoordinateSystems()
        {
            var file = FindFile(CoordinateSystemsFileName, true);
            if (file == null)
                return false;
            try
            {
                var root = XDocument.Load(file).Root;
                DwgEPSGCode = (int)root.Attribute("dwg");
                FileHorizontalEPSGCode = (int)root.Attribute("file");
                FileVerticalEPSGCode = (int)root.Attribute("height");
            }
            catch (Exception ex)
            {
                Drawing.WriteLine("Virhe tiedoston {0} luvussa : {1}", file, ex.Message);
                return false;
            }
            toFile = toDwg = null;
            if (DwgEPSGCode == FileHorizontalEPSGCode)
                return true;
            var dwgSystem = CreateCoordinateSystem(DwgEPSGCode);
            var fileSystem = CreateCoordinateSystem(FileHorizontalEPSGCode);
            if (dwgSystem == null || fileSystem == null)
            {
                Drawing.WriteLine("Tuntematon koordinaattijärjestelmä EPSG:{0}.", dwgSystem == null ? DwgEPSGCode : FileHorizontalEPSGCode);
                return false;
            }
            var factory = new CoordinateTransformationFactory();
            toFile = factory.CreateFromCoordinateSystems(dwgSystem, fileSystem).MathTransform;
            toDwg = factory.CreateFromCoordinateSystems(fileSystem, dwgSystem).MathTransform;
            return true;
        }

        /// <summary>ETRS89 transverse Mercator systems of Finland by their EPSG code, or null.</summary>
        private static CoordinateSystem CreateCoordinateSystem(int epsgCode)
        {
            double centralMeridian, scale = 1, falseEasting;
            if (epsgCode == 3067)
            {
                centralMeridian = 27;
                scale = 0.9996;
                falseEasting = 500000;
            }
            else if (epsgCode >= 3873 && epsgCode <= 3885)
            {
                centralMeridian = epsgCode - 3854;
                falseEasting = centralMeridian * 1e6 + 500000;
            }
            else
                return null;
            var wkt = string.Format(CultureInfo.InvariantCulture,
                "PROJCS[\"EPSG:{0}\",GEOGCS[\"ETRS89\",DATUM[\"European_Terrestrial_Reference_System_1989\",SPHEROID[\"GRS 1980\",6378137,298.257222101],TOWGS84[0,0,0,0,0,0,0]]," +
                "PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]],PROJECTION[\"Transverse_Mercator\"],PARAMETER[\"latitude_of_origin\",0]," +
                "PARAMETER[\"central_meridian\",{1}],PARAMETER[\"scale_factor\",{2}],PARAMETER[\"false_easting\",{3}],PARAMETER[\"false_northing\",0],UNIT[\"metre\",1]]",
                epsgCode, centralMeridian, scale, falseEasting);
            return (CoordinateSystem)new CoordinateSystemFactory().CreateFromWkt(wkt);
        }

        /// <summary>A point of the file in the drawing's system; fromFile false passes it as it is.</summary>
        public static Point2d ConvertCoordsToDwg(Point2d pt, bool fromFile)
        {
            if (!fromFile || toDwg == null)
                return pt;
            double x = pt.X, y = pt.Y, z = 0;
            toDwg.Transform(ref x, ref y, ref z);
            return new Point2d(x, y);
        }

        /// <summary>A point of the drawing in the file's system; heights stay.</summary>
        public static Point3d ConvertCoordsToFile(Point3d pt)
        {
            if (toFile == null)
                return pt;
            double x = pt.X, y = pt.Y, z = pt.Z;
            toFile.Transform(ref x, ref y, ref z);
            return new Point3d(x, y, pt.Z);
        }

        /// <summary>
        /// A file of the user directory, else of the install's kaava folder; null, after a message
        /// when writeMessage is set, when neither has it.
        /// </summary>
        public static string FindFile(string fileName, bool writeMessage)
        {
            GARNOTRODatabase.FindGARNOTROInstallSettings();
            var folders = new List<string> { GARNOTRODatabase.FindUserDirectory() };
            if (GARNOTRODatabase.RootDirectory != null)
                folders.Add(Path.Combine(GARNOTRODatabase.RootDirectory, "kaava"));
            var path = folders.Select(folder => Path.Combine(folder, fileName)).FirstOrDefault(File.Exists);
            if (path == null && writeMessage)
                Drawing.WriteLine("Tiedostoa {0} ei löytynyt.", fileName);
            return path;
        }

        /// <summary>The object an entity is attached to (its XData centroidHandle) and that object's area type; null when it has none.</summary>
        public static Tuple<ObjectId, PlanDatabase.AreaType> GetAttachTarget(Entity ent)
        {
            var xData = DwgSelection.GetXData(ent);
            if (!xData.TryGetValue("centroidHandle", out var handle))
                return null;
            var targetId = PlanEntity.GetObjectId(ent.Database, handle);
            if (targetId.IsNull)
                return null;
            var areaType = xData.TryGetValue("areaType", out var type) && int.TryParse(type, out var number)
                ? (PlanDatabase.AreaType)number : PlanDatabase.AreaType.Undefined;
            return Tuple.Create(targetId, areaType);
        }

        /// <summary>Ties the object to the target area in its XData (centroidHandle, areaType), keeping its other values.</summary>
        public static bool AttachRegulationToArea(Transaction tr, ObjectId objId, ObjectId targetObjId, PlanDatabase.AreaType targetAreaType)
        {
            if (objId.IsNull || targetObjId.IsNull || !targetObjId.IsValid)
                return false;
            var ent = tr.GetObject(objId, OpenMode.ForWrite, false, true) as Entity;
            if (ent == null)
                return false;
            var xData = DwgSelection.GetXData(ent);
            xData["centroidHandle"] = targetObjId.Handle.ToString();
            xData["areaType"] = ((int)targetAreaType).ToString();
            DwgSelection.SetXData(tr, xData, ent);
            return true;
        }

        /// <summary>An inside point of the polygon of the ring's vertices: its centroid when inside, else the middle of its widest span at the centroid's height.</summary>
        internal static Point2d? GetAreaPoint(List<GeometryCurve> ring, bool mustBeInside)
        {
            var pts = ring?.Where(c => c != null).SelectMany(c => c.BulgeVertices).Select(v => v.Vertex).ToList() ?? new List<Point2d>();
            if (pts.Count < 3)
                return null;
            double area = 0, cx = 0, cy = 0;
            for (int i = 0; i < pts.Count; i++)
            {
                var a = pts[i];
                var b = pts[(i + 1) % pts.Count];
                double cross = a.X * b.Y - b.X * a.Y;
                area += cross;
                cx += (a.X + b.X) * cross;
                cy += (a.Y + b.Y) * cross;
            }
            if (Math.Abs(area) < 1e-12)
                return null;
            var centroid = new Point2d(cx / (3 * area), cy / (3 * area));
            if (!mustBeInside)
                return centroid;
            var crossings = new List<double>();
            for (int i = 0; i < pts.Count; i++)
            {
                var a = pts[i];
                var b = pts[(i + 1) % pts.Count];
                if ((a.Y > centroid.Y) != (b.Y > centroid.Y))
                    crossings.Add(a.X + (centroid.Y - a.Y) * (b.X - a.X) / (b.Y - a.Y));
            }
            crossings.Sort();
            for (int i = 0; i + 1 < crossings.Count; i += 2)
                if (centroid.X > crossings[i] && centroid.X < crossings[i + 1])
                    return centroid;
            var spans = Enumerable.Range(0, crossings.Count / 2).Select(i => Tuple.Create(crossings[2 * i], crossings[2 * i + 1])).ToList();
            if (!spans.Any())
                return null;
            var widest = spans.OrderByDescending(s => s.Item2 - s.Item1).First();
            return new Point2d((widest.Item1 + widest.Item2) / 2, centroid.Y);
        }

        /// <summary>Highlights an area written to the file or updated from the store.</summary>
        internal static void MarkArea(Transaction tr, Entity area, PlanDatabase.AreaType areaType, bool isUpdatingIds)
        {
            if (area != null)
                Drawing.Highlight(tr, area.ObjectId);
        }

        /// <summary>Highlights an object written to the file or updated, and what it is attached to.</summary>
        internal static void MarkConnection(Transaction tr, ObjectId objId, ObjectId targetObjId, PlanDatabase.AreaType areaType, bool isUpdatingIds)
        {
            Drawing.Highlight(tr, objId);
            Drawing.Highlight(tr, targetObjId);
        }

        /// <summary>
        /// Asks for a document's address, its description and a point, and puts a document link
        /// symbol there: the block 1599 with the address as its hyperlink and the description.
        /// </summary>
        public static void CreateDocumentLink(Transaction tr)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var ed = doc.Editor;
            var url = ed.GetString(new PromptStringOptions("\nDokumentin osoite : ") { AllowSpaces = false });
            if (url.Status != PromptStatus.OK || string.IsNullOrWhiteSpace(url.StringResult))
                return;
            var description = ed.GetString(new PromptStringOptions("\nDokumentin kuvaus : ") { AllowSpaces = true });
            if (description.Status != PromptStatus.OK)
                return;
            var point = ed.GetPoint("\nDokumenttilinkin paikka : ");
            if (point.Status != PromptStatus.OK)
                return;

            var block = InsertSymbol(tr, DocumentLinkBlock, point.Value, Drawing.CreateLayer(tr, DocumentLinkLayer));
            if (block == null)
                return;
            block.Hyperlinks.Add(new HyperLink { Name = url.StringResult, Description = description.StringResult });
            foreach (ObjectId attId in block.AttributeCollection)
                if (tr.GetObject(attId, OpenMode.ForWrite) is AttributeReference att && att.Tag.ToUpper() == "KUVAUS")
                    att.TextString = description.StringResult;
            Drawing.WriteLine("Dokumenttilinkki {0} lisätty.", block.Handle);
        }

        /// <summary>
        /// Asks for a document link symbol and the object it concerns: the plan's info block or
        /// border (the whole plan) or a regulation, and ties the link to it.
        /// </summary>
        public static void AttachDocumentLink(Transaction tr)
        {
            var ed = Application.DocumentManager.MdiActiveDocument.Editor;
            var link = ed.GetEntity("\nValitse dokumenttilinkki : ");
            if (link.Status != PromptStatus.OK)
                return;
            var linkEnt = tr.GetObject(link.ObjectId, OpenMode.ForRead) as Entity;
            if (!linkEnt.Layer.StartsWith("K01599") || linkEnt.Hyperlinks.Count == 0)
            {
                Drawing.WriteLine("Valittu kohde ei ole dokumenttilinkki.");
                return;
            }
            var target = ed.GetEntity("\nValitse kohde, jota dokumentti koskee : ");
            if (target.Status != PromptStatus.OK)
                return;
            var targetLayer = ((Entity)tr.GetObject(target.ObjectId, OpenMode.ForRead)).Layer;
            var areaType = targetLayer == BlockAttributes.InfoBlockLayer || targetLayer == SpatialPlan.PlanBoundaryLayerName
                ? PlanDatabase.AreaType.PlanArea : PlanDatabase.AreaType.PlanOrder;
            if (AttachRegulationToArea(tr, link.ObjectId, target.ObjectId, areaType))
                Drawing.WriteLine("Dokumenttilinkki liitetty kohteeseen {0}.", target.ObjectId.Handle);
        }

        /// <summary>
        /// A reference to the install's symbol (base/kaava/sym/name.dwg, loaded on first use) on
        /// the layer, with the attributes of its definition; null when the symbol cannot be had.
        /// </summary>
        internal static BlockReference InsertSymbol(Transaction tr, string name, Point3d position, ObjectId layerId)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
            if (!blocks.Has(name))
            {
                GARNOTRODatabase.FindGARNOTROInstallSettings();
                var path = Path.Combine(GARNOTRODatabase.RootDirectory ?? "", "base", "kaava", "sym", name + ".dwg");
                try
                {
                    using (var symbolDb = new Database(false, true))
                    {
                        symbolDb.ReadDwgFile(path, FileShare.Read, true, "");
                        db.Insert(name, symbolDb, false);
                    }
                }
                catch (Exception ex)
                {
                    Drawing.WriteLine("Symbolin {0} luku ei onnistunut : {1}", path, ex.Message);
                    return null;
                }
            }
            var blockId = blocks[name];
            var block = new BlockReference(position, blockId);
            block.SetDatabaseDefaults();
            block.SetLayerId(layerId, true);
            var space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            space.AppendEntity(block);
            tr.AddNewlyCreatedDBObject(block, true);
            var definition = (BlockTableRecord)tr.GetObject(blockId, OpenMode.ForRead);
            foreach (ObjectId id in definition)
            {
                if (tr.GetObject(id, OpenMode.ForRead) is AttributeDefinition attDef)
                {
                    var att = new AttributeReference();
                    att.SetAttributeFromBlock(attDef, block.BlockTransform);
                    block.AttributeCollection.AppendAttribute(att);
                    tr.AddNewlyCreatedDBObject(att, true);
                }
            }
            return block;
        }
    }
}
