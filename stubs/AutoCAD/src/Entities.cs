// Stand-in for the CAD host's other drawn things: points, texts, block references with attributes,
// 3D faces, solids, hatches, polygons with loops, and the extents and hyperlinks of entities.
// Text extents use a fixed advance of 0.8 text heights per character (no fonts are read).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Imitates CAD points, texts, block references with attributes, faces and solids with simple
    /// geometry: each entity gives extent points and a nearest point, faces and solids also give
    /// straight edge segments, and text boxes are sized from character count times height. A block
    /// reference places its definition's entities through BlockTransform and keeps its attributes
    /// as separate objects. Attributes appended before the reference is in a database wait in a
    /// pending list until AddedToDatabase appends them.
    /// </summary>
    public struct Extents3d
    {
        public Extents3d(Point3d min, Point3d max) { MinPoint = min; MaxPoint = max; }

        public Point3d MinPoint { get; private set; }
        public Point3d MaxPoint { get; private set; }

        /// <summary>Grows these extents to take in others (empty, all-zero extents take the others as they are).</summary>
        public void AddExtents(Extents3d src)
        {
            if (MinPoint == Point3d.Origin && MaxPoint == Point3d.Origin) { this = src; return; }
            MinPoint = new Point3d(Math.Min(MinPoint.X, src.MinPoint.X), Math.Min(MinPoint.Y, src.MinPoint.Y), Math.Min(MinPoint.Z, src.MinPoint.Z));
            MaxPoint = new Point3d(Math.Max(MaxPoint.X, src.MaxPoint.X), Math.Max(MaxPoint.Y, src.MaxPoint.Y), Math.Max(MaxPoint.Z, src.MaxPoint.Z));
        }

        public override string ToString() => "(" + MinPoint + "," + MaxPoint + ")";
    }

    public class DBObjectCollection : List<DBObject> { }

    public class HyperLink
    {
        public string Name { get; set; } = "";
        public string Description { get; set; } = "";
    }

    /// <summary>The hyperlinks of an entity: what is added here is added to the entity.</summary>
    public class HyperLinkCollection : IEnumerable<HyperLink>
    {
        private readonly List<HyperLink> links;

        internal HyperLinkCollection(List<HyperLink> links) { this.links = links; }

        public int Count => links.Count;
        public HyperLink this[int index] => links[index];
        public void Add(HyperLink value) => links.Add(value);
        public IEnumerator<HyperLink> GetEnumerator() => links.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    [DxfName("POINT")]
    public class DBPoint : Entity
    {
        private Point3d position;

        public DBPoint() { }
        public DBPoint(Point3d position) { this.position = position; }

        public Point3d Position { get => position; set => position = value; }

        internal override Point3d? NearestPoint(Point3d p) => position;
        internal override IEnumerable<Point3d> ExtentPoints() { yield return position; }
        public override void TransformBy(Matrix3d transform) => position = position.TransformBy(transform);
    }

    public enum TextHorizontalMode { TextLeft = 0, TextCenter = 1, TextRight = 2, TextAlign = 3, TextMid = 4, TextFit = 5 }

    public enum TextVerticalMode { TextBase = 0, TextBottom = 1, TextVerticalMid = 2, TextTop = 3 }

    /// <summary>One line of text. A justified text is placed by its alignment point; its position follows from it.</summary>
    [DxfName("TEXT")]
    public class DBText : Entity
    {
        private Point3d position, alignmentPoint;
        private string textString = "";
        private double height, rotation;
        private TextHorizontalMode horizontalMode;
        private TextVerticalMode verticalMode;
        private ObjectId textStyleId;

        public DBText() { }

        public string TextString { get => textString; set => textString = value ?? ""; }
        public double Height { get => height; set => height = value; }
        public double Rotation { get => rotation; set => rotation = value; }
        public TextHorizontalMode HorizontalMode { get => horizontalMode; set => horizontalMode = value; }
        public TextVerticalMode VerticalMode { get => verticalMode; set => verticalMode = value; }
        public TextHorizontalMode Justify => horizontalMode;
        private bool IsDefaultAlignment => horizontalMode == TextHorizontalMode.TextLeft && verticalMode == TextVerticalMode.TextBase;
        public Point3d AlignmentPoint { get => alignmentPoint; set => alignmentPoint = value; }

        public ObjectId TextStyleId
        {
            get => textStyleId.IsNull && database != null ? ((TextStyleTable)database.TextStyleTableId.Target)["Standard"] : textStyleId;
            set => textStyleId = value;
        }

        /// <summary>The start of the baseline; for justified text worked out from the alignment point.</summary>
        public Point3d Position
        {
            get
            {
                if (IsDefaultAlignment) return position;
                double w = Width, dx = horizontalMode == TextHorizontalMode.TextRight ? -w : horizontalMode == TextHorizontalMode.TextLeft ? 0 : -w / 2;
                double dy = verticalMode == TextVerticalMode.TextTop ? -height : verticalMode == TextVerticalMode.TextVerticalMid || horizontalMode == TextHorizontalMode.TextMid ? -height / 2 : 0;
                return alignmentPoint + new Vector3d(dx * Math.Cos(rotation) - dy * Math.Sin(rotation), dx * Math.Sin(rotation) + dy * Math.Cos(rotation), 0);
            }
            set => position = value;
        }

        internal double Width => textString.Length * height * 0.8;

        /// <summary>
        /// Ignores the database argument and only stores the Position worked out from the alignment
        /// point with the fixed character width, whereas AutoCAD places the text by the text
        /// style's font.
        /// </summary>
        public void AdjustAlignment(Database alignmentDatabase) => position = Position;

        internal override Point3d? NearestPoint(Point3d p) => Box().Select(q => q).OrderBy(q => q.DistanceTo(p)).First();

        internal override IEnumerable<Point3d> ExtentPoints() => Box();

        private IEnumerable<Point3d> Box()
        {
            var o = Position;
            var u = new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0);
            var v = new Vector3d(-Math.Sin(rotation), Math.Cos(rotation), 0);
            return new[] { o, o + u * Width, o + u * Width + v * height, o + v * height };
        }

        public override void TransformBy(Matrix3d transform)
        {
            var x = Vector3d.XAxis.TransformBy(transform);
            rotation += Math.Atan2(x.Y, x.X);
            height *= x.Length;
            position = position.TransformBy(transform);
            alignmentPoint = alignmentPoint.TransformBy(transform);
        }

        internal override object FilterValue(int code) => code == 1 ? textString : null;
    }

    public enum AttachmentPoint
    {
        TopLeft = 1, TopCenter = 2, TopRight = 3, MiddleLeft = 4, MiddleCenter = 5, MiddleRight = 6,
        BottomLeft = 7, BottomCenter = 8, BottomRight = 9
    }

    /// <summary>Text of several lines with formatting codes; exploding it gives one DBText per line.</summary>
    [DxfName("MTEXT")]
    public class MText : Entity
    {
        private Point3d location;
        private string contents = "";
        private double textHeight = 2.5, rotation, lineSpacingFactor = 1;
        private AttachmentPoint attachment = AttachmentPoint.TopLeft;
        private ObjectId textStyleId;

        public MText() { }

        public Point3d Location { get => location; set => location = value; }
        public string Contents { get => contents; set => contents = value ?? ""; }

        public ObjectId TextStyleId
        {
            get => textStyleId.IsNull && database != null ? ((TextStyleTable)database.TextStyleTableId.Target)["Standard"] : textStyleId;
            set => textStyleId = value;
        }

        /// <summary>The lines of plain text: paragraph breaks split them, formatting codes are dropped.</summary>
        internal List<string> Lines()
        {
            var s = Regex.Replace(contents, @"\\[Pp]|\r\n|\n", "\u0001");
            s = Regex.Replace(s, @"\\[A-OQ-Za-oq-z][^;\\{}]*;|\\[LlOoKk~]", m => m.Value == "\\~" ? " " : "");
            s = Regex.Replace(s, @"\\([\\{}])|[{}]", "$1");
            return s.Split('\u0001').ToList();
        }

        private double LineWidth(string line) => line.Length * textHeight * 0.8;

        /// <summary>Where each line's baseline starts, with its text.</summary>
        private IEnumerable<KeyValuePair<string, Point3d>> Placed()
        {
            var lines = Lines();
            int a = (int)attachment - 1;
            int row = a / 3, col = a % 3;
            double step = textHeight * 5 / 3 * lineSpacingFactor, total = step * (lines.Count - 1) + textHeight;
            double top = row == 0 ? 0 : row == 1 ? total / 2 : total;
            var u = new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0);
            var v = new Vector3d(-Math.Sin(rotation), Math.Cos(rotation), 0);
            for (int i = 0; i < lines.Count; i++)
            {
                double w = LineWidth(lines[i]);
                double dx = col == 0 ? 0 : col == 1 ? -w / 2 : -w;
                double dy = top - textHeight - i * step;
                yield return new KeyValuePair<string, Point3d>(lines[i], location + u * dx + v * dy);
            }
        }

        public override void Explode(DBObjectCollection entitySet)
        {
            foreach (var line in Placed())
                entitySet.Add(new DBText
                {
                    TextString = line.Key, Position = line.Value, Height = textHeight, Rotation = rotation, TextStyleId = TextStyleId,
                    Layer = Layer, ColorIndex = ColorIndex, Linetype = Linetype
                });
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var v = new Vector3d(-Math.Sin(rotation), Math.Cos(rotation), 0);
            var u = new Vector3d(Math.Cos(rotation), Math.Sin(rotation), 0);
            foreach (var line in Placed())
            {
                yield return line.Value;
                yield return line.Value + u * LineWidth(line.Key) + v * textHeight;
            }
        }

        internal override Point3d? NearestPoint(Point3d p) => ExtentPoints().OrderBy(q => q.DistanceTo(p)).FirstOrDefault();

        public override void TransformBy(Matrix3d transform)
        {
            var x = Vector3d.XAxis.TransformBy(transform);
            rotation += Math.Atan2(x.Y, x.X);
            textHeight *= x.Length;
            location = location.TransformBy(transform);
        }

        internal override object FilterValue(int code) => code == 1 ? contents : null;
    }

    [DxfName("ATTDEF")]
    public class AttributeDefinition : DBText
    {
        private string tag = "";
        private bool invisible;

        public AttributeDefinition() { }

        public string Tag { get => tag; set => tag = value; }
        internal bool Invisible => invisible;
    }

    /// <summary>An attribute of a block reference; the reference owns it.</summary>
    [DxfName("ATTRIB")]
    public class AttributeReference : DBText
    {
        private string tag = "";
        private bool invisible;

        public AttributeReference() { }

        public string Tag { get => tag; set => tag = value; }
        public bool Invisible { get => invisible; set => invisible = value; }

        /// <summary>Appended to a block reference that is not in a drawing yet: it joins the drawing with the reference.</summary>
        [NonSerialized] internal bool pending;

        /// <summary>Takes tag, text and looks from a definition, placed by the block's transform.</summary>
        public void SetAttributeFromBlock(AttributeDefinition attDef, Matrix3d blockTransform)
        {
            tag = attDef.Tag;
            invisible = attDef.Invisible;
            TextString = attDef.TextString;
            Height = attDef.Height;
            Rotation = attDef.Rotation;
            HorizontalMode = attDef.HorizontalMode;
            VerticalMode = attDef.VerticalMode;
            TextStyleId = attDef.TextStyleId;
            Layer = attDef.Layer;
            ColorIndex = attDef.ColorIndex;
            Position = attDef.Position;
            AlignmentPoint = attDef.AlignmentPoint;
            TransformBy(blockTransform);
        }
    }

    public class AttributeCollection : IEnumerable
    {
        private readonly BlockReference owner;

        internal AttributeCollection(BlockReference owner) { this.owner = owner; }

        public int Count => owner.Attributes.Count;
        public ObjectId this[int index] => owner.Attributes[index];

        public ObjectId AppendAttribute(AttributeReference attributeToAdd)
        {
            if (owner.Database == null)
            {
                attributeToAdd.pending = true;
                owner.PendingAttributes.Add(attributeToAdd);
                return ObjectId.Null;
            }
            attributeToAdd.pending = false;
            var id = owner.Database.AddObject(attributeToAdd, owner.ObjectId);
            owner.Attributes.Add(id);
            return id;
        }

        public IEnumerator GetEnumerator() => owner.Attributes.ToList().GetEnumerator();
    }

    /// <summary>An insert of a block definition at a point, turned and scaled; its attributes are objects of their own.</summary>
    [DxfName("INSERT")]
    public class BlockReference : Entity
    {
        private Point3d position;
        private ObjectId blockTableRecord;
        private double rotation;
        private Scale3d scaleFactors = new Scale3d(1, 1, 1);
        private List<ObjectId> attributes = new List<ObjectId>();
        [NonSerialized] private List<AttributeReference> pendingAttributes;

        public BlockReference(Point3d position, ObjectId blockTableRecord)
        {
            this.position = position;
            this.blockTableRecord = blockTableRecord;
        }

        internal List<ObjectId> Attributes => attributes = attributes ?? new List<ObjectId>();
        internal List<AttributeReference> PendingAttributes => pendingAttributes = pendingAttributes ?? new List<AttributeReference>();

        internal override void AddedToDatabase()
        {
            var waiting = PendingAttributes.ToList();
            pendingAttributes = null;
            foreach (var a in waiting) AttributeCollection.AppendAttribute(a);
        }

        public Point3d Position { get => position; set => position = value; }
        public double Rotation { get => rotation; set => rotation = value; }
        public Scale3d ScaleFactors { get => scaleFactors; set => scaleFactors = value; }
        public ObjectId BlockTableRecord { get => blockTableRecord; set => blockTableRecord = value; }
        public string Name => ((SymbolTableRecord)blockTableRecord.Target)?.Name;
        public AttributeCollection AttributeCollection => new AttributeCollection(this);

        /// <summary>From block definition coordinates to the drawing: scale, then turn, then move to the position.</summary>
        public Matrix3d BlockTransform =>
            Matrix3d.Displacement(position.GetAsVector()) * Matrix3d.Rotation(rotation, Vector3d.ZAxis, Point3d.Origin) *
            new Matrix3d(new double[] { scaleFactors.X, 0, 0, 0, 0, scaleFactors.Y, 0, 0, 0, 0, scaleFactors.Z, 0, 0, 0, 0, 1 });

        private IEnumerable<Entity> Definition() =>
            blockTableRecord.Target is BlockTableRecord btr ? btr.Cast<ObjectId>().Select(id => id.Target as Entity).Where(e => e != null) : Enumerable.Empty<Entity>();

        /// <summary>Copies of the block's entities placed as this reference shows them (not in any database).</summary>
        public override void Explode(DBObjectCollection entitySet)
        {
            var m = BlockTransform;
            foreach (var e in Definition())
            {
                var copy = (Entity)e.Clone();
                copy.TransformBy(m);
                if (copy.Layer == "0") copy.Layer = Layer;
                entitySet.Add(copy);
            }
        }

        internal override IEnumerable<Point3d> ExtentPoints()
        {
            var m = BlockTransform;
            var pts = Definition().Where(e => !(e is AttributeDefinition)).SelectMany(e => e.ExtentPoints()).Select(p => p.TransformBy(m));
            return pts.Concat(Attributes.Where(a => !a.IsErased && a.Target is Entity).SelectMany(a => ((Entity)a.Target).ExtentPoints()))
                .DefaultIfEmpty(position);
        }

        internal override Point3d? NearestPoint(Point3d p)
        {
            var m = BlockTransform;
            var inv = Inverse(m);
            return Definition().Select(e => e.NearestPoint(p.TransformBy(inv))).Where(q => q.HasValue).Select(q => q.Value.TransformBy(m))
                .Concat(new[] { position }).OrderBy(q => q.DistanceTo(p)).First();
        }

        private Matrix3d Inverse(Matrix3d m)
        {
            double sx = scaleFactors.X == 0 ? 1 : scaleFactors.X, sy = scaleFactors.Y == 0 ? 1 : scaleFactors.Y, sz = scaleFactors.Z == 0 ? 1 : scaleFactors.Z;
            return new Matrix3d(new double[] { 1 / sx, 0, 0, 0, 0, 1 / sy, 0, 0, 0, 0, 1 / sz, 0, 0, 0, 0, 1 }) *
                Matrix3d.Rotation(-rotation, Vector3d.ZAxis, Point3d.Origin) * Matrix3d.Displacement(position.GetAsVector().Negate());
        }

        public override void TransformBy(Matrix3d transform)
        {
            // Only the image of the X axis is used: its angle is added to the rotation and its
            // length scales all three factors alike, so non-uniform scaling and mirroring are not
            // kept as AutoCAD keeps them in the scale factors.
            var x = Vector3d.XAxis.TransformBy(transform);
            rotation += Math.Atan2(x.Y, x.X);
            scaleFactors = new Scale3d(scaleFactors.X * x.Length, scaleFactors.Y * x.Length, scaleFactors.Z * x.Length);
            position = position.TransformBy(transform);
            foreach (var a in Attributes) (a.Target as Entity)?.TransformBy(transform);
        }

        public override object Clone()
        {
            var copy = (BlockReference)base.Clone();
            copy.attributes = new List<ObjectId>();
            return copy;
        }

        internal override object FilterValue(int code) => code == 2 ? Name : null;
    }

    /// <summary>A flat three- or four-cornered face in space (3DFACE).</summary>
    [DxfName("3DFACE")]
    public class Face : Entity
    {
        private Point3d[] vertices = new Point3d[4];
        private bool[] edgeVisible = { true, true, true, true };

        public Face() { }

        public Face(Point3d pt0, Point3d pt1, Point3d pt2, bool e0vis, bool e1vis, bool e2vis, bool e3vis)
            : this(pt0, pt1, pt2, pt2, e0vis, e1vis, e2vis, e3vis) { }

        public Face(Point3d pt0, Point3d pt1, Point3d pt2, Point3d pt3, bool e0vis, bool e1vis, bool e2vis, bool e3vis)
        {
            vertices = new[] { pt0, pt1, pt2, pt3 };
            edgeVisible = new[] { e0vis, e1vis, e2vis, e3vis };
        }

        public Point3d GetVertexAt(short index)
        {
            if (index < 0 || index > 3) throw new Exception(ErrorStatus.InvalidIndex);
            return vertices[index];
        }

        private List<Segment> Edges() => Enumerable.Range(0, 4).Select(i => Segment.Straight(vertices[i], vertices[(i + 1) % 4], i, i + 1)).ToList();

        internal override Point3d? NearestPoint(Point3d p) => CurveGeometry.Nearest(Edges(), p);
        internal override IEnumerable<Point3d> ExtentPoints() => vertices;
        internal override IEnumerable<Segment> IntersectionSegments() => Edges();

        public override void TransformBy(Matrix3d transform)
        {
            for (int i = 0; i < 4; i++) vertices[i] = vertices[i].TransformBy(transform);
        }
    }

    /// <summary>A filled three- or four-cornered area (SOLID); the corners go 0, 1, 3, 2 around it.</summary>
    [DxfName("SOLID")]
    public class Solid : Entity
    {
        private Point3d[] points = new Point3d[4];

        public Solid() { }

        public Point3d GetPointAt(short index)
        {
            if (index < 0 || index > 3) throw new Exception(ErrorStatus.InvalidIndex);
            return points[index];
        }

        private List<Segment> Edges()
        {
            var ring = new[] { points[0], points[1], points[3], points[2] };
            return Enumerable.Range(0, 4).Select(i => Segment.Straight(ring[i], ring[(i + 1) % 4], i, i + 1)).ToList();
        }

        internal override Point3d? NearestPoint(Point3d p) => CurveGeometry.Nearest(Edges(), p);
        internal override IEnumerable<Point3d> ExtentPoints() => points;
        internal override IEnumerable<Segment> IntersectionSegments() => Edges();

        public override void TransformBy(Matrix3d transform)
        {
            for (int i = 0; i < 4; i++) points[i] = points[i].TransformBy(transform);
        }
    }
}
