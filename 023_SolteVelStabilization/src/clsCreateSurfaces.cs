using System;

namespace SolteVel.Stabilization
{
    /// <summary>
    /// One row of the surface-layer list: an index, plus a layer's name, object id and description.
    /// </summary>
    public class clsCreateSurfaces
    {
        /// <summary>
        /// A short value, not an int, so it must fit in -32768 to 32767.
        /// </summary>
        public short Index
        {
            get;
            set;
        }
        public string LayerName
        {
            get;
            set;
        }
        public Autodesk.AutoCAD.DatabaseServices.ObjectId LayerId
        {
            get;
            set;
        }
        public string LayerDescription
        {
            get;
            set;
        }
        public clsCreateSurfaces(short index, string layerName, Autodesk.AutoCAD.DatabaseServices.ObjectId layerId, string layerDescription)
        {
            Index = index;
            LayerName = layerName;
            LayerId = layerId;
            LayerDescription = layerDescription;
        }
     
    }
}
