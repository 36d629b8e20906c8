-- An older regulation database (version 7.21, before libraries): regulation types with their
-- drawing parameters packed in KUVAUS (VIDKATYPE) and description rows (VIDKASELI), a type row
-- missing for one code and a passive row.
DO $$ BEGIN CREATE ROLE kaavoittaja LOGIN PASSWORD 'Kaava-2024'; EXCEPTION WHEN duplicate_object THEN NULL; END $$;
GRANT CREATE ON SCHEMA public TO kaavoittaja;
SET ROLE kaavoittaja;
CREATE TABLE vidkadbver (ver varchar(10), katype varchar(10), lang varchar(3), verinfo varchar(200));
INSERT INTO vidkadbver VALUES ('7.21', 'V', 'FIN', 'Vanha kaavatietokanta');
CREATE TABLE vidkatype (koodi varchar(40), kuvaus varchar(100), viite varchar(100), kentta varchar(20), pikavalinta char(1),
  katkaisuesto char(1), passiivinen char(1));
INSERT INTO vidkatype VALUES
  ('A_001', '0214 0 5.0 0', 'AK', 'MAARTP', '1', '0', '0'),
  ('A_0101', '1201 4 2.5 2.50 1', '%s m', 'MAARTP', '0', '1', '0'),
  ('A_0999', '1299 4 1.0 1', '', 'MAARTP', '0', '0', '1');
CREATE TABLE vidkaseli (koodi varchar(40), rivino integer, rivi varchar(200), arvo varchar(100), lang varchar(3), passiivinen char(1));
INSERT INTO vidkaseli VALUES
  ('A_001', 1, 'Asuinkerrostalojen korttelialue', 'AK', 'FIN', '0'),
  ('A_001', 1, 'Kvartersområde för flervåningsbostadshus', 'AK', 'SWE', '0'),
  ('A_0101', 1, 'Rakennusalan raja', '%s m', 'FIN', '0'),
  ('A_0101', 2, 'ja sen etäisyys', '%s m', 'FIN', '0'),
  ('A_0999', 1, 'Poistettu merkintä', '', 'FIN', '0'),
  ('A_P', 1, 'Palvelurakennusten korttelialue', 'P', 'FIN', '0');
RESET ROLE;
