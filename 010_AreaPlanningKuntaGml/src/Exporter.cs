using System.Collections.Generic;
using AreaPlanningDatabase;
using Autodesk.AutoCAD.DatabaseServices;

namespace AreaPlanningKuntaGml
{
    /// <summary>
    /// What the exports share: the mapping of regulation codes to the file's values and the plan
    /// to export, its info block, border and objects.
    /// </summary>
    public class Exporter
    {
        protected readonly bool _isGeneralPlan;
        internal readonly Mapping _mapping;

        public PlanDatabase Plan { get; } = new PlanDatabase();

        public Exporter(string mappingFileName, bool isGeneralPlan)
        {
            _isGeneralPlan = isGeneralPlan;
            _mapping = new Mapping(false, mappingFileName);
            Plan.regulationMenuFileName = isGeneralPlan ? "milerex_gp_regulations.mn6" : "milerex_ap_regulations.mn6";
        }

        /// <summary>
        /// Reads the mapping and the regulation menu file, finds the plan's info block and border
        /// (the only ones in the drawing when automatic, else picked) and selects the plan's objects
        /// inside the border. False without mapping or info block; a missing border is left for the
        /// caller to tell.
        /// </summary>
        public bool GetPlan(bool isAutomatic)
        {
            if (!_mapping.Read())
                return false;
            if (!Plan.ReadDescriptionsFromRegulationFile())
                return false;
            if (isAutomatic)
            {
                var infoId = DwgSelection.FindInfoBlock();
                if (infoId.IsNull || !Plan.SelectPlanInfo(infoId, _isGeneralPlan))
                    return false;
                Plan.planBorderId = DwgSelection.FindPlanBorder();
            }
            else if (!Plan.SelectPlanInfoBlock() || !Plan.SelectPlanBorder())
                return false;

            var excludedLayers = new List<string> { BlockAttributes.InfoBlockLayer, SpatialPlan.PlanBoundaryLayerName };
            Plan.SelectPlanObjects(isAutomatic ? null : "\nValitse kaavakohteet : ", Plan.planBorderId, "K0*", excludedLayers);
            Plan.CombineLineRegulationObjects();
            return true;
        }
    }
}
