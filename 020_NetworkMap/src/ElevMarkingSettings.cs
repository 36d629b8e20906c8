/*
 * Holds the sizes used to draw elevation markings. Base lengths come from a config row or from
 * built-in defaults and are multiplied by Scale, which defaults to 0.5. For example, the default
 * reference line length 30 gives 15.
 */
using System.Globalization;

namespace NetworkMap
{
    internal class ElevMarkingSettings
    {
        internal double Scale { get; set; }
        private double refLineLength = 30;

        private double markingLineLength = 20;

        private double textHeight = 2.5;

        private double elevTextOffset = 0.75;

        private double coverZTextOffset = 0.05;

        internal ElevMarkingSettings()
        {
            SetDefaults();
        }
        private void SetDefaults()
        {
            Scale = 0.5;
        }
        internal ElevMarkingSettings(string[] cfgRow)
        {
            SetDefaults();
            // Values are read by position. A value that fails to parse stops the reading there, so
            // earlier values stay parsed and later ones keep their defaults.
            if (cfgRow == null || cfgRow.Length == 0) return;
            try
            {
                refLineLength = double.Parse(cfgRow[0], CultureInfo.InvariantCulture);
                if (cfgRow.Length > 1) markingLineLength = double.Parse(cfgRow[1], CultureInfo.InvariantCulture);
                if (cfgRow.Length > 2) textHeight = double.Parse(cfgRow[2], CultureInfo.InvariantCulture);
                if (cfgRow.Length > 3) elevTextOffset = double.Parse(cfgRow[3], CultureInfo.InvariantCulture);
                if (cfgRow.Length > 4) coverZTextOffset = double.Parse(cfgRow[4], CultureInfo.InvariantCulture);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each getter multiplies when it is read, so changing Scale later changes every returned
        /// size.
        /// </summary>
        internal double RefLineLength
        { get { return Scale * refLineLength; } }

        internal double MarkingLineLength
        { get { return Scale * markingLineLength; } }

        internal double TextHeight
        { get { return Scale * textHeight;  } }

        internal double ElevTextOffset
        { get { return Scale * elevTextOffset; } }

        internal double CoverZTextOffset
        { get { return Scale * coverZTextOffset; } }
    }
}
