-- Regulation libraries of the area-planning database (006): the database version and its
-- libraries (VIDKADBVER, NPAPREGLIB), each regulation's drawing settings (NPAPREGSETTINGS) and its
-- description rows in Finnish and Swedish (NPAPREGDESC). A library per plan type: 1 area plan
-- (PLANTYPE 0), 2 general plan (PLANTYPE 1).
DO $$ BEGIN CREATE ROLE kaavoittaja LOGIN PASSWORD 'Kaava-2024'; EXCEPTION WHEN duplicate_object THEN NULL; END $$;
GRANT CREATE ON SCHEMA public TO kaavoittaja;
SET ROLE kaavoittaja;

CREATE TABLE vidkadbver (ver varchar(10), katype varchar(10), lang varchar(3), verinfo varchar(200));
INSERT INTO vidkadbver VALUES ('17.1', 'V', 'FIN', 'Esimerkkikunnan kaavamerkinnät');

CREATE TABLE npapreglib (reglibid integer PRIMARY KEY, reglibdesc varchar(200), plantype integer);
INSERT INTO npapreglib VALUES (1, 'Asemakaavamerkinnät', 0), (2, 'Yleiskaavamerkinnät', 1);

CREATE TABLE npapregsettings (reglibid integer, regcode varchar(40), reglayer varchar(10), regtype integer, regsize double precision,
  regmaptype integer, reglegendtype integer, regtextparams integer, regtext varchar(100), regshortcut char(1), regtruncate char(1));
INSERT INTO npapregsettings VALUES
  (1, 'A_001', '0214', 0, 5.0, 0, 0, 0, 'AK', '1', '0'),
  (1, 'A_002', '0214', 0, 5.0, 0, 0, 0, 'AP', '0', '0'),
  (1, 'BP_AK', '0298', 9, 1.0, 0, 0, 0, '', '0', '0'),
  (1, 'A_0101', '1201', 4, 2.5, 2, 1, 1, '%s m', '0', '1'),
  (1, 'A_0301', '1301', 1, 1.0, 1, 1, 0, '', '0', '0'),
  (1, 'A_0401', '1401', 2, 3.0, 0, 0, 1, '%s', '0', '0'),
  (1, 'S_001', '1900', 2, 2.5, 0, 0, 0, 'Selitys', '0', '0'),
  (2, 'Y_A', '0214', 0, 5.0, 0, 0, 0, 'A', '1', '0'),
  (2, 'Y_0901', '0901', 4, 1.0, 1, 1, 0, '', '0', '0');

CREATE TABLE npapregdesc (reglibid integer, regcode varchar(40), regdescrownum integer, regdescrow varchar(200), regdesclang varchar(3));
INSERT INTO npapregdesc VALUES
  (1, 'A_001', 1, 'Asuinkerrostalojen korttelialue', 'FIN'),
  (1, 'A_001', 1, 'Kvartersområde för flervåningsbostadshus', 'SWE'),
  (1, 'A_002', 1, 'Asuinpientalojen korttelialue', 'FIN'),
  (1, 'A_002', 1, 'Kvartersområde för småhus', 'SWE'),
  (1, 'BP_AK', 1, 'Asuinkerrostalojen korttelialueen rajaus', 'FIN'),
  (1, 'BP_AK', 1, 'Avgränsning av kvartersområde för flervåningsbostadshus', 'SWE'),
  (1, 'A_0101', 1, 'Rakennusalan raja', 'FIN'),
  (1, 'A_0101', 2, 'ja sen etäisyys tontin rajasta', 'FIN'),
  (1, 'A_0101', 1, 'Byggnadsytans gräns', 'SWE'),
  (1, 'A_0301', 1, 'Suojeltava puu', 'FIN'),
  (1, 'A_0301', 1, 'Träd som skall skyddas', 'SWE'),
  (1, 'A_0401', 1, 'Kadun nimi', 'FIN'),
  (1, 'A_0401', 1, 'Gatans namn', 'SWE'),
  (1, 'S_001', 1, 'Kaavan selitysosa', 'FIN'),
  (1, 'S_001', 1, 'Planens teckenförklaring', 'SWE'),
  (2, 'Y_A', 1, 'Asuntoalue', 'FIN'),
  (2, 'Y_A', 1, 'Bostadsområde', 'SWE'),
  (2, 'Y_0901', 1, 'Ohjeellinen ulkoilureitti', 'FIN'),
  (2, 'Y_0901', 1, 'Riktgivande friluftsled', 'SWE');
RESET ROLE;
