/*
 * Turns a positional list of "1"/"0" flag strings into drawing switches. With fewer than seven
 * entries every switch stays false and PipeTypesToDraw stays null. Entries 7 to 10 are optional,
 * and any value other than "1" means off.
 */
using System.Collections.Generic;

namespace NetworkMap
{
    internal class DrawOptions
    {
        internal bool PipeIdBoxes { get; set; }
        internal bool EqIdBoxes { get; set; }
        internal bool ElevMarkings { get; set; }
        internal bool Events { get; set; }
        internal bool PipeMarkings { get; set; }
        internal bool EqMarkings { get; set; }
        internal bool MKMMarkings { get; set; }
        internal bool OnlyEquipments { get; set; }
        internal bool OnlyEvents { get; set; }
        internal bool ReadOnly { get; set; }
        internal bool Draw3D { get; set; }
        internal bool DrawSolids { get; set; }
        internal List<string> PipeTypesToDraw { get; set; }
        internal DrawOptions(List<string> options, List<string> pipeTypesToDraw)
        {
            if (options.Count > 6)
            {
                PipeIdBoxes = options[0] == "1";
                EqIdBoxes = options[1] == "1";
                ElevMarkings = options[2] == "1";
                Events = options[3] == "1";
                PipeMarkings = options[4] == "1";
                EqMarkings = options[5] == "1";
                MKMMarkings = options[6] == "1";
                if (options.Count > 7) ReadOnly = options[7] == "1";
                if (options.Count > 8) OnlyEquipments = options[8] == "1";
                if (options.Count > 9) OnlyEvents = options[9] == "1";
                if (options.Count > 10)
                {
                    // Entry 10 has three states: "0" means 2D, "2" means 3D with solids, and any
                    // other value means 3D without solids.
                    Draw3D = options[10] == "0" ? false : true;
                    DrawSolids = options[10] == "2" ? true : false;
                }
                PipeTypesToDraw = pipeTypesToDraw;
            }
        }
    }
}
