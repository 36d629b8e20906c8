-- Area-planning database (009): plan info, saved plan designs (NPAP*), published plans (NPAP*P),
-- published base maps (NPMJ*), the Oracle Spatial types they are written with (schema mdsys), the
-- geometry metadata and the UPDATE_GEOMETRY procedure. The tables belong to the role kaavoittaja,
-- who logs on with "User Id=kaavoittaja;Password=Kaava-2024;Data Source=localhost:5432/kaava".
DO $$ BEGIN CREATE ROLE kaavoittaja LOGIN PASSWORD 'Kaava-2024'; EXCEPTION WHEN duplicate_object THEN NULL; END $$;
GRANT CREATE ON SCHEMA public TO kaavoittaja;

CREATE SCHEMA mdsys;
GRANT USAGE ON SCHEMA mdsys TO PUBLIC;
CREATE TYPE mdsys.sdo_point_type AS (x numeric, y numeric, z numeric);
CREATE TYPE mdsys.sdo_geometry AS (sdo_gtype numeric, sdo_srid numeric, sdo_point mdsys.sdo_point_type,
  sdo_elem_info numeric[], sdo_ordinates numeric[]);
CREATE FUNCTION mdsys.sdo_point_type(x numeric, y numeric, z numeric) RETURNS mdsys.sdo_point_type
  AS $$ SELECT ROW(x, y, z)::mdsys.sdo_point_type $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION mdsys.sdo_elem_info_array(VARIADIC elements numeric[]) RETURNS numeric[]
  AS $$ SELECT elements $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION mdsys.sdo_ordinate_array(VARIADIC ordinates numeric[]) RETURNS numeric[]
  AS $$ SELECT ordinates $$ LANGUAGE sql IMMUTABLE;
CREATE FUNCTION mdsys.sdo_geometry(gtype numeric, srid numeric, point mdsys.sdo_point_type, elem_info numeric[], ordinates numeric[])
  RETURNS mdsys.sdo_geometry AS $$ SELECT ROW(gtype, srid, point, elem_info, ordinates)::mdsys.sdo_geometry $$ LANGUAGE sql IMMUTABLE;

SET ROLE kaavoittaja;

-- Oracle's USER_TABLES: the tables of the user logged on, named in capitals.
CREATE VIEW user_tables AS SELECT upper(tablename)::varchar AS table_name FROM pg_tables WHERE tableowner = current_user;

CREATE TABLE user_sdo_geom_metadata (table_name varchar(32), column_name varchar(32), srid integer);

-- Writes a geometry given as Oracle SQL text too long for one statement.
CREATE FUNCTION update_geometry(tablename varchar, keycolumnname varchar, keyvalue varchar, geomcolumnname varchar, geomtext text)
  RETURNS void AS $$
BEGIN
  EXECUTE format('UPDATE %s SET %s = %s WHERE %s = %L', tablename, geomcolumnname,
    regexp_replace(geomtext, '(SDO_\w+_ARRAY)\s*\(([^()]*)\)', '\1(VARIADIC ARRAY[\2])', 'gi'), keycolumnname, keyvalue);
END $$ LANGUAGE plpgsql;

CREATE SEQUENCE planid_seq;
CREATE SEQUENCE planidp_seq;

CREATE TABLE npapplan (planid bigint PRIMARY KEY, plancode varchar(40), planversion varchar(20), planname varchar(200),
  plandesc varchar(200), planlang varchar(10), planlang2 varchar(10), planarchivecode varchar(40), plancreator varchar(100),
  planapprover varchar(100), planproposed varchar(20), planapproved varchar(20), planconfirmed varchar(20),
  communenumber varchar(10), planphaseid varchar(10), plantypeid varchar(10), regcollectionid varchar(10),
  plantopresent varchar(20), planatpresent varchar(20), markingset varchar(100));

CREATE TABLE npapplanp (planid bigint PRIMARY KEY, plancode varchar(40), planversion varchar(20), planname varchar(200),
  plandesc varchar(200), planlang varchar(40), planlang2 varchar(40), planarchivecode varchar(40), plancreator varchar(100),
  planapprover varchar(100), planproposed varchar(20), planapproved varchar(20), planconfirmed varchar(20),
  communenumber varchar(10), planphase varchar(100), plantype varchar(100), regcollection varchar(200),
  plantopresent varchar(20), planatpresent varchar(20), markingset varchar(100), infoposition mdsys.sdo_point_type,
  planboundary mdsys.sdo_geometry);

-- Saved plan design: rows keyed by PLANID and a running number.
CREATE TABLE npapborder (planid bigint, borderid varchar(40), bordertype varchar(10), bordergeometry mdsys.sdo_geometry);
CREATE TABLE npapline (planid bigint, lineid varchar(40), reglibid integer, regcode varchar(40), linegeometry mdsys.sdo_geometry,
  linetext varchar(200), linetextsize numeric, linetextpt mdsys.sdo_point_type, linetextangle numeric);
CREATE TABLE npapusage (planid bigint, usageid varchar(40), reglibid integer, regcode varchar(40), usagetext varchar(200),
  usagetextsize numeric, usagept mdsys.sdo_point_type);
CREATE TABLE npapsymbol (planid bigint, symbolid varchar(40), reglibid integer, regcode varchar(40), symbolangle numeric,
  symbolscale numeric, symboltext varchar(200), symbolpt mdsys.sdo_point_type);
CREATE TABLE npaptext (planid bigint, textid varchar(40), reglibid integer, regcode varchar(40), text varchar(400),
  textsize numeric, textpt mdsys.sdo_point_type, textangle numeric);

-- Published plan: rows keyed by PLANID and "<PLANID>_<running number>".
CREATE TABLE npapborderp (planid bigint, borderpid varchar(40), bordertype varchar(10), bordername varchar(100),
  bordergeometry mdsys.sdo_geometry);
CREATE TABLE npapboundaryp (planid bigint, boundarypid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  usagetext varchar(200), pggeometry mdsys.sdo_geometry);
CREATE TABLE npaplinep (planid bigint, linepid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  linegeometry mdsys.sdo_geometry);
CREATE TABLE npapcrossline (planid bigint, crosslineid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  linegeometry mdsys.sdo_geometry);
CREATE TABLE npaphatchp (planid bigint, hatchpid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  linegeometry mdsys.sdo_geometry);
CREATE TABLE npapdecoline (planid bigint, decolineid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  linegeometry mdsys.sdo_geometry);
CREATE TABLE npapsymbolline (planid bigint, symbollineid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  linegeometry mdsys.sdo_geometry);
CREATE TABLE npapglinep (planid bigint, glinepid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  linegeometry mdsys.sdo_geometry);
CREATE TABLE npapusagep (planid bigint, usagepid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  usagetext varchar(200), usagetextsize numeric, usagept mdsys.sdo_point_type);
CREATE TABLE npapsymbolp (planid bigint, symbolpid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  symbolangle numeric, symbolscale numeric, symboltext varchar(200), symbolpt mdsys.sdo_point_type);
CREATE TABLE npapsymbolpg (planid bigint, symbolpgid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  pggeometry mdsys.sdo_geometry);
CREATE TABLE npaphatchpg (planid bigint, hatchpgid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  pggeometry mdsys.sdo_geometry);
CREATE TABLE npapdecopg (planid bigint, decopgid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  pggeometry mdsys.sdo_geometry);
CREATE TABLE npaptextp (planid bigint, textpid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  text varchar(400), textsize numeric, textpt mdsys.sdo_point_type, textangle numeric, texthorjust varchar(20),
  textverjust varchar(20), textstyle varchar(60));
CREATE TABLE npaplegendp (planid bigint, legendpid varchar(40), reglibid integer, regcode varchar(40), regname varchar(400),
  geometry mdsys.sdo_geometry, text varchar(400), textsize numeric, textangle numeric, texthorjust varchar(20),
  textverjust varchar(20), textstyle varchar(60));
CREATE TABLE npaplegendtp (planid bigint, legendtpid varchar(40), reglibid integer, regcode varchar(40), rownr integer,
  text varchar(400), textsize numeric, textpt mdsys.sdo_point_type, textstyle varchar(60));

-- Published base maps: one row per drawing (BATCHID = its file name), its objects in the NPMJ
-- tables that MapPublishLayerMappings.swp names, keyed by BATCHID and "<BATCHID>_<running number>".
CREATE TABLE npmjmaps (batchid varchar(200) PRIMARY KEY, updated timestamp);
CREATE TABLE npmjline (batchid varchar(200), mapid varchar(220), geometry mdsys.sdo_geometry, luokka varchar(20),
  acadlayer varchar(60), acadinfo varchar(200));
CREATE TABLE npmjarea (batchid varchar(200), mapid varchar(220), geometry mdsys.sdo_geometry, luokka varchar(20),
  acadlayer varchar(60), acadinfo varchar(200));
CREATE TABLE npmjsymbol (batchid varchar(200), mapid varchar(220), geometry mdsys.sdo_geometry, luokka varchar(20),
  acadlayer varchar(60), acadinfo varchar(200));
CREATE TABLE npmjtext (batchid varchar(200), mapid varchar(220), geometry mdsys.sdo_geometry, teksti varchar(400),
  textangle numeric, textsize numeric, texthorjust varchar(20), textverjust varchar(20), luokka varchar(20),
  acadlayer varchar(60), acadinfo varchar(200));

-- ETRS-TM35FIN for every geometry column.
INSERT INTO user_sdo_geom_metadata (table_name, column_name, srid)
  SELECT upper(table_name), upper(column_name), 3067 FROM information_schema.columns
  WHERE table_schema = 'public' AND udt_name IN ('sdo_geometry', 'sdo_point_type');
INSERT INTO user_sdo_geom_metadata VALUES ('NPMJMAPS', 'GEOMETRY', 3067);
RESET ROLE;

-- The publishing accounts the commands name: appub (MILEREXApPublishPlanLegend) and mappub
-- (-MILEREXApPublishMap), with the password the code gives them. Each works as the owner of the
-- tables, as an Oracle user in its own schema.
DO $$ BEGIN CREATE ROLE appub LOGIN PASSWORD '<password>' IN ROLE kaavoittaja; EXCEPTION WHEN duplicate_object THEN NULL; END $$;
DO $$ BEGIN CREATE ROLE mappub LOGIN PASSWORD '<password>' IN ROLE kaavoittaja; EXCEPTION WHEN duplicate_object THEN NULL; END $$;
ALTER ROLE appub SET role TO kaavoittaja;
ALTER ROLE mappub SET role TO kaavoittaja;
