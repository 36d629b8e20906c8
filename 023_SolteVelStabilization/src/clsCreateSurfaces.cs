using System;

namespace SolteVel.Stabilization
{
    /// <summary>
    /// One row of the surface-layer list: an index, plus a layer's name, object id and description.
    /// </summary>
    public class clsCreateSurfaces
    {
        /// <summary>
        /// The standard surfaces: each has its own mapping entry in the drawing and its own index
        /// for the surface builder. User-defined surfaces use 25000 and up.
        /// </summary>
        public enum SurfaceIndex
        {
            SURFACE_BEDROCK_GEOMODEL = 1,
            SURFACE_WATER_LEVEL = 2,
            SURFACE_GEOTECHNICAL_MODEL_LAYER_DIVIDER = 3,
            SURFACE_PEAT_BOTTOM = 4,
            SURFACE_LIMUS_BOTTOM = 5,
            SURFACE_CLAY_BOTTOM = 6,
            SURFACE_SILT_BOTTOM = 7,
            SURFACE_SAND_TOP = 8,
            SURFACE_GRAVEL_TOP = 9,
            SURFACE_MORAINE_TOP = 10,
            SURFACE_BEDROCK_TOP = 11,
            SURFACE_TOP_GROUNDWATER_LEVEL = 12,
            SURFACE_BOTTOM_GROUNDWATER_LEVEL = 13
        }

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

        /// <summary>
        /// Stores this row's layer and description under SURFACE_INDEX_LAYER_MAPPINGS\&lt;index&gt;,
        /// where the surface dialog reads them back, and has the surface builder make the surface
        /// of the index from the entities on the layer; its answer goes to the command line. A row
        /// without a layer is left alone.
        /// </summary>
        public void createSurfaces(clsTransaction tr, double maxDist)
        {
            if (!LayerId.IsValid)
            {
                return;
            }
            string sPath = clsConst.MILEREX_MODELING_GEO_SURFACE_SETTINGS_DICT + "\\" + Index.ToString();
            tr.writeSettingToDictionary(sPath, clsConst.HANDLE, LayerId.Handle.Value);
            tr.writeSettingToDictionary(sPath, clsConst.DESCRIPTION, LayerDescription ?? "");

            clsEvalLisp.geo_setparameters(maxDist);
            string sResult = clsEvalLisp.geo_getsurface(tr, Index, LayerName);
            if (!string.IsNullOrEmpty(sResult))
            {
                tr.WriteMessageLine(sResult);
            }
        }
     
    }
}
