-- The utility network database of 020 NetworkMap (the Oracle schema of KureCAD, on PostgreSQL
-- through the Oracle stand-in): pipes, equipment, their positions and connections, events, code
-- tables, structures and canal cross sections, with a small made-up network. The plug-in finds the
-- tables and the place of each field in them through base/kurecad/db/tablefin.txt and fldfin.txt;
-- the SARAKEnn fields hold what it does not read. Coordinates are Finnish: Y east, X north.
DO $$ BEGIN CREATE ROLE npuser LOGIN PASSWORD 'verkko'; EXCEPTION WHEN duplicate_object THEN NULL; END $$;
GRANT CREATE ON SCHEMA public TO npuser;
SET ROLE npuser;

-- T2 and T10: pipes
CREATE TABLE KR_JOHTO (
    ID varchar(40), VERKKO varchar(40), TYYPPI varchar(40), NIMI varchar(40), KOKO numeric,
    MATERIAALI varchar(40), LIITOS varchar(40), OMISTAJA varchar(40), SARAKE9 varchar(40),
    PAINELUOKKA varchar(40), RAKENNUSVUOSI numeric, SARAKE12 varchar(40), SARAKE13 varchar(40),
    PITUUS numeric, SARAKE15 varchar(40), SARAKE16 varchar(40), SARAKE17 varchar(40),
    SARAKE18 varchar(40), SARAKE19 varchar(40), SARAKE20 varchar(40), SARAKE21 varchar(40),
    SARAKE22 varchar(40), SARAKE23 varchar(40), SARAKE24 varchar(40), SARAKE25 varchar(40),
    SARAKE26 varchar(40), SARAKE27 varchar(40), SARAKE28 varchar(40), SARAKE29 varchar(40),
    SARAKE30 varchar(40), SARAKE31 varchar(40), SARAKE32 varchar(40), SARAKE33 varchar(40),
    SARAKE34 varchar(40), SARAKE35 varchar(40), SARAKE36 varchar(40), ULKOLUOKKA varchar(40),
    TILA varchar(40), VUOSI numeric, KUUKAUSI numeric, PAIVA numeric, PIIRUSTUS varchar(40),
    SARAKE43 varchar(40), SARAKE44 varchar(40), SPESIFIKAATIO varchar(40), KUNTOINDEKSI numeric,
    LISANUMERO varchar(40), PNIMI varchar(40)
);

-- T3 and T11: equipment (manholes, valves)
CREATE TABLE KR_LAITE (
    ID varchar(40), VERKKO varchar(40), TYYPPI varchar(40), NIMI varchar(40), KOKO numeric,
    MATERIAALI varchar(40), KANSITYYPPI varchar(40), KANSIMATERIAALI varchar(40),
    SARAKE9 varchar(40), RAKENNUSVUOSI numeric, SARAKE11 varchar(40), SARAKE12 varchar(40),
    SARAKE13 varchar(40), KANSIKORKEUS numeric, POHJAKORKEUS numeric, SARAKE16 varchar(40),
    HUOMAUTUS varchar(40), SARAKE18 varchar(40), SARAKE19 varchar(40), SARAKE20 varchar(40),
    SARAKE21 varchar(40), SARAKE22 varchar(40), SARAKE23 varchar(40), SARAKE24 varchar(40),
    SARAKE25 varchar(40), KS varchar(40), SARAKE27 varchar(40), SARAKE28 varchar(40),
    SARAKE29 varchar(40), SARAKE30 varchar(40), SARAKE31 varchar(40), PIIRUSTUS varchar(40),
    SARAKE33 varchar(40), VACLINK varchar(40), JACLINK varchar(40), SARAKE36 varchar(40),
    SARAKE37 varchar(40), SARAKE38 varchar(40), SARAKE39 varchar(40), SARAKE40 varchar(40),
    SARAKE41 varchar(40), SARAKE42 varchar(40), SARAKE43 varchar(40), KOKO2 numeric
);

-- T6: a pipe at an equipment, one row per node along the pipe (NR), PAA B or E at its ends
CREATE TABLE KR_LIITOS (
    JOHTO varchar(40), VERKKO varchar(40), LAITE varchar(40), SARAKE4 varchar(40), NR numeric,
    TULOKORKEUS numeric, LAHTOKORKEUS numeric, TULOKULMA numeric, LAHTOKULMA numeric,
    PAA varchar(40), SARAKE11 varchar(40), TILA varchar(40)
);

-- T12: events, linked to a pipe (JACLINK), an equipment (VACLINK) or another event (TACLINK)
CREATE TABLE KR_TAPAHTUMA (
    ID varchar(40), VERKKO varchar(40), TYYPPI varchar(40), NIMI varchar(40), TOTEUMA varchar(40),
    SPESIFIKAATIO varchar(40), SARAKE7 varchar(40), SARAKE8 varchar(40), SARAKE9 varchar(40),
    SARAKE10 varchar(40), SARAKE11 varchar(40), SARAKE12 varchar(40), SARAKE13 varchar(40),
    SARAKE14 varchar(40), SARAKE15 varchar(40), SARAKE16 varchar(40), SARAKE17 varchar(40),
    SARAKE18 varchar(40), SARAKE19 varchar(40), SARAKE20 varchar(40), SARAKE21 varchar(40),
    SARAKE22 varchar(40), SARAKE23 varchar(40), SARAKE24 varchar(40), SARAKE25 varchar(40),
    SARAKE26 varchar(40), JACLINK varchar(40), VACLINK varchar(40), TACLINK varchar(40)
);

-- T5: positions of equipment (VP symbol, VT id box, VL elevation marking, VM marking), pipe
-- markings (JM) and events (TP event, TT symbol, T1-T3 investigation); A is the angle in radians
CREATE TABLE KR_SIJAINTI (LAJI varchar(2), ID varchar(40), Y numeric, X numeric, A numeric);
-- T8 materials, T9 equipment types, T25 document types (URLMUOTO: {0} is the document's data)
CREATE TABLE KR_MATERIAALI (ID varchar(40), KOODI varchar(10), NIMI varchar(40));
CREATE TABLE KR_LAITETYYPPI (ID varchar(40), KOODI varchar(10), NIMI varchar(40));
CREATE TABLE KR_DOKUMENTTITYYPPI (ID varchar(40), KOODI varchar(10), NIMI varchar(40), URLMUOTO varchar(200));
-- Structures: the parts drawn around an equipment (TYPE OL outline, Pn polyline, Cn circle, Sn
-- symbol; DY, DX offsets from the equipment, in order NR) and other equipment in it (TYPE SL)
CREATE TABLE EQUIPMENTPT (CODE varchar(40), TYPE varchar(4), NR numeric, DX numeric, DY numeric, NAME varchar(40));
CREATE TABLE EQUIPMENTECON (ECODE varchar(40), CECODE varchar(40), TYPE varchar(4));
-- Canal cross sections: at the start (CSNR 0) or the end (1000) of a canal pipe, drawn at DY, DX
-- from it; their outline (TYPE OL) and the pipes in them, as offsets from that point
CREATE TABLE CANALCS (CCODE varchar(40), CSNR numeric, X numeric, Y numeric, DX numeric, DY numeric);
CREATE TABLE CANALCSPT (CCODE varchar(40), CSNR numeric, TYPE varchar(4), NR numeric, DX numeric, DY numeric);
CREATE TABLE CANALCSPCON (CCODE varchar(40), CSNR numeric, PCODE varchar(40), DX numeric, DY numeric);
-- Pipes that carry cables; soil marking (MKM) text positions of manholes, NR 0 the text, n pipe n
CREATE TABLE PIPECABLE (CODE varchar(40));
CREATE TABLE MKMPOSITION (CODE varchar(40), NR numeric, Y numeric, X numeric);
-- New ids: <table>_ID_SEQ
CREATE SEQUENCE KR_JOHTO_ID_SEQ START 1000;
CREATE SEQUENCE DOCLINK_ID_SEQ START 100;

-- A sewer canal P1 (with two water pipes in it, P4 and P5, the latter carrying a cable) from
-- manhole V1 to V2, a sewer P2 on to V4, a water pipe P3 from valve V3 (in V1's chamber) to V5.
INSERT INTO KR_JOHTO (ID, VERKKO, TYYPPI, NIMI, KOKO, MATERIAALI, LIITOS, PAINELUOKKA, RAKENNUSVUOSI, PITUUS, TILA, VUOSI, SPESIFIKAATIO) VALUES
    ('P1', 'J', 'K', 'Kanaali', 400, 'BET', 'MUHV', NULL, 1998, 50.00, 'K', 1998, NULL),
    ('P2', 'J', 'J', 'Viemäri', 200, 'PVC', 'MUHV', NULL, 2005, 40.00, 'K', 2005, NULL),
    ('P3', 'V', 'J', 'Vesijohto', 160, 'PE', 'HITS', 'PN10', 2010, 60.11, 'K', 2010, NULL),
    ('P4', 'V', 'I', NULL, 110, 'PE', NULL, 'PN10', NULL, NULL, 'K', 1998, NULL),
    ('P5', 'V', 'I', NULL, 63, 'PE', NULL, 'PN10', NULL, NULL, 'K', 1998, 'SU');
INSERT INTO KR_LAITE (ID, VERKKO, TYYPPI, KOKO, MATERIAALI, KANSITYYPPI, KANSIMATERIAALI, RAKENNUSVUOSI, KANSIKORKEUS, POHJAKORKEUS, HUOMAUTUS, JACLINK) VALUES
    ('V1', 'J', 'KK', 1000, 'BET', 'SCRE', 'VAL', 1998, 12.50, 10.20, 'Tarkastettu 2020', NULL),
    ('V2', 'J', 'KK', 800, 'BET', NULL, 'VAL', 1998, 12.30, 9.90, NULL, 'P1'),
    ('V3', 'V', 'SV', 160, NULL, NULL, NULL, 2010, 12.45, NULL, NULL, NULL),
    ('V4', 'J', 'KK', 800, 'BET', NULL, 'VAL', 2005, 12.10, 9.60, NULL, NULL),
    ('V5', 'V', 'SV', 160, NULL, NULL, NULL, 2010, 12.00, NULL, NULL, NULL);
INSERT INTO KR_LIITOS (JOHTO, VERKKO, LAITE, NR, TULOKORKEUS, LAHTOKORKEUS, TULOKULMA, LAHTOKULMA, PAA) VALUES
    ('P1', 'J', 'V1', 1, NULL, 10.30, NULL, 0.643501, 'B'),
    ('P1', 'J', 'V2', 2, 10.00, NULL, 0.643501, NULL, 'E'),
    ('P2', 'J', 'V2', 1, NULL, 9.95, NULL, 0, 'B'),
    ('P2', 'J', 'V4', 2, 9.70, NULL, 0, NULL, 'E'),
    ('P3', 'V', 'V3', 1, NULL, 11.00, NULL, 6.109618, 'B'),
    ('P3', 'V', 'V5', 2, 10.90, NULL, 6.109618, NULL, 'E');
INSERT INTO KR_SIJAINTI (LAJI, ID, Y, X, A) VALUES
    ('VP', 'V1', 385100.00, 6672100.00, 0), ('VP', 'V2', 385140.00, 6672130.00, 0),
    ('VP', 'V3', 385100.80, 6672100.40, 0.643501), ('VP', 'V4', 385180.00, 6672130.00, 0),
    ('VP', 'V5', 385160.00, 6672090.00, 0),
    ('VT', 'V1', 385097.00, 6672098.00, NULL),
    ('VL', 'V1', 385094.00, 6672104.00, NULL), ('VL', 'V2', 385134.00, 6672136.00, NULL),
    ('VM', 'V1', 385102.00, 6672096.00, 0),
    ('JM', 'P1', 385121.00, 6672113.00, 0.643501),
    ('TP', 'E1', 385120.00, 6672115.00, NULL), ('TT', 'E1', 385124.00, 6672121.00, NULL),
    ('TP', 'E2', 385141.00, 6672131.00, NULL), ('TT', 'E2', 385146.00, 6672137.00, NULL),
    ('TP', 'E3', 385121.00, 6672116.00, NULL), ('TT', 'E3', 385118.00, 6672121.00, NULL);
INSERT INTO KR_TAPAHTUMA (ID, VERKKO, TYYPPI, NIMI, TOTEUMA, SPESIFIKAATIO, JACLINK, VACLINK, TACLINK) VALUES
    ('E1', 'J', 'VU', 'Vuoto', 'Toteutunut', NULL, 'P1', NULL, NULL),
    ('E2', 'J', 'TV', 'TV-kuvaus', 'Suunniteltu', NULL, NULL, 'V2', NULL),
    ('E3', 'J', 'KO', 'Korjaus', 'Toteutunut', NULL, NULL, NULL, 'E1');
INSERT INTO KR_MATERIAALI (ID, KOODI, NIMI) VALUES
    ('1', 'BET', 'Betoni'), ('2', 'PVC', 'PVC-muovi'), ('3', 'PE', 'Polyeteeni'), ('4', 'VAL', 'Valurauta');
INSERT INTO KR_LAITETYYPPI (ID, KOODI, NIMI) VALUES
    ('1', 'KK', 'Kaivo'), ('2', 'SV', 'Sulkuventtiili');
INSERT INTO KR_DOKUMENTTITYYPPI (ID, KOODI, NIMI, URLMUOTO) VALUES
    ('1', '01', 'Valokuva', 'https://kuvat.example/{0}.jpg'), ('2', '08', 'Tilaus', 'https://erp.example/tilaus/{0}');
-- V1's chamber: an outline, a circle (centre, then radius) and the valve V3
INSERT INTO EQUIPMENTPT (CODE, TYPE, NR, DY, DX, NAME) VALUES
    ('V1', 'OL', 1, -1.5, -1.5, NULL), ('V1', 'OL', 2, 1.5, -1.5, NULL), ('V1', 'OL', 3, 1.5, 1.5, NULL),
    ('V1', 'OL', 4, -1.5, 1.5, NULL), ('V1', 'C1', 1, -0.8, 0.6, NULL), ('V1', 'C1', 2, 0.3, 0, NULL);
INSERT INTO EQUIPMENTECON (ECODE, CECODE, TYPE) VALUES ('V1', 'V3', 'SL');
INSERT INTO CANALCS (CCODE, CSNR, Y, X, DY, DX) VALUES
    ('P1', 0, 385100.00, 6672100.00, -6.0, 4.0), ('P1', 1000, 385140.00, 6672130.00, 6.0, -4.0);
INSERT INTO CANALCSPT (CCODE, CSNR, TYPE, NR, DY, DX) VALUES
    ('P1', 0, 'OL', 1, -1.0, -0.6), ('P1', 0, 'OL', 2, 1.0, -0.6), ('P1', 0, 'OL', 3, 1.0, 0.6), ('P1', 0, 'OL', 4, -1.0, 0.6),
    ('P1', 1000, 'OL', 1, -1.2, -0.6), ('P1', 1000, 'OL', 2, 1.2, -0.6), ('P1', 1000, 'OL', 3, 1.2, 0.6), ('P1', 1000, 'OL', 4, -1.2, 0.6);
INSERT INTO CANALCSPCON (CCODE, CSNR, PCODE, DY, DX) VALUES
    ('P1', 0, 'P4', -0.4, 0), ('P1', 0, 'P5', 0.4, 0), ('P1', 1000, 'P4', -0.5, 0), ('P1', 1000, 'P5', 0.5, 0);
INSERT INTO PIPECABLE (CODE) VALUES ('P5');
INSERT INTO MKMPOSITION (CODE, NR, Y, X) VALUES ('V2', 0, 2.0, 3.0), ('V2', 1, -1.2, -0.6);

RESET ROLE;
