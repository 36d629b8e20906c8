/*
 * Loads a drawing's stabilization settings through one clsTransaction, falling back to a built-in
 * default for every value that is missing or unparsable, and writes all of them back through the
 * same transaction in saveSettings. Heights and colours are read and written in the colour
 * dictionary, while the layer name format and manual-column option use the settings dictionary.
 */
using System.Drawing;
using System.Globalization;

namespace SolteVel.Stabilization
{
    /// <summary>
    /// The stabilization settings of a drawing. They are kept in the named objects dictionary: the
    /// layer name format and the manual-column option under MILEREX_MODELING_GEO_DICT\SETTINGS, the
    /// column colours and height limits under MILEREX_MODELING_GEO_DICT\COLORS. Colours are stored
    /// as HTML colour text ("Red", "#FF8000") and heights as invariant number text, because the
    /// dictionary writer stores strings, ints and longs only.
    /// </summary>
    public class clsSettings
    {
        /// <summary>
        /// Kept so that saveSettings writes through the same transaction that the constructor read
        /// from.
        /// </summary>
        private clsTransaction _tr;

        public double LowHeight { get; set; }
        public double MaxHeight { get; set; }
        public string LayerNameFormat { get; set; }
        public Color ColumnLayersColor { get; set; }
        public Color ColumnNegativeHeightColors { get; set; }
        public Color ColumnLowHeightColor { get; set; }
        public Color ColumnHighHeightColor { get; set; }
        public Color ColumnCrossingBorderColor { get; set; }
        public Color ColumnManuallyAddedColor { get; set; }
        public bool RemoveManuallyAddedColumnsWhenUpdating { get; set; }

        /// <summary>
        /// Reads the settings through the given transaction; a missing or unreadable value keeps
        /// its default. saveSettings writes through the same transaction, which the caller commits.
        /// </summary>
        public clsSettings(clsTransaction tr)
        {
            _tr = tr;

            // The heights default to 21 and 1 when the stored text is missing or is not an
            // invariant-culture number; "2,5", for example, fails to parse and gives the default.
            MaxHeight = readDouble(clsConst.COLUMN_MAX_HEIGHT, 21);
            LowHeight = readDouble(clsConst.COLUMN_LOW_HEIGHT, 1);
            ColumnLayersColor = readColor(clsConst.COLUMN_LAYER_COLOR, Color.White);
            // The negative-height default is HTML colour text held in a constant and parsed with
            // FromHtml.
            ColumnNegativeHeightColors = readColor(clsConst.COLUMN_NEGATIVE_HEIGHT_COLOR, ColorTranslator.FromHtml(clsConst.COLOR_NEGATIVE_COLUMNS));
            ColumnLowHeightColor = readColor(clsConst.COLUMN_LOW_HEIGHT_COLOR, Color.Yellow);
            ColumnHighHeightColor = readColor(clsConst.COLUMN_HIGH_HEIGHT_COLOR, Color.Magenta);
            ColumnCrossingBorderColor = readColor(clsConst.COLUMN_CROSSING_BORDER_COLOR, Color.Blue);
            ColumnManuallyAddedColor = readColor(clsConst.COLUMN_MANUALLY_ADDED_COLOR, Color.Green);

            // Only null falls back to the default pattern; an empty string that is read back is
            // kept as it is.
            LayerNameFormat = tr.readSettingFromDictionaryString(clsConst.MILEREX_MODELING_GEO_SETTINGS_DICT, clsConst.LAYER_NAME_FORMAT) ?? "MILEREX_<A>_<AreaCode>";
            // Only a stored 1 turns the option on; saveSettings writes either 1 or 0.
            RemoveManuallyAddedColumnsWhenUpdating = tr.readSettingFromDictionaryInt32(clsConst.MILEREX_MODELING_GEO_SETTINGS_DICT, clsConst.REMOVE_MANUAL_COLUMNS_WHEN_UPDATING) == 1;
        }

        public void saveSettings()
        {
            // The "R" format with the invariant culture keeps the exact double and a dot as the
            // decimal mark, so readDouble parses it back to the same value under any user locale.
            _tr.writeSettingToDictionary(clsConst.MILEREX_MODELING_GEO_COLOR_DICT, clsConst.COLUMN_MAX_HEIGHT, MaxHeight.ToString("R", CultureInfo.InvariantCulture));
            _tr.writeSettingToDictionary(clsConst.MILEREX_MODELING_GEO_COLOR_DICT, clsConst.COLUMN_LOW_HEIGHT, LowHeight.ToString("R", CultureInfo.InvariantCulture));
            // ToHtml gives a name for known colours and #RRGGBB otherwise, both of which FromHtml
            // in readColor accepts; the alpha channel is not kept.
            _tr.writeSettingToDictionary(clsConst.MILEREX_MODELING_GEO_COLOR_DICT, clsConst.COLUMN_LAYER_COLOR, ColorTranslator.ToHtml(ColumnLayersColor));
            _tr.writeSettingToDictionary(clsConst.MILEREX_MODELING_GEO_COLOR_DICT, clsConst.COLUMN_NEGATIVE_HEIGHT_COLOR, ColorTranslator.ToHtml(ColumnNegativeHeightColors));
            _tr.writeSettingToDictionary(clsConst.MILEREX_MODELING_GEO_COLOR_DICT, clsConst.COLUMN_LOW_HEIGHT_COLOR, ColorTranslator.ToHtml(ColumnLowHeightColor));
            _tr.writeSettingToDictionary(clsConst.MILEREX_MODELING_GEO_COLOR_DICT, clsConst.COLUMN_HIGH_HEIGHT_COLOR, ColorTranslator.ToHtml(ColumnHighHeightColor));
            _tr.writeSettingToDictionary(clsConst.MILEREX_MODELING_GEO_COLOR_DICT, clsConst.COLUMN_CROSSING_BORDER_COLOR, ColorTranslator.ToHtml(ColumnCrossingBorderColor));
            _tr.writeSettingToDictionary(clsConst.MILEREX_MODELING_GEO_COLOR_DICT, clsConst.COLUMN_MANUALLY_ADDED_COLOR, ColorTranslator.ToHtml(ColumnManuallyAddedColor));

            _tr.writeSettingToDictionary(clsConst.MILEREX_MODELING_GEO_SETTINGS_DICT, clsConst.LAYER_NAME_FORMAT, LayerNameFormat ?? "");
            // The bool is stored as an int, because the dictionary writer has no bool form.
            _tr.writeSettingToDictionary(clsConst.MILEREX_MODELING_GEO_SETTINGS_DICT, clsConst.REMOVE_MANUAL_COLUMNS_WHEN_UPDATING, RemoveManuallyAddedColumnsWhenUpdating ? 1 : 0);
        }

        private double readDouble(string key, double defaultValue)
        {
            double value;
            // Both heights are read from the colour dictionary, matching where saveSettings writes
            // them.
            string s = _tr.readSettingFromDictionaryString(clsConst.MILEREX_MODELING_GEO_COLOR_DICT, key);
            if (s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                return value;
            }
            return defaultValue;
        }

        private Color readColor(string key, Color defaultValue)
        {
            string s = _tr.readSettingFromDictionaryString(clsConst.MILEREX_MODELING_GEO_COLOR_DICT, key);
            // Null or empty text returns the default without trying to parse it.
            if (string.IsNullOrEmpty(s))
            {
                return defaultValue;
            }
            try
            {
                return ColorTranslator.FromHtml(s);
            }
            catch (System.Exception)
            {
                // FromHtml throws on text it cannot parse; catching it here means one bad entry
                // gives its default instead of stopping the constructor.
                return defaultValue;
            }
        }
    }
}
