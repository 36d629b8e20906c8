using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;

namespace StringLineEditor
{
    /// <summary>
    /// A geometry element of an alignment: a line, a circular curve or a transition spiral, with
    /// its InfraModel data. In the drawing it is a LINE, an ARC or an LWPOLYLINE.
    /// </summary>
    internal class AlignmentElement
    {
        internal enum GeometryType
        {
            Unknown,
            Clothoid,
            BiquadraticParabola
        }

        private enum ElementKind
        {
            Line,
            Curve,
            Spiral
        }

        // Two elements whose ends lie this close are the same element.
        private static readonly double tolerance = 0.001;

        // A spiral is drawn as this many straight pieces.
        private static readonly int spiralSegments = 16;

        private readonly ElementKind kind;
        private readonly Point2d start;
        private readonly Point2d end;
        private readonly Point2d center;
        private readonly double radius;
        private readonly bool clockwise;
        private readonly Point2d pi;
        private readonly GeometryType spiralType;

        internal InfraModelInfo IMInfo { get; } = new InfraModelInfo();

        /// <summary>
        /// The element's name, kept with its InfraModel data.
        /// </summary>
        internal string Name
        {
            get { return IMInfo.Name; }
            set { IMInfo.Name = value ?? string.Empty; }
        }

        internal AlignmentElement(Point2d start, Point2d end)
        {
            kind = ElementKind.Line;
            this.start = start;
            this.end = end;
        }

        internal AlignmentElement(Point2d start, Point2d end, Point2d? center, double radius, bool clockwise)
        {
            kind = ElementKind.Curve;
            this.start = start;
            this.end = end;
            this.center = center.Value;
            this.radius = radius;
            this.clockwise = clockwise;
        }

        internal AlignmentElement(Point2d start, Point2d end, Point2d pi, GeometryType spiralType)
        {
            kind = ElementKind.Spiral;
            this.start = start;
            this.end = end;
            this.pi = pi;
            this.spiralType = spiralType;
        }

        /// <summary>
        /// Reads a drawn element (LINE, ARC or LWPOLYLINE) and its InfraModel data.
        /// </summary>
        internal AlignmentElement(Entity entity)
        {
            if (entity is Arc arc)
            {
                kind = ElementKind.Curve;
                start = arc.StartPoint.AsPoint2d();
                end = arc.EndPoint.AsPoint2d();
                center = arc.Center.AsPoint2d();
                radius = arc.Radius;
            }
            else if (entity is Polyline pline && pline.NumberOfVertices > 1)
            {
                kind = ElementKind.Spiral;
                start = pline.GetPoint2dAt(0);
                end = pline.GetPoint2dAt(pline.NumberOfVertices - 1);
            }
            else if (entity is Line line)
            {
                kind = ElementKind.Line;
                start = line.StartPoint.AsPoint2d();
                end = line.EndPoint.AsPoint2d();
            }
            IMInfo.SetFromEntity(entity);
        }

        /// <summary>
        /// The same kind of element with the same ends, in either direction (an arc is always
        /// drawn counter-clockwise).
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as AlignmentElement;
            if (other == null || other.kind != kind)
            {
                return false;
            }
            return (Near(start, other.start) && Near(end, other.end)) || (Near(start, other.end) && Near(end, other.start));
        }

        public override int GetHashCode()
        {
            return kind.GetHashCode();
        }

        private static bool Near(Point2d a, Point2d b)
        {
            return (a - b).Length <= tolerance;
        }

        /// <summary>
        /// Draws the element on the layer. A spiral is drawn through points of the curve that
        /// leaves the start towards the PI and meets the end from its direction.
        /// </summary>
        internal ObjectId Draw(Transaction tr, ObjectId layerId)
        {
            Entity ent;
            if (kind == ElementKind.Curve)
            {
                double startAngle = (start - center).Angle;
                double endAngle = (end - center).Angle;
                ent = clockwise
                    ? new Arc(center.AsPoint3d(), radius, endAngle, startAngle)
                    : new Arc(center.AsPoint3d(), radius, startAngle, endAngle);
            }
            else if (kind == ElementKind.Spiral)
            {
                var pline = new Polyline(spiralSegments + 1);
                for (int i = 0; i <= spiralSegments; i++)
                {
                    double t = (double)i / spiralSegments;
                    var pt = new Point2d(
                        (1 - t) * (1 - t) * start.X + 2 * t * (1 - t) * pi.X + t * t * end.X,
                        (1 - t) * (1 - t) * start.Y + 2 * t * (1 - t) * pi.Y + t * t * end.Y);
                    pline.AddVertexAt(i, pt, 0, 0, 0);
                }
                ent = pline;
            }
            else
            {
                ent = new Line(start.AsPoint3d(), end.AsPoint3d());
            }
            ent.SetDatabaseDefaults();
            return Drawing.AddToModelSpace(tr, layerId, ent);
        }

        /// <summary>
        /// Edits the switch data of the first picked element once and writes it, each element with
        /// its own joint number, to every picked element.
        /// </summary>
        internal static void EditSwitchAttributes(List<Tuple<string, ObjectId>> jointsAndIds)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null || jointsAndIds.Count == 0)
            {
                return;
            }
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                var first = tr.GetObject(jointsAndIds[0].Item2, OpenMode.ForRead) as Entity;
                var info = new InfraModelInfo(InfraModelInfo.InfraModelType.Switch);
                if (InfraModelInfo.HasInfo(first, InfraModelInfo.InfraModelType.Switch))
                {
                    info.SetFromEntity(first);
                }
                if (!info.EditSwitch(false))
                {
                    Drawing.WriteLine("Vaihdetta ei muutettu.");
                    return;
                }
                int n = 0;
                foreach (var jointAndId in jointsAndIds)
                {
                    var elementInfo = new InfraModelInfo(InfraModelInfo.InfraModelType.Switch, info.Name);
                    elementInfo.InfraCode = info.InfraCode;
                    elementInfo.SetAttributesFrom(info);
                    elementInfo.Attributes["switchJoint"] = jointAndId.Item1;
                    if (elementInfo.AttachTo(tr, jointAndId.Item2))
                    {
                        n++;
                    }
                }
                tr.Commit();
                Drawing.WriteLine("Päivitettiin vaihteen " + n.ToString() + " liitoselementtiä.");
            }
        }
    }
}
