-- The soundings database of 021 Cyvovo.Beldalio.SolteVel on PostgreSQL, for the Oracle stand-in
-- (stubs/Oracle): .ci/run loads it into the database soltevel. The user soltevel (password
-- soltevel) owns the tables in its own schema:
-- - the sounding types (SO_TABLE_DEF: label, tables, symbol number) and code lists
--   (SO_COLS_DATA), soil types and their marks, the version SOLTEVEL 18.00.16;
-- - projects, metadata, points (SO_LOCATION: XKOORD northing, YKOORD easting, ZKOORD ground
--   level), their ids by type (SO_WLOCATION), sounding headers (SO_ALLCOMMON) and personnel;
-- - the soundings and measurements of the types PA (weight sounding), TU (investigation point,
--   interpreted soil types), VP (groundwater pipe), HV (pore pressure) and PM (settlement), as
--   <TYPE>_SOUNDING and <TYPE>_MEASURE, and empty tables of the other water types (VO, VK, VPK,
--   HU); the other types have no tables here;
-- - USER_TABLES, Oracle's view of the user's tables;
-- - made-up data: project P1 with five points, of which point 2 was sounded in 2019.
DO $$ BEGIN CREATE ROLE soltevel LOGIN PASSWORD 'soltevel'; EXCEPTION WHEN duplicate_object THEN NULL; END $$;
CREATE SCHEMA soltevel AUTHORIZATION soltevel;
SET ROLE soltevel;
SET search_path TO soltevel, public, oracle;

-- Oracle's dictionary view of the user's own tables.
CREATE VIEW user_tables AS SELECT upper(table_name) AS table_name FROM information_schema.tables WHERE table_schema = 'soltevel' AND table_type = 'BASE TABLE';

CREATE TABLE so_version (component varchar(30), version varchar(20));
INSERT INTO so_version VALUES ('SOLTEVEL', '18.00.16');

CREATE TABLE so_table_def (id varchar(4) PRIMARY KEY, label varchar(60), soundings varchar(30), measurements varchar(30), symbol varchar(4));
INSERT INTO so_table_def VALUES
  ('TU', 'Tutkimuspiste', 'TU_SOUNDING', 'TU_MEASURE', '1700'), ('PA', 'Painokairaus', 'PA_SOUNDING', 'PA_MEASURE', '1701'),
  ('TR', 'Tärykairaus', 'TR_SOUNDING', 'TR_MEASURE', '1702'), ('HE', 'Heijarikairaus', 'HE_SOUNDING', 'HE_MEASURE', '1703'),
  ('HK', 'Heijarikairaus, vääntömomentti', 'HK_SOUNDING', 'HK_MEASURE', '1704'), ('PT', 'Putkikairaus', 'PT_SOUNDING', 'PT_MEASURE', '1705'),
  ('SI', 'Siipikairaus', 'SI_SOUNDING', 'SI_MEASURE', '1706'), ('KR', 'Kalliokairaus', 'KR_SOUNDING', 'KR_MEASURE', '1707'),
  ('KE', 'Kallionäyte', 'KE_SOUNDING', 'KE_MEASURE', '1708'), ('PO', 'Porakonekairaus', 'PO_SOUNDING', 'PO_MEASURE', '1709'),
  ('HP', 'Puristin-heijarikairaus', 'HP_SOUNDING', 'HP_MEASURE', '1710'), ('MW', 'MWD-kairaus', 'MW_SOUNDING', 'MW_MEASURE', '1711'),
  ('KO', 'Koekuoppa', 'KO_SOUNDING', 'KO_MEASURE', '1712'), ('PM', 'Painumamittaus', 'PM_SOUNDING', 'PM_MEASURE', '1713'),
  ('HV', 'Huokosvedenpaine', 'HV_SOUNDING', 'HV_MEASURE', '1714'), ('NO', 'Näytteenotto, häiritty', 'NO_SOUNDING', 'NO_MEASURE', '1715'),
  ('NE', 'Näytteenotto, häiriintymätön', 'NE_SOUNDING', 'NE_MEASURE', '1716'), ('VP', 'Pohjavesiputki', 'VP_SOUNDING', 'VP_MEASURE', '1718'),
  ('VO', 'Orsivesiputki', 'VO_SOUNDING', 'VO_MEASURE', '1719'), ('VK', 'Vedenpinta kaivosta', 'VK_SOUNDING', 'VK_MEASURE', '1750'),
  ('PI', 'Pistokairaus', 'PI_SOUNDING', 'PI_MEASURE', '1751'), ('CP', 'Puristinkairaus (CPT)', 'CP_SOUNDING', 'CP_MEASURE', '1752'),
  ('CU', 'Huokospainekairaus (CPTU)', 'CU_SOUNDING', 'CU_MEASURE', '1753'), ('LY', 'Lyöntikairaus', 'LY_SOUNDING', 'LY_MEASURE', '1754'),
  ('PR', 'Puristinkairaus', 'PR_SOUNDING', 'PR_MEASURE', '1755'), ('PS', 'Pressometrikoe', 'PS_SOUNDING', 'PS_MEASURE', '1756'),
  ('VPK', 'Vedenpinta kairanreiästä', 'VPK_SOUNDING', 'VPK_MEASURE', '1758'), ('HU', 'Huokosilmamittaus', 'HU_SOUNDING', 'HU_MEASURE', '1759');

CREATE TABLE so_cols_data (so_column varchar(30), code varchar(10), value varchar(10));
INSERT INTO so_cols_data VALUES ('PAATTYMISTAPA', 'MS', '1'), ('PAATTYMISTAPA', 'TM', '2'), ('PAATTYMISTAPA', 'KI', '3'),
  ('PAATTYMISTAPA', 'KL', '4'), ('PAATTYMISTAPA', 'KA', '5'), ('PAATTYMISTAPA', 'KK', '6'), ('PAATTYMISTAPA', 'KN', '7'), ('PAATTYMISTAPA', 'JA', '8');

CREATE TABLE so_soiltype (maalaji varchar(10), nimi varchar(40), iso varchar(10));
INSERT INTO so_soiltype VALUES ('Sa', 'Hiekka', 'Sa'), ('Si', 'Siltti', 'Si'), ('Mr', 'Moreeni', 'Mr'), ('Sa Si', 'Silttinen hiekka', 'siSa');
CREATE TABLE so_soilsymbol (maalaji varchar(10), symboli varchar(10));
INSERT INTO so_soilsymbol VALUES ('Sa Si', 'siSa');

CREATE TABLE so_project (projtunnus varchar(20) PRIMARY KEY, koordjarj varchar(20), korkeusjarj varchar(20));
INSERT INTO so_project VALUES ('P1', 'ETRS-GK25', 'N2000');
CREATE TABLE so_metadata (metatunnus varchar(20));
INSERT INTO so_metadata VALUES ('M1');
CREATE TABLE so_metadata2location (metatunnus varchar(20), projtunnus varchar(20), snr numeric(10));
INSERT INTO so_metadata2location VALUES ('M1', 'P1', 1), ('M1', 'P1', 3);
CREATE TABLE so_personnel (henkilo varchar(10), nimi varchar(40));
INSERT INTO so_personnel VALUES ('MK', 'Matti Kairaaja');

CREATE TABLE so_location (projekti varchar(20), snr numeric(10), xkoord numeric(12,3), ykoord numeric(12,3), zkoord numeric(8,3), tutkpvm date, ldate date);
INSERT INTO so_location VALUES ('P1', 1, 6677000, 385000, 12.5, '2020-06-01', '2020-06-02'), ('P1', 2, 6677010, 385020, 12.0, '2019-05-10', '2019-05-11'),
  ('P1', 3, 6677030, 385010, 11.8, '2020-06-03', '2020-06-04'), ('P1', 4, 6677020, 385030, 11.5, '2020-06-05', '2020-06-06'),
  ('P1', 5, 6677040, 385040, 11.0, '2020-06-07', '2020-06-08');
CREATE TABLE so_wlocation (projekti varchar(20), snr numeric(10), pa varchar(10), tu varchar(10), vp varchar(10), hv varchar(10), pm varchar(10));
INSERT INTO so_wlocation VALUES ('P1', 1, 'K1', 'T1', NULL, NULL, NULL), ('P1', 2, 'K2', NULL, NULL, NULL, NULL), ('P1', 3, NULL, NULL, 'PVP1', NULL, NULL),
  ('P1', 4, NULL, NULL, NULL, 'HV1', NULL), ('P1', 5, NULL, NULL, NULL, NULL, 'PM1');
CREATE TABLE so_allcommon (projekti varchar(20), keyid numeric(10), ty_nimi varchar(40), pk_kairaaja varchar(10), la_nro numeric(5), la_selitys varchar(40),
  la_karjen_koko varchar(10), xy_ptunnus2 varchar(20), ln_paalu numeric(10,2), al_tapa varchar(4), al_syvyys numeric(6,2));
INSERT INTO so_allcommon VALUES ('P1', 1, 'Urakoitsija Oy', 'MK', 3, 'Kairaus', '50', 'P101B', 100, 'Ap', 0.5),
  ('P1', 2, 'Urakoitsija Oy', 'MK', 4, NULL, NULL, NULL, NULL, NULL, NULL);
CREATE TABLE so_granularity (projekti varchar(20), labor varchar(20), seulakoko numeric(10,4), lapaisy numeric(6,2));

CREATE TABLE pa_sounding (projekti varchar(20), snr numeric(10), lahdetyo varchar(20), ptunnus varchar(20), ttkeyid numeric(10), tutkpvm date,
  pohjavpinta numeric(6,2), paattymissyv numeric(6,2), paattymistapa numeric(2), pystykulma numeric(5,1), putkenylapkorko numeric(8,3),
  putkenalapkorko numeric(8,3), siivilaosanpit numeric(6,2));
CREATE TABLE tu_sounding (LIKE pa_sounding);
CREATE TABLE vp_sounding (LIKE pa_sounding);
CREATE TABLE hv_sounding (LIKE pa_sounding);
CREATE TABLE pm_sounding (LIKE pa_sounding);
CREATE TABLE vo_sounding (LIKE pa_sounding);
CREATE TABLE vk_sounding (LIKE pa_sounding);
CREATE TABLE vpk_sounding (LIKE pa_sounding);
CREATE TABLE hu_sounding (LIKE pa_sounding);
INSERT INTO pa_sounding VALUES ('P1', 1, 'W1', 'P101', 1, '2020-06-01', 0.8, 3.0, 5, NULL, NULL, NULL, NULL),
  ('P1', 2, 'W1', 'P102', 2, '2019-05-10', NULL, 2.0, 2, NULL, NULL, NULL, NULL);
INSERT INTO tu_sounding VALUES ('P1', 1, 'W1', 'P101', 1, '2020-06-01', NULL, 3.0, NULL, NULL, NULL, NULL, NULL);
INSERT INTO vp_sounding VALUES ('P1', 3, 'W2', 'PVP1', 1, '2020-06-03', NULL, 6.0, NULL, NULL, 12.3, 5.8, 1.0);
INSERT INTO hv_sounding VALUES ('P1', 4, 'W2', 'HV1', 1, '2020-06-05', NULL, 4.0, NULL, NULL, NULL, NULL, NULL);
INSERT INTO pm_sounding VALUES ('P1', 5, 'W2', 'PM1', 1, '2020-06-07', NULL, 0.0, NULL, NULL, NULL, NULL, NULL);

CREATE TABLE pa_measure (projekti varchar(20), snr numeric(10), syvyys numeric(6,2), paino numeric(6,2), puolikierrokset numeric(5), maalaji varchar(10));
INSERT INTO pa_measure VALUES ('P1', 1, 0.2, 1.0, 10, 'Sa'), ('P1', 1, 0.4, 1.0, 14, 'Sa'), ('P1', 1, 0.6, 1.0, 20, 'Sa'), ('P1', 1, 0.8, 1.0, 8, 'Si'),
  ('P1', 1, 1.0, 1.0, 6, 'Si'), ('P1', 1, 1.5, 1.0, 12, 'Si'), ('P1', 1, 2.0, 1.0, 30, 'Mr'), ('P1', 1, 2.5, 1.0, 45, 'Mr'), ('P1', 1, 3.0, 1.0, 80, 'Mr'),
  ('P1', 2, 0.5, 1.0, 5, 'Sa Si'), ('P1', 2, 1.0, 1.0, 9, 'Sa Si'), ('P1', 2, 2.0, 1.0, 25, 'Mr');
CREATE TABLE tu_measure (projekti varchar(20), snr numeric(10), syvyys numeric(6,2), maalaji varchar(10));
INSERT INTO tu_measure VALUES ('P1', 1, 0.7, 'Sa'), ('P1', 1, 1.8, 'Si'), ('P1', 1, 3.0, 'Mr');
CREATE TABLE vp_measure (projekti varchar(20), snr numeric(10), syvyys numeric(6,2), pvm date, taso numeric(8,3), paine numeric(8,2), lampotila numeric(5,1),
  lisatieto varchar(40), kommentti varchar(40));
INSERT INTO vp_measure VALUES ('P1', 3, 2.1, '2020-06-03', 9.7, NULL, NULL, NULL, NULL), ('P1', 3, 2.0, '2020-07-03', 9.8, NULL, NULL, NULL, 'sade'),
  ('P1', 3, 2.3, '2020-08-03', 9.5, NULL, NULL, NULL, NULL);
CREATE TABLE vo_measure (LIKE vp_measure);
CREATE TABLE vk_measure (LIKE vp_measure);
CREATE TABLE vpk_measure (LIKE vp_measure);
CREATE TABLE hu_measure (LIKE vp_measure);
CREATE TABLE hv_measure (projekti varchar(20), snr numeric(10), syvyys numeric(6,2), taso numeric(8,3), paine numeric(8,2), pvm date, lisatieto varchar(40),
  kommentti varchar(40));
INSERT INTO hv_measure VALUES ('P1', 4, 2.0, 9.5, 12.0, '2020-06-05', NULL, NULL), ('P1', 4, 2.0, 9.5, 13.5, '2020-07-05', NULL, NULL),
  ('P1', 4, 4.0, 7.5, 30.0, '2020-06-05', NULL, NULL), ('P1', 4, 4.0, 7.5, 31.0, '2020-07-05', NULL, NULL);
CREATE TABLE pm_measure (projekti varchar(20), snr numeric(10), syvyys numeric(6,2), taso numeric(8,3), pvm date, lisatieto varchar(40), kommentti varchar(40));
INSERT INTO pm_measure VALUES ('P1', 5, 0.0, 0.0, '2020-06-07', NULL, NULL), ('P1', 5, 0.0, -0.02, '2020-07-07', NULL, NULL),
  ('P1', 5, 0.0, -0.05, '2020-09-07', NULL, 'routa');
RESET ROLE;
