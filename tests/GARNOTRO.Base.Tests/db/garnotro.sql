-- Test data of GARNOTRO.Base (015): the login vid/vid and a small table in its own schema, as an
-- Oracle user owns one. .ci/run loads it into the database garnotro.
DO $$ BEGIN CREATE ROLE vid LOGIN PASSWORD 'vid'; EXCEPTION WHEN duplicate_object THEN NULL; END $$;
CREATE SCHEMA vid AUTHORIZATION vid;
CREATE TABLE vid.kaivo (id integer PRIMARY KEY, nimi varchar(40), syvyys numeric(6,2), tarkastettu date);
INSERT INTO vid.kaivo VALUES (1, 'K1', 2.5, DATE '2024-05-17'), (2, NULL, NULL, NULL);
ALTER TABLE vid.kaivo OWNER TO vid;
