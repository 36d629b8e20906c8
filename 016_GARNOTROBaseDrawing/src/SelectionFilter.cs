using System.Collections.Generic;

namespace GARNOTRO.Base.Drawing
{
    /// <summary>
    /// What a selection takes: objects on one of the Layers (wildcards allowed) that carry extended
    /// data of one of the XdataAppNames; an empty list sets no condition.
    /// </summary>
    public class SelectionFilter
    {
        public List<string> Layers { get; } = new List<string>();

        public List<string> XdataAppNames { get; } = new List<string>();
    }
}
