using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;

namespace StringLineEditor
{
    /// <summary>
    /// A horizontal alignment read from an InfraModel file: its geometry elements, drawn on a
    /// layer of its own named after it.
    /// </summary>
    internal class Alignment
    {
        private static readonly string layerPrefix = "Linja_";

        /// <summary>
        /// Matches the layers alignments are drawn on.
        /// </summary>
        internal static string LayerFilter
        {
            get { return layerPrefix + "*"; }
        }

        internal string Name { get; set; }
        internal string File { get; set; }
        internal string InfraCode { get; set; }
        internal List<AlignmentElement> Elements { get; } = new List<AlignmentElement>();

        /// <summary>
        /// Draws each element with its InfraModel data (name, switch attributes, the alignment's
        /// code); true when at least one was drawn.
        /// </summary>
        internal bool Draw(Transaction tr)
        {
            var layerId = Drawing.CreateLayer(layerPrefix + Name, tr, 7);
            int drawn = 0;
            foreach (var element in Elements)
            {
                var entId = element.Draw(tr, layerId);
                if (entId.IsNull)
                {
                    continue;
                }
                if (string.IsNullOrWhiteSpace(element.IMInfo.InfraCode) && InfraCode != null)
                {
                    element.IMInfo.InfraCode = InfraCode;
                }
                element.IMInfo.AttachTo(tr, entId);
                drawn++;
            }
            return drawn > 0;
        }
    }
}
