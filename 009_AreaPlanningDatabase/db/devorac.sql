-- The data source devorac that MILEREXApPublishPlanLegend names: the area-planning schema of
-- kaava.sql beside this file (.ci/run runs psql in the repository's root).
\i 009_AreaPlanningDatabase/db/kaava.sql
