namespace AreaPlanningCommands {
    public static class AreaPlanConstants {
        /// <summary>The plan types as RegulationDatabase.PlanType takes them: 1 is a general plan.</summary>
        public enum PlanTypeNumber {
            AreaPlan = 0,
            GeneralPlan = 1
        }
    }
}
