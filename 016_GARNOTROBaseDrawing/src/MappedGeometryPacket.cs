/*
 * Wraps an existing packet's geometry, render settings and extended data list, adding a mapping
 * string and a string dictionary of properties. The list object is shared with the source packet,
 * not copied.
 */
using System.Collections.Generic;
using GARNOTRO.Base.Drawing.Entity;

namespace GARNOTRO.Base.Drawing
{
    public class MappedGeometryPacket : GeometryPacket
    {
        /// <summary>
        /// Both stay null unless supplied.
        /// </summary>
        private string mapping = null;
        private Dictionary<string, string> properties = null;

        public MappedGeometryPacket(GeometryPacket gp, string mapping, Dictionary<string, string> properties) 
            : base(gp.Geometry, gp.RenderSettings, gp.Xdata)
        {
            this.mapping = mapping;
            this.properties = properties;
        }

        public string Mapping
        {
            get { return mapping; }
            set { mapping = value; }
        }

        public Dictionary<string, string> Properties
        {
            get { return properties; }
            set { properties = value; }
        }

    }
}
