-- Plan-regulation library of the regulation editor (025): the database version (VIDKADBVER), the
-- regulations' text lines in Finnish and Swedish (VIDKASELI), their drawing descriptions
-- (VIDKATYPE), their classification (NPAPREGCLASS into the sub-classes of main classes), the view
-- the editor reads (NPAPREGEDIT_V) and the regulation-library tables (NPAPREG*). The tables belong
-- to the role maaraaja, who logs on with "User Id=maaraaja;Password=Maarays-2024;Data Source=localhost:5432/regulations".
DO $$ BEGIN CREATE ROLE maaraaja LOGIN PASSWORD 'Maarays-2024'; EXCEPTION WHEN duplicate_object THEN NULL; END $$;
GRANT CREATE ON SCHEMA public TO maaraaja;
SET ROLE maaraaja;

CREATE TABLE vidkadbver (ver varchar(10), katype varchar(10), lang varchar(3), verinfo varchar(200));
INSERT INTO vidkadbver VALUES ('7.21', 'V', 'FIN', 'Esimerkkikunnan asemakaavamääräykset');

CREATE TABLE vidkaseli (koodi varchar(40), rivino numeric, arvo varchar(20), rivi varchar(100), lang varchar(3),
  passiivinen char(1), katype varchar(10), PRIMARY KEY (koodi, lang, rivino));
CREATE TABLE vidkatype (kentta varchar(10), koodi varchar(40), kuvaus varchar(60), viite varchar(20), taso varchar(10),
  pikavalinta char(1), katkaisuesto char(1), kaavakohtainen char(1), ohje varchar(300), PRIMARY KEY (kentta, koodi));

CREATE TABLE npapregclassmain (mainclassid integer PRIMARY KEY, mainclassdesc varchar(100), mainclassnr integer);
CREATE TABLE npapregclasssub (subclassid integer PRIMARY KEY, mainclassid integer REFERENCES npapregclassmain,
  subclassdesc varchar(100), subclassnr integer);
CREATE TABLE npapregclass (regcode varchar(40) PRIMARY KEY, subclassid integer REFERENCES npapregclasssub);
CREATE VIEW npapregclasses_v AS
  SELECT s.subclassid, s.subclassdesc, m.mainclassdesc, m.mainclassnr, s.subclassnr
  FROM npapregclasssub s JOIN npapregclassmain m ON m.mainclassid = s.mainclassid;

-- One row per text line, with its regulation's drawing description and classification.
CREATE VIEW npapregedit_v AS
  SELECT s.koodi, s.lang, s.rivino, s.rivi, t.kuvaus, t.viite, s.arvo, t.pikavalinta, t.katkaisuesto, t.kaavakohtainen,
    s.passiivinen, c.mainclassdesc AS mainclass, c.subclassdesc AS subclass, c.subclassid, t.ohje, c.mainclassnr, c.subclassnr
  FROM vidkaseli s LEFT JOIN vidkatype t ON t.koodi = s.koodi
    LEFT JOIN npapregclass r ON r.regcode = s.koodi LEFT JOIN npapregclasses_v c ON c.subclassid = r.subclassid;

INSERT INTO npapregclassmain VALUES (1, 'Aluevaraukset', 1), (2, 'Viivat ja rajat', 2);
INSERT INTO npapregclasssub VALUES (1, 1, 'Asuminen', 1), (2, 1, 'Virkistys', 2), (3, 2, 'Rakennusalat', 1);

-- KUVAUS: "layer type height map.legend 99 count-of-%s"; land uses "0214 0 height 0.0". The map
-- (Kartan...) and legend (Selitysosan...) codes are those of the XML lists beside the program.
INSERT INTO vidkatype VALUES
  ('MAARTP', 'A_001', '0214 0 5.0 0.0', '', NULL, '1', '0', '0', 'Asuinkerrostalot.'),
  ('MAARTP', 'A_002', '0214 0 5.0 0.0', '', NULL, '0', '0', '0', NULL),
  ('MAARTP', 'A_0101', '1201 4 0.2 5.2 99 1', '%s m', NULL, '0', '1', '0', 'Etäisyys metreinä.'),
  ('MAARTP', 'A_0301', '1301 1 1.0 0.1 99 0', '', NULL, '0', '0', '0', NULL),
  ('MAARTP', 'A_0401', '1401 2 3.0 1.0 99 1', '%s', NULL, '1', '0', '1', NULL);
INSERT INTO vidkaseli VALUES
  ('A_001', 1, 'AK', 'Asuinkerrostalojen korttelialue.', 'FIN', '0', NULL),
  ('A_001', 1, 'AK', 'Kvartersområde för flervåningsbostadshus.', 'SWE', '0', NULL),
  ('A_002', 1, 'AP', 'Asuinpientalojen korttelialue.', 'FIN', '0', NULL),
  ('A_002', 1, 'AP', 'Kvartersområde för småhus.', 'SWE', '0', NULL),
  ('A_0101', 1, NULL, 'Rakennusalan raja', 'FIN', '0', NULL),
  ('A_0101', 2, NULL, 'ja sen etäisyys tontin rajasta.', 'FIN', '0', NULL),
  ('A_0101', 1, NULL, 'Byggnadsytans gräns.', 'SWE', '0', NULL),
  ('A_0301', 1, NULL, 'Suojeltava puu.', 'FIN', '0', NULL),
  ('A_0301', 1, NULL, 'Träd som skall skyddas.', 'SWE', '0', NULL),
  ('A_0401', 1, NULL, 'Kadun nimi.', 'FIN', '0', NULL),
  ('A_0401', 1, NULL, 'Gatans namn.', 'SWE', '0', NULL);
INSERT INTO npapregclass VALUES ('A_001', 1), ('A_002', 1), ('A_0101', 3);

-- The regulation libraries (read by the library transfer, which the editor's menus do not start).
CREATE TABLE npapreglib (reglibid integer PRIMARY KEY, reglibdesc varchar(200), plantype integer);
CREATE TABLE npapregtypes (regtype integer PRIMARY KEY, regtypedesc varchar(100));
CREATE TABLE npapregmaptypes (regmaptype integer, regtype integer, regmapdesc varchar(100));
CREATE TABLE npapreglegendtypes (reglegendtype integer, regtype integer, reglegenddesc varchar(100));
CREATE TABLE npapregsettings (reglibid integer, regcode varchar(40), reglayer varchar(10), regtype integer, regsize numeric,
  regmaptype integer, reglegendtype integer, regtextparams integer, regtext varchar(100), regshortcut char(1), regtruncate char(1));
CREATE TABLE npapregdesc (reglibid integer, regcode varchar(40), regdesclang varchar(3), regdescrownum integer, regdescrow varchar(200));
INSERT INTO npapreglib VALUES (1, 'Yleiskaavamerkinnät', 1);
INSERT INTO npapregtypes VALUES (0, 'Aluekäyttötarkoitus'), (1, 'Symbolimääräys'), (2, 'Tekstimääräys'), (4, 'Viivamääräys');
RESET ROLE;
