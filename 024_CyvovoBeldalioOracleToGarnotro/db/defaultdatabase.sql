-- The database of 024 Cyvovo.Beldalio.OracleToGarnotro on PostgreSQL, for the Oracle stand-in
-- (stubs/Oracle): .ci/run loads it into the database defaultdatabase, which 024's default Data
-- Source "defaultDataBase" names. It holds what the library reads and writes:
-- - Oracle Spatial as the library uses it: MDSYS.SDO_GEOMETRY and its constructors, the method
--   get_gtype (the stand-in turns g.get_gtype() into get_gtype(g)), SDO_FILTER, SDO_AGGR_MBR,
--   SDO_CS.TRANSFORM and SDO_GEOM.SDO_ARC_DENSIFY, the last two handing on to PostGIS;
-- - the functions of the map database: get_2dcharmbr, CODE_DESCR, GET_GEOM_IN_OFFICIAL_CS,
--   GET_TRANSFORM_GEOM and the procedure checkdepth;
-- - the users npmap (base map, KRYSP and Lupapiste data) and npap (area plans), each with its
--   location table, BOUNDS, coordinatesystems and the helper views V_LOCATION_COORDS and
--   V_LOCATION_ELEMINFOS (for KRYSP and Lupapiste, their twins), with a little made-up data.
CREATE EXTENSION IF NOT EXISTS postgis;
DO $$ BEGIN CREATE ROLE npmap LOGIN PASSWORD 'npmap'; EXCEPTION WHEN duplicate_object THEN NULL; END $$;
DO $$ BEGIN CREATE ROLE npap LOGIN PASSWORD 'npap'; EXCEPTION WHEN duplicate_object THEN NULL; END $$;

CREATE SCHEMA mdsys;
CREATE SCHEMA sdo_cs;
CREATE SCHEMA sdo_geom;
GRANT USAGE ON SCHEMA mdsys, sdo_cs, sdo_geom TO PUBLIC;

CREATE TYPE mdsys.sdo_point_type AS (x numeric, y numeric, z numeric);
-- SDO_GTYPE is DLTT: D the dimensions, TT the type (1 point, 2 line, 3 polygon). SDO_ELEM_INFO
-- holds triples (first ordinate, element type, interpretation): 1 straight, 2 arcs through three
-- points, 3 a rectangle by two corners; element type 4 (1005, 2005) is a compound of the next
-- interpretation-many triples.
CREATE TYPE mdsys.sdo_geometry AS (sdo_gtype integer, sdo_srid integer, sdo_point mdsys.sdo_point_type,
  sdo_elem_info integer[], sdo_ordinates numeric[]);

CREATE FUNCTION mdsys.sdo_point_type(x numeric, y numeric, z numeric) RETURNS mdsys.sdo_point_type
  LANGUAGE sql IMMUTABLE AS $$ SELECT ROW(x, y, z)::mdsys.sdo_point_type $$;
CREATE FUNCTION mdsys.sdo_elem_info_array(VARIADIC a integer[]) RETURNS integer[] LANGUAGE sql IMMUTABLE AS $$ SELECT a $$;
CREATE FUNCTION mdsys.sdo_ordinate_array(VARIADIC a numeric[]) RETURNS numeric[] LANGUAGE sql IMMUTABLE AS $$ SELECT a $$;
CREATE FUNCTION mdsys.sdo_geometry(gtype integer, srid integer, point mdsys.sdo_point_type, elem_info integer[], ordinates numeric[])
  RETURNS mdsys.sdo_geometry LANGUAGE sql IMMUTABLE AS $$ SELECT ROW(gtype, srid, point, elem_info, ordinates)::mdsys.sdo_geometry $$;

CREATE FUNCTION get_gtype(g mdsys.sdo_geometry) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT (g).sdo_gtype % 100 $$;

-- The stand-in's own helpers: dimensions, vertices (num from 1; z null in 2D) and element triples
-- of a geometry. The triples' first ordinate counts three ordinates a vertex, as the vertices have
-- X, Y and Z here whatever the dimensions.
CREATE FUNCTION mdsys.sdo_dims(g mdsys.sdo_geometry) RETURNS integer LANGUAGE sql IMMUTABLE AS $$ SELECT greatest((g).sdo_gtype / 1000, 2) $$;
CREATE FUNCTION mdsys.sdo_vertices(g mdsys.sdo_geometry) RETURNS TABLE(num integer, x numeric, y numeric, z numeric)
  LANGUAGE sql IMMUTABLE AS $$
  SELECT 1, (g).sdo_point.x, (g).sdo_point.y, (g).sdo_point.z WHERE NOT ((g).sdo_point IS NULL)
  UNION ALL
  SELECT v + 1, (g).sdo_ordinates[v * d + 1], (g).sdo_ordinates[v * d + 2], CASE WHEN d > 2 THEN (g).sdo_ordinates[v * d + 3] END
  FROM mdsys.sdo_dims(g) d, generate_series(0, coalesce(array_length((g).sdo_ordinates, 1), 0) / mdsys.sdo_dims(g) - 1) v
  WHERE (g).sdo_point IS NULL $$;
CREATE FUNCTION mdsys.sdo_elem_infos(g mdsys.sdo_geometry) RETURNS TABLE(num integer, ordinate_offset integer, element_type integer, interpretation integer)
  LANGUAGE sql IMMUTABLE AS $$
  SELECT k + 1, ((g).sdo_elem_info[3 * k + 1] - 1) / mdsys.sdo_dims(g) * 3 + 1, (g).sdo_elem_info[3 * k + 2], (g).sdo_elem_info[3 * k + 3]
  FROM generate_series(0, coalesce(array_length((g).sdo_elem_info, 1), 0) / 3 - 1) k $$;

-- The geometry as PostGIS's, arcs as circular strings.
CREATE FUNCTION mdsys.sdo_to_postgis(g mdsys.sdo_geometry) RETURNS geometry LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE
  d integer := mdsys.sdo_dims(g);
  e integer[] := (g).sdo_elem_info;
  n integer := coalesce(array_length(e, 1), 0) / 3;
  vertices integer := coalesce(array_length((g).sdo_ordinates, 1), 0) / mdsys.sdo_dims(g);
  parts text[] := '{}';
  segments text[];
  k integer := 1;
  j integer;
  last integer;
  curved boolean := false;
BEGIN
  IF g IS NULL THEN RETURN NULL; END IF;
  IF NOT ((g).sdo_point IS NULL) THEN
    RETURN ST_SetSRID(CASE WHEN d > 2 THEN ST_MakePoint((g).sdo_point.x, (g).sdo_point.y, coalesce((g).sdo_point.z, 0))
      ELSE ST_MakePoint((g).sdo_point.x, (g).sdo_point.y) END, coalesce((g).sdo_srid, 0));
  END IF;
  WHILE k <= n LOOP
    IF e[3 * k - 1] IN (4, 1005, 2005) THEN
      segments := '{}';
      FOR j IN k + 1 .. k + e[3 * k] LOOP
        last := CASE WHEN j < n THEN (e[3 * j + 1] - 1) / d ELSE vertices - 1 END;
        segments := segments || (CASE e[3 * j] WHEN 2 THEN 'CIRCULARSTRING(' ELSE '(' END
          || mdsys.sdo_points_wkt(g, (e[3 * j - 2] - 1) / d, last) || ')');
      END LOOP;
      parts := parts || ('COMPOUNDCURVE(' || array_to_string(segments, ',') || ')');
      curved := true;
      k := k + e[3 * k] + 1;
    ELSE
      last := CASE WHEN k < n THEN (e[3 * k + 1] - 1) / d - 1 ELSE vertices - 1 END;
      IF e[3 * k] = 3 THEN
        RETURN ST_MakeEnvelope((g).sdo_ordinates[1], (g).sdo_ordinates[2], (g).sdo_ordinates[d + 1], (g).sdo_ordinates[d + 2], coalesce((g).sdo_srid, 0));
      END IF;
      parts := parts || (CASE e[3 * k] WHEN 2 THEN 'CIRCULARSTRING(' ELSE '(' END || mdsys.sdo_points_wkt(g, (e[3 * k - 2] - 1) / d, last) || ')');
      curved := curved OR e[3 * k] = 2;
      k := k + 1;
    END IF;
  END LOOP;
  RETURN ST_GeomFromText(CASE get_gtype(g)
    WHEN 1 THEN 'POINT' || parts[1]
    WHEN 2 THEN CASE WHEN parts[1] LIKE '(%' THEN 'LINESTRING' || parts[1] ELSE parts[1] END
    WHEN 3 THEN CASE WHEN curved THEN 'CURVEPOLYGON(' ELSE 'POLYGON(' END || array_to_string(parts, ',') || ')'
    END, coalesce((g).sdo_srid, 0));
END $$;
CREATE FUNCTION mdsys.sdo_points_wkt(g mdsys.sdo_geometry, first integer, last integer) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT string_agg(concat_ws(' ', x, y, z), ',' ORDER BY num) FROM mdsys.sdo_vertices(g) WHERE num - 1 BETWEEN first AND last $$;

-- A PostGIS point, line or polygon as an SDO_GEOMETRY of d dimensions.
CREATE FUNCTION mdsys.sdo_from_postgis(p geometry, d integer) RETURNS mdsys.sdo_geometry LANGUAGE plpgsql IMMUTABLE AS $$
DECLARE
  kind text := GeometryType(p);
  elem integer[] := '{}';
  ords numeric[];
BEGIN
  IF p IS NULL THEN RETURN NULL; END IF;
  IF kind = 'POINT' THEN
    RETURN mdsys.sdo_geometry(d * 1000 + 1, nullif(ST_SRID(p), 0),
      mdsys.sdo_point_type(ST_X(p)::numeric, ST_Y(p)::numeric, CASE WHEN d > 2 THEN coalesce(ST_Z(p), 0)::numeric END), NULL, NULL);
  END IF;
  IF kind NOT IN ('LINESTRING', 'POLYGON') THEN
    RAISE EXCEPTION 'SDO_GEOMETRY of a % is not made here', kind;
  END IF;
  SELECT array_agg(c ORDER BY path, i) INTO ords FROM (SELECT dp.path, u.c, u.i FROM ST_DumpPoints(p) dp,
    unnest(CASE WHEN d > 2 THEN ARRAY[ST_X(dp.geom), ST_Y(dp.geom), coalesce(ST_Z(dp.geom), 0)] ELSE ARRAY[ST_X(dp.geom), ST_Y(dp.geom)] END)
    WITH ORDINALITY u(c, i)) o;
  IF kind = 'LINESTRING' THEN
    elem := ARRAY[1, 2, 1];
  ELSE
    -- One triple a ring: the exterior 1003, the holes 2003.
    SELECT array_agg(t ORDER BY ring, i) INTO elem FROM (SELECT ring, u.t, u.i FROM (SELECT dp.path[1] AS ring,
      min(rn) AS first FROM (SELECT path, row_number() OVER (ORDER BY path) AS rn FROM ST_DumpPoints(p)) dp GROUP BY dp.path[1]) r,
      unnest(ARRAY[(first - 1) * d + 1, CASE WHEN ring = 1 THEN 1003 ELSE 2003 END, 1]::integer[]) WITH ORDINALITY u(t, i)) x;
  END IF;
  RETURN mdsys.sdo_geometry(d * 1000 + CASE kind WHEN 'LINESTRING' THEN 2 ELSE 3 END, nullif(ST_SRID(p), 0), NULL, elem, ords);
END $$;

CREATE FUNCTION sdo_cs.transform(g mdsys.sdo_geometry, srid numeric) RETURNS mdsys.sdo_geometry LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN g IS NULL OR (g).sdo_srid = srid THEN g
    ELSE mdsys.sdo_from_postgis(ST_Transform(mdsys.sdo_to_postgis(g), srid::integer), mdsys.sdo_dims(g)) END $$;

-- Arcs as straight segments that stray at most arc_tolerance (unit m, cm or mm; default m) from
-- them. A geometry without arcs comes back as it is.
CREATE FUNCTION sdo_geom.sdo_arc_densify(g mdsys.sdo_geometry, tolerance numeric, params text) RETURNS mdsys.sdo_geometry
  LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM mdsys.sdo_elem_infos(g) WHERE interpretation = 2 AND element_type NOT IN (4, 1005, 2005)) THEN g
    ELSE mdsys.sdo_from_postgis(ST_CurveToLine(mdsys.sdo_to_postgis(g),
      coalesce(substring(params FROM 'arc_tolerance=([0-9.]+)')::float8, tolerance::float8)
        * CASE substring(params FROM 'unit=(\w+)') WHEN 'cm' THEN 0.01 WHEN 'mm' THEN 0.001 ELSE 1 END, 1, 0), mdsys.sdo_dims(g)) END $$;

-- The primary filter: 'TRUE' when the bounding boxes of the geometry and the window meet, the
-- window taken to the geometry's coordinate system.
CREATE FUNCTION sdo_filter(g mdsys.sdo_geometry, w mdsys.sdo_geometry, params text) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN ST_SetSRID(mdsys.sdo_to_postgis(g), 0) && ST_SetSRID(mdsys.sdo_to_postgis(
    CASE WHEN (w).sdo_srid IS NULL OR (g).sdo_srid IS NULL THEN w ELSE sdo_cs.transform(w, (g).sdo_srid) END), 0)
    THEN 'TRUE' ELSE 'FALSE' END $$;

-- The rectangle (1003, interpretation 3) that bounds all the geometries.
CREATE FUNCTION mdsys.sdo_mbr_add(mbr mdsys.sdo_geometry, g mdsys.sdo_geometry) RETURNS mdsys.sdo_geometry LANGUAGE sql IMMUTABLE AS $$
  SELECT CASE WHEN g IS NULL THEN mbr ELSE mdsys.sdo_geometry(2003, (g).sdo_srid, NULL, ARRAY[1, 1003, 3],
    ARRAY[least(ST_XMin(b)::numeric, (mbr).sdo_ordinates[1]), least(ST_YMin(b)::numeric, (mbr).sdo_ordinates[2]),
      greatest(ST_XMax(b)::numeric, (mbr).sdo_ordinates[3]), greatest(ST_YMax(b)::numeric, (mbr).sdo_ordinates[4])]) END
  FROM box2d(mdsys.sdo_to_postgis(g)) b $$;
CREATE AGGREGATE mdsys.sdo_aggr_mbr(mdsys.sdo_geometry) (SFUNC = mdsys.sdo_mbr_add, STYPE = mdsys.sdo_geometry);

-- "minx,miny,maxx,maxy" of the geometry, as a BoundingBox prints it.
CREATE FUNCTION get_2dcharmbr(g mdsys.sdo_geometry, dimensions numeric) RETURNS text LANGUAGE sql IMMUTABLE AS $$
  SELECT concat_ws(',', ST_XMin(b), ST_YMin(b), ST_XMax(b), ST_YMax(b)) FROM box2d(mdsys.sdo_to_postgis(g)) b $$;

-- The geometry in the user's official coordinate system (the default of its coordinatesystems),
-- and in another one.
CREATE FUNCTION get_geom_in_official_cs(g mdsys.sdo_geometry) RETURNS mdsys.sdo_geometry LANGUAGE plpgsql STABLE AS $$
BEGIN
  RETURN sdo_cs.transform(g, (SELECT srid FROM coordinatesystems ORDER BY isdefault DESC LIMIT 1));
END $$;
CREATE FUNCTION get_transform_geom(g mdsys.sdo_geometry, srid numeric) RETURNS mdsys.sdo_geometry LANGUAGE sql IMMUTABLE AS $$
  SELECT sdo_cs.transform(g, srid) $$;

-- The description of a code of a code group in a language (1 Finnish), from the user's codes.
CREATE FUNCTION code_descr(code_group numeric, language numeric, code text) RETURNS text LANGUAGE plpgsql STABLE AS $$
BEGIN
  RETURN (SELECT description FROM code_descriptions c WHERE c.code_group = $1 AND c.language = $2 AND c.code = $3);
END $$;

-- The deepest SYVYYS of a sounding in <table>_MEASURE becomes its AL_SYVYYS in SO_ALLCOMMON.
CREATE PROCEDURE checkdepth(short_table text, project text, snr text) LANGUAGE plpgsql AS $$
BEGIN
  EXECUTE format('UPDATE so_allcommon SET al_syvyys = (SELECT max(syvyys) FROM %I WHERE projekti = $1 AND snr = $2) WHERE projekti = $1 AND snr = $2',
    lower(short_table) || '_measure') USING project, snr::numeric;
END $$;

-- A new location row written with ID 0 takes the next number of the sequence the trigger names.
CREATE FUNCTION location_id() RETURNS trigger LANGUAGE plpgsql AS $$
BEGIN
  IF NEW.id = 0 THEN NEW.id := nextval(TG_ARGV[0]::regclass); END IF;
  RETURN NEW;
END $$;

-- A user's BOUNDS and coordinatesystems, and the helper views of a location table: its vertices
-- and element triples in every coordinate system of the user, as the library's own read query
-- takes them there.
CREATE PROCEDURE pg_temp.user_tables(owner text) LANGUAGE plpgsql AS $$
BEGIN
  EXECUTE format('CREATE SCHEMA %I AUTHORIZATION %I', owner, owner);
  EXECUTE format('CREATE TABLE %I.bounds (id numeric, mapping varchar(200), box varchar(200))', owner);
  EXECUTE format('CREATE TABLE %I.coordinatesystems (epsg varchar(10), srid numeric, coordinateprecision varchar(10), heightprecision varchar(10), isdefault numeric)', owner);
  EXECUTE format($q$INSERT INTO %I.coordinatesystems VALUES ('3067', 3067, 'F4', 'F3', 1), ('3879', 3879, 'F4', 'F3', 0), ('3047', 3047, 'F4', 'F3', 0)$q$, owner);
END $$;
CREATE PROCEDURE pg_temp.location_views(owner text, suffix text, location text, id text, geom text) LANGUAGE plpgsql AS $$
DECLARE
  in_srid text := format('CASE WHEN (l.%1$I).sdo_srid = c.srid THEN l.%1$I ELSE sdo_cs.transform(sdo_geom.sdo_arc_densify(l.%1$I, 0.001, %2$L), c.srid) END',
    geom, 'arc_tolerance=5 unit=cm');
BEGIN
  EXECUTE format('CREATE VIEW %1$I.%2$I AS SELECT l.%3$I AS id, v.num, v.x, v.y, v.z, c.srid FROM %1$I.%4$I l CROSS JOIN %1$I.coordinatesystems c '
    'CROSS JOIN LATERAL mdsys.sdo_vertices(%5$s) v', owner, 'v_location_coords' || suffix, id, location, in_srid);
  EXECUTE format('CREATE VIEW %1$I.%2$I AS SELECT l.%3$I AS id, e.num, e.ordinate_offset, e.element_type, e.interpretation, c.srid FROM %1$I.%4$I l '
    'CROSS JOIN %1$I.coordinatesystems c CROSS JOIN LATERAL mdsys.sdo_elem_infos(%5$s) e', owner, 'v_location_eleminfos' || suffix, id, location, in_srid);
END $$;

CALL pg_temp.user_tables('npmap');
CALL pg_temp.user_tables('npap');

-- npmap: the base map. The two columns after TEXTDATA are written empty by the library.
SET search_path TO npmap, public, oracle;
CREATE SEQUENCE map_location_id START 100;
CREATE TABLE map_location (id numeric PRIMARY KEY, layer varchar(200), xdata varchar(4000), blockdata varchar(4000), textdata varchar(4000),
  data1 varchar(4000), data2 varchar(4000), geom mdsys.sdo_geometry, batchname varchar(200), mapping varchar(400), properties varchar(4000));
CREATE TRIGGER map_location_id BEFORE INSERT ON map_location FOR EACH ROW EXECUTE FUNCTION location_id('npmap.map_location_id');
INSERT INTO map_location VALUES
  (1, 'KAIVOT', 'TUNNUS¤K1#TYYPPI¤jätevesi', 'BlockName¤KAIVO#Rotation¤0.5', '', '', '',
    mdsys.sdo_geometry(3001, 3067, mdsys.sdo_point_type(385010, 6672010, 12.5), NULL, NULL), 'perus', 'kanta:Kaivo', 'tunnus¤K1#'),
  (2, 'NIMET', '', '', 'TextString¤Mannerheimintie#TextHeight¤2.5', '', '',
    mdsys.sdo_geometry(3001, 3067, mdsys.sdo_point_type(385020, 6672020, 0), NULL, NULL), 'perus', 'kanta:Nimi', ''),
  (3, 'RAJAT', 'TUNNUS¤R1', '', '', '', '',
    mdsys.sdo_geometry(3002, 3067, NULL, mdsys.sdo_elem_info_array(1,4,2, 1,2,1, 4,2,2),
      mdsys.sdo_ordinate_array(385000,6672000,0, 385010,6672000,0, 385015,6672005,0, 385020,6672000,0)), 'perus', 'kanta:Raja', ''),
  (4, 'ALUEET', 'TUNNUS¤A1', '', '', '', '',
    mdsys.sdo_geometry(3003, 3067, NULL, mdsys.sdo_elem_info_array(1,1003,1),
      mdsys.sdo_ordinate_array(385000,6672030,0, 385030,6672030,0, 385030,6672060,0, 385000,6672060,0, 385000,6672030,0)), 'muu', 'kanta:Alue/kanta:reuna', ''),
  (5, 'KAIVOT', 'TUNNUS¤K9', 'BlockName¤KAIVO', '', '', '',
    mdsys.sdo_geometry(3001, 3067, mdsys.sdo_point_type(390000, 6680000, 3), NULL, NULL), 'muu', 'kanta:Kaivo', 'tunnus¤K9#');
INSERT INTO bounds VALUES (1, 'kanta:Kaivo', '385010,6672010,390000,6680000');
CALL pg_temp.location_views('npmap', '', 'map_location', 'id', 'geom');

-- KRYSP services, net topology and addresses, in two dimensions.
CREATE TABLE v_krysp_mkpa (id numeric PRIMARY KEY, start_date date, name varchar(200), address varchar(200), class_code varchar(20),
  source_table varchar(40), geom mdsys.sdo_geometry);
INSERT INTO v_krysp_mkpa VALUES
  (11, DATE '2020-05-04', 'Kirjasto', 'Kirjastokatu 1', 'K1', 'SERVICE', mdsys.sdo_geometry(2001, 3067, mdsys.sdo_point_type(385012, 6672015, NULL), NULL, NULL)),
  (12, DATE '2021-01-10', 'Puisto', 'Puistotie 2', 'P2', 'PARK', mdsys.sdo_geometry(2002, 3067, NULL, mdsys.sdo_elem_info_array(1,2,1),
    mdsys.sdo_ordinate_array(385100,6672100, 385200,6672150)));
CREATE TABLE v_krysp_mkvt (rid numeric, rsect_id numeric, id numeric PRIMARY KEY, name1 varchar(200), name2 varchar(200), urban_area numeric, num_lanes numeric,
  mt_allowed numeric, mt_forbidden numeric, open_gate numeric, speed_limit numeric, bridge numeric, closed_connection numeric, traffic_light numeric,
  info varchar(400), level_crossing numeric, under_crossing numeric, pavement numeric, tunnel numeric, bus_stop numeric, mt_max_width numeric,
  mt_max_height numeric, mt_max_length numeric, mt_max_weight numeric, cmt_max_weight numeric, mt_axle_max_weight numeric, mt_bogie_max_weight numeric,
  width numeric, start_station numeric, end_station numeric, turn_regulation_elem_type numeric, turn_regulation_type numeric, type numeric,
  func_class numeric, link_type numeric, winter_maintainer varchar(100), pavement_maintainer varchar(100), structural_maintainer varchar(100),
  maintenance_class varchar(20), geom mdsys.sdo_geometry);
INSERT INTO v_krysp_mkvt (rid, rsect_id, id, name1, name2, num_lanes, speed_limit, geom) VALUES
  (1, 1, 21, 'Mannerheimintie', 'Mannerheimvägen', 2, 40, mdsys.sdo_geometry(2002, 3067, NULL, mdsys.sdo_elem_info_array(1,2,1),
    mdsys.sdo_ordinate_array(385000,6672000, 385050,6672010, 385100,6672000)));
CREATE TABLE rr_address (address_id numeric PRIMARY KEY, start_date date, municipality varchar(10), address varchar(200), nbr varchar(10), nbr_2 varchar(10),
  letter varchar(5), doorway varchar(5), apartment varchar(10), zipcode varchar(10), post_office varchar(100), map_object mdsys.sdo_geometry);
INSERT INTO rr_address VALUES (31, DATE '2019-03-01', '091', 'Kirjastokatu', '1', NULL, 'A', NULL, NULL, '00100', 'Helsinki',
  mdsys.sdo_geometry(2001, 3067, mdsys.sdo_point_type(385013, 6672016, NULL), NULL, NULL));
CALL pg_temp.location_views('npmap', '_kryspmkpa', 'v_krysp_mkpa', 'id', 'geom');
CALL pg_temp.location_views('npmap', '_kryspmkvt', 'v_krysp_mkvt', 'id', 'geom');
CALL pg_temp.location_views('npmap', '_kryspmkos', 'rr_address', 'address_id', 'map_object');

-- Lupapiste: street works projects, their conditions, attachments and linked permits.
CREATE TABLE pmv_project_yak (id numeric PRIMARY KEY, project_id numeric, project_nbr varchar(40), lupapiste_id varchar(40), type varchar(40),
  permit_type varchar(40), start_date date, end_date date, authority_name varchar(100), approved_date date, payer_id numeric, payer_name varchar(100),
  payer_code varchar(20), payer_street varchar(100), payer_zip_code varchar(10), payer_city varchar(100), payer_resp varchar(100),
  payer_resp_street varchar(100), payer_resp_zip_code varchar(10), payer_resp_city varchar(100), payer_resp_email varchar(100),
  payer_resp_phone varchar(40), customer_id numeric, customer_resp varchar(100), customer_resp_email varchar(100), customer_resp_phone varchar(40),
  customer_name varchar(100), customer_code varchar(20), customer_street varchar(100), customer_zip_code varchar(10), customer_city varchar(100),
  contractor_id numeric, contractor_resp varchar(100), contractor_resp_street varchar(100), contractor_resp_zip_code varchar(10),
  contractor_resp_city varchar(100), contractor_resp_email varchar(100), contractor_resp_phone varchar(40), contractor_name varchar(100),
  contractor_code varchar(20), contractor_street varchar(100), contractor_zip_code varchar(10), contractor_city varchar(100), status varchar(40),
  street varchar(100), additional_info varchar(400), paving_demanded varchar(5), plant_green_areas_demanded varchar(5), loper varchar(40), ldate date,
  geom mdsys.sdo_geometry);
INSERT INTO pmv_project_yak (id, project_id, project_nbr, lupapiste_id, type, start_date, street, status, geom) VALUES
  (41, 501, 'YAK-2024-1', 'LP-091-2024-00001', 'kaivu', DATE '2024-05-02', 'Kirjastokatu', 'hyväksytty',
    mdsys.sdo_geometry(2003, 3067, NULL, mdsys.sdo_elem_info_array(1,1003,1),
      mdsys.sdo_ordinate_array(385000,6672000, 385010,6672000, 385010,6672010, 385000,6672010, 385000,6672000))),
  (42, 502, 'YAK-2024-2', NULL, 'kaivu', DATE '2024-06-01', 'Puistotie', 'vireillä',
    mdsys.sdo_geometry(2001, 3067, mdsys.sdo_point_type(385100, 6672100, NULL), NULL, NULL));
CALL pg_temp.location_views('npmap', '_kryspyak', 'pmv_project_yak', 'id', 'geom');
CREATE TABLE code_descriptions (code_group numeric, language numeric, code varchar(20), description varchar(200));
INSERT INTO code_descriptions VALUES (414, 1, '1', 'Liikennejärjestelyt'), (414, 1, '2', 'Jälkityöt');
CREATE TABLE pm_project_condition (project_condition_id numeric PRIMARY KEY, project_id numeric, loper varchar(40), ldate date,
  condition varchar(400), type varchar(20));
INSERT INTO pm_project_condition VALUES (1, 501, 'kv', DATE '2024-05-03', 'Kaivanto suljetaan yöksi.', '1');
CREATE TABLE pm_attachment (attachment_id numeric PRIMARY KEY, table_id numeric, object_id numeric, type varchar(40), phace varchar(40),
  description varchar(400), type_of_store varchar(40), location varchar(400), publish varchar(5), ldate date);
INSERT INTO pm_attachment VALUES (1, 501, 501, 'kartta', 'haku', 'Työalueen kartta', 'file', 'liitteet/kartta.pdf', 'K', DATE '2024-05-02'),
  (2, 300, 7, 'muu', NULL, 'Toisen taulun liite', 'file', 'liitteet/muu.pdf', 'E', DATE '2024-05-02');
CREATE TABLE pm_permit_link (link1 varchar(40), link2 varchar(40));
INSERT INTO pm_permit_link VALUES ('YAK-2024-1', 'YAK-2024-2');

-- Soundings, as checkdepth reads and writes them.
CREATE TABLE so_allcommon (projekti varchar(40), snr numeric, al_syvyys numeric);
CREATE TABLE tu_measure (projekti varchar(40), snr numeric, syvyys numeric);
INSERT INTO so_allcommon VALUES ('P1', 1, NULL);
INSERT INTO tu_measure VALUES ('P1', 1, 2.5), ('P1', 1, 7.25), ('P1', 2, 9);

-- npap: area plans, with a plan's id and real-time flag after ID.
SET search_path TO npap, public, oracle;
CREATE SEQUENCE ap_location_id START 100;
CREATE TABLE ap_location (id numeric PRIMARY KEY, ap_id numeric, isrealtime_ap numeric, layer varchar(200), xdata varchar(4000),
  blockdata varchar(4000), textdata varchar(4000), data1 varchar(4000), data2 varchar(4000), geom mdsys.sdo_geometry, batchname varchar(200),
  mapping varchar(400), properties varchar(4000));
CREATE TRIGGER ap_location_id BEFORE INSERT ON ap_location FOR EACH ROW EXECUTE FUNCTION location_id('npap.ap_location_id');
INSERT INTO ap_location VALUES (1, 7, 1, 'KAAVA_RAJA', 'KAAVA¤7', '', '', '', '',
  mdsys.sdo_geometry(3002, 3067, NULL, mdsys.sdo_elem_info_array(1,2,1), mdsys.sdo_ordinate_array(385000,6672000,0, 385100,6672000,0)),
  'kaava7', 'ap:Raja', '');
CALL pg_temp.location_views('npap', '', 'ap_location', 'id', 'geom');

GRANT ALL ON ALL TABLES IN SCHEMA npmap TO npmap;
GRANT ALL ON ALL SEQUENCES IN SCHEMA npmap TO npmap;
GRANT ALL ON ALL TABLES IN SCHEMA npap TO npap;
GRANT ALL ON ALL SEQUENCES IN SCHEMA npap TO npap;
