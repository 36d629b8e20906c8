using System.Collections.Generic;

namespace NetworkMap
{
    /// <summary>
    /// Positie van een apparaat. Dit is het resultaat van een query.
    /// </summary>
    class Position
    {
        internal string X { get; set; }
        internal string Y { get; set; }
        internal string Angle { get; set; }

        /// <summary>
        /// Haal het resultaat op van een table query.
        /// </summary>
        /// <param name="queryResultRow">De query-resultaten, te beginnen met de eerste col names.</param>
        internal Position(List<string> queryResultRow)
        {
            // Column 0 is skipped; X, Y and angle are in columns 1 to 3 as text.
            X = queryResultRow[1];
            Y = queryResultRow[2];
            Angle = queryResultRow[3];
        }

        /// <summary>
        /// Positie zonder hoek. Het leidingknooppunt heeft geen Angle nodig.
        /// </summary>
        internal Position(string x, string y)
        {
            X = x;
            Y = y;
            // The angle is stored as the text "0.0" so the text-based angle of query results stays
            // the same form.
            Angle = "0.0";
        }
    }
}
