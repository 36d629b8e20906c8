/*
 * Defines string constants shared by the AutoCAD event handlers and the UI: xdata and hashtable
 * keys that link drawing entities to area rows, named-object dictionary paths, colour and settings
 * keys, IM_ export labels and pattern names, and the stabilization pattern enum. Because they are
 * const, their values are compiled into each code site that uses them.
 */
namespace SolteVel.Stabilization
{
    /// **************************
    /// Globally available constansts used in both VNET application for AUTOCAD and
    /// It's UI part.
    /// ***************************
    public class clsConst
    {
        // General
        public const string DIRTY = "DIRTY";
        /// <summary>
        /// This key in an area polyline's xdata holds the handle that the selection handler passes
        /// to the control to find the row.
        /// </summary>
        public const string HANDLE = "HANDLE";

        // Hashtable keys.
        public const string HANDLE_AREACODE_MTEXT = "HANDLE_AREACODE";

        /// <summary>
        /// Stored on direction lines, area-code MText and circles. It holds the handle of the
        /// owning area polyline, and the modify, erase and selection handlers resolve their row or
        /// owner through it.
        /// </summary>
        public const string HANDLE_OWNER = "HANDLE_OWNER";
    
        /// <summary>
        /// Set to "" in the owner polyline's xdata when its direction Line is erased.
        /// </summary>
        public const string HANDLEDIR = "HANDLE_DIRECTION";
        public const string COLUMNCOUNT = "COLUMN_COUNT";
        public const string VISIBLE = "VISIBLE";
        public const string SHOW3D = "SHOW3D";
        public const string AREACODE = "AREACODE";
        public const string HANDLETOPLAYER = "HANDLETOPLAYER";
        public const string HANDLEBOTTOMLAYER = "HANDLEBOTTOMLAYER";
        public const string PATTERN = "PATTERN";
        public const string MANUALLY_ADDED = "MANUALLY_ADDED";
        // Column
        public const string COLUMN_COLUMN_INDEX = "COLUMN_COLUMN_INDEX";
        public const string COLUMN_ROW_INDEX = "COLUMN_ROW_INDEX";
        public const string COLUMN_CURRENT_INDEX = "COLUMN_CURRENT_INDEX";
        public const string COLUMN_ERROR = "COLUMN_ERROR";
        public const string COLUMN_HEIGHT = "COLUMN_HEIGHT";
        public const string COLUMN_TOP_Z = "COLUMN_TOP_Z";
        public const string COLUMN_BOTTOM_Z = "COLUMN_BOTTOM_Z";
        public const string DIAMETER_FLOAT = "DIAMETER_FLOAT";
        public const string SHEARSTRENGTH_FLOAT = "SHEARSTRENGTH_FLOAT";
        public const string ADJUSTHEIGHT_BTM_FLOAT = "ADJUSTHEIGHT_BTM_FLOAT";
        public const string ADJUSTHEIGHT_TOP_FLOAT = "ADJUSTHEIGHT_TOP_FLOAT";
        public const string A_FLOAT = "A_FLOAT";
        public const string B_FLOAT = "B_FLOAT";
        public const string C_FLOAT = "C_FLOAT";
        public const string D_FLOAT = "D_FLOAT";
        /// <summary>
        /// Nested dictionary path with levels separated by a backslash. clsCreateSurfaces appends
        /// another backslash and the surface index to get one entry per surface.
        /// </summary>
        public const string MILEREX_MODELING_GEO_SURFACE_SETTINGS_DICT = "MILEREX_MODELING_GEO_DICT\\SURFACE_INDEX_LAYER_MAPPINGS";
        public const string DESCRIPTION = "DESCRIPTION";

        // Dictionaries
        // For the settings, NOD Dictionaries "MILEREX_SOUNDINGS_GEO_SETTINGS_DICT", "MILEREX_MODELING_GEO_COLOR_DICT" and "MILEREX_MODELING_GEO_SURFACE_SETTINGS_DICT" are used too.
        public const string MILEREX_MODELING_GEO_SETTINGS_DICT = "MILEREX_MODELING_GEO_DICT\\SETTINGS";
        public const string MILEREX_MODELING_GEO_COLOR_DICT = "MILEREX_MODELING_GEO_DICT\\COLORS";

        // For the color dictionary
        // Default value for Compression layer color.
        public const string COLOR_NEGATIVE_COLUMNS = "Red";
        /// <summary>
        /// This key and those below it through COLUMN_LOW_HEIGHT are keys inside the colour
        /// dictionary, not values.
        /// </summary>
        public const string COLUMN_LAYER_COLOR = "COLUMN_LAYER_COLOR";
        public const string COLUMN_NEGATIVE_HEIGHT_COLOR = "COLUMN_NEGATIVE_HEIGHT_COLOR";
        public const string COLUMN_CROSSING_BORDER_COLOR = "COLUMN_CROSSING_BORDER_COLOR";
        public const string COLUMN_LOW_HEIGHT_COLOR = "COLUMN_LOW_HEIGHT_COLOR";
        public const string COLUMN_HIGH_HEIGHT_COLOR = "COLUMN_HIGH_HEIGHT_COLOR";
        public const string COLUMN_MANUALLY_ADDED_COLOR = "COLUMN_MANUALLY_ADDED_COLOR";
        public const string COLUMN_MAX_HEIGHT = "COLUMN_MAX_HEIGHT";
        public const string COLUMN_LOW_HEIGHT = "COLUMN_LOW_HEIGHT";
        // Settigs keys
        public const string LAYER_NAME_FORMAT = "LAYER_NAME_FORMAT";

        /// <summary>
        /// Settings key with the same value as its name.
        /// </summary>
        public const string REMOVE_MANUAL_COLUMNS_WHEN_UPDATING = "REMOVE_MANUAL_COLUMNS_WHEN_UPDATING";

        // *********** Intellimap **********************
        public const string IM_APPLICATION_NAME = "AS Soundings";
        public const string IM_APPLICATION_MANUFACTURER = "Northwind Software Ltd";
        public const string IM_APPLICATION_VERSION = "20";
        public const string IM_APPLICATION_MANUFACTURER_URL = "https://www.northwind-software.example/";
        public const string IM_FEATURE_NAME = "Soundings/Stabilization";
        public const string IM_SURFACES_ELEMENT_NAME = "Stabilization surfaces";
        /// <summary>
        /// These labels are written with the same spelling and case as given here.
        /// </summary>
        public const string IM_LABEL_VISIBLE = "Visible";
        public const string IM_LABEL_SHOW3D = "Show3D";
        public const string IM_LABEL_PATTERN = "Pattern";
        public const string IM_LABEL_DIRECTION = "Direction";
        public const string IM_LABEL_AREACODELOCATION = "AreaCodeLocation";
        public const string IM_LABEL_ADJUSTHEIGHT_TOP = "AdjustHeightTop";
        public const string IM_LABEL_ADJUSTHEIGHT_BOTTOM = "AdjustHeightBottom";
        public const string IM_LABEL_A = "A";
        public const string IM_LABEL_B = "B";
        public const string IM_LABEL_C = "C";
        public const string IM_LABEL_D = "D";
        public const string IM_LABEL_MANUALLY_ADDED = "ManuallyAdded";
        /// <summary>
        /// Lowercase pattern names. The class defines no mapping between these strings and the enum
        /// below.
        /// </summary>
        public const string IM_PATTERN_SQUARE = "square";
        public const string IM_PATTERN_RECTANGLE = "rectangle";
        public const string IM_PATTERN_TRIANGLE = "triangle";
        public const string IM_PATTERN_TRIANGLEISOSCELES = "triangleisosceles";
        public const string IM_PATTERN_LAMELLA = "lamella";
        public const string IM_PATTERN_STENCIL = "stencil";

        /// <summary>
        /// Numbering starts at 1, so 0 is not a named pattern, and kNotSelected (7) marks the case
        /// where no pattern is chosen.
        /// </summary>
        public enum eStablizationPattern
        {
            kSquare = 1, 
            kRectangle = 2,
            kTriangle = 3,
            kTriangleIsoSceles = 4,
            kLamella = 5,
            kStencil = 6,
            kNotSelected = 7
    

        }


    }
	
  
}
