/*
 * Holds one plan feature: a name and description fixed at construction, plus a position, points
 * and InfraModelInfo properties that are filled in afterwards. GenericAttributes flattens these
 * into name/value pairs.
 */
using System;
using System.Collections.Generic;
using Cyvovo.Core.Math;

namespace Cyvovo.Beldalio.ImportExport.InfraModel
{
    internal class PlanFeature
    {
        internal string Name { get; private set; }
        internal string Desc { get; private set; }
        internal Point3D? Position { get; set; }
        internal InfraModelInfo IMInfo { get; set; } = new InfraModelInfo();
        internal List<Point3D> Points { get; set; } = new List<Point3D>();

        internal PlanFeature(string name, string desc)
        {
            this.Name = name;
            this.Desc = desc;
        }

        internal List<Tuple<string, string>> GenericAttributes
        {
            get
            {
                var returnVal = new List<Tuple<string, string>>();
                returnVal.Add("Name", this.Name);
                returnVal.Add("Desc", this.Desc);
                // Two or more points make a line, and zero or one point is reported as a point.
                returnVal.Add("GeometryType", this.Points.Count > 1 ? "line" : "point");
                // The property list follows Name, Desc and GeometryType.
                returnVal.AddRange(this.IMInfo.AttributeList);
                return returnVal;
            }
        }
    }
}
