-- Schema der yanis42-Datenbank, soweit brideTor und der Connector für Shopify sie nutzen.
-- Alle Zeiten sind UTC ohne Zeitzone; erstellt_am und geaendert_am setzt die Datenbank.

create schema if not exists y42;
create schema if not exists std;
create schema if not exists mpm;

create or replace function y42.utc_now() returns timestamp language sql stable as
$$ select (now() at time zone 'utc')::timestamp $$;

create or replace function y42.setze_geaendert_am() returns trigger language plpgsql as
$$ begin new.geaendert_am := y42.utc_now(); return new; end $$;

-- y42: System

create table y42.optionen (
    id serial primary key,
    schluessel varchar(200) not null,
    id_benutzer integer not null default 0,
    id_computer integer not null default 0,
    parameter varchar(500) not null default '',
    wert text,
    unique (schluessel, id_benutzer, id_computer, parameter)
);

create table y42.tempdaten (
    id serial primary key,
    schluessel varchar(200) not null,
    id_benutzer integer not null default 0,
    id_computer integer not null default 0,
    parameter varchar(500) not null default '',
    wert text,
    gueltig_bis timestamp not null,
    unique (schluessel, id_benutzer, id_computer, parameter)
);

create table y42.benutzer (
    id serial primary key,
    benutzername varchar(200) not null unique,
    vorname varchar(100) not null default '',
    nachname varchar(100) not null default ''
);

create table y42.gruppen (
    id serial primary key,
    name varchar(100) not null,
    bemerkung text,
    sys_key varchar(10) unique
);

insert into y42.gruppen (name, bemerkung, sys_key) values
    ('Administratoren', 'Benutzer, die das yanis42-System verwalten', 'ad'),
    ('Alle Benutzer', 'Alle Benutzer des Systems (berechnet)', 'be'),
    ('Aktive Benutzer', 'Benutzer, deren Modul in der letzten Minute aktiv war (berechnet)', 'ba'),
    ('Nicht aktive Benutzer', 'Alle anderen Benutzer (berechnet)', 'bn');

create table y42.benutzer_gruppen_r (
    id_benutzer integer not null,
    id_gruppe integer not null,
    primary key (id_benutzer, id_gruppe)
);

create table y42.computer (
    id serial primary key,
    name varchar(200) not null unique
);

create table y42.module (
    id serial primary key,
    erstellt_am timestamp not null default y42.utc_now(),
    geaendert_am timestamp not null default y42.utc_now(),
    id_benutzer integer not null,
    id_computer integer not null,
    name_exe varchar(200),
    name_modul varchar(200) not null default '',
    pfad_exe text,
    ping timestamp
);

create table y42.lizenzen (
    id serial primary key,
    programm varchar(200),
    nummer varchar(100) not null,
    anz_benutzer integer not null default 0,
    aktiviert_am timestamp,
    gueltig_bis timestamp,
    lizenz_text text,
    daten text,
    lic text
);

create table y42.nachrichten (
    id serial primary key,
    erstellt_am timestamp not null default y42.utc_now(),
    id_empfaenger integer not null,
    id_absender integer,
    absender varchar(200),
    betreff varchar(500),
    text text,
    wichtig boolean not null default false
);

-- std: Stammdaten und Bestellungen

create table std.marktplaetze (
    id bigserial primary key,
    erstellt_am timestamp not null default y42.utc_now(),
    geaendert_am timestamp not null default y42.utc_now(),
    import_kennung varchar(50),
    import_id varchar(50),
    import_stand timestamp,
    check_daten varchar(32),
    check_connector varchar(32),
    name varchar(200),
    bemerkung text,
    edit_info text,
    preisliste_bezeichnung text,
    preisliste_id bigint not null default 0,
    preisliste_2_bezeichnung text,
    preisliste_2_id bigint not null default 0,
    preisliste_3_bezeichnung text,
    preisliste_3_id bigint not null default 0,
    preisliste_4_bezeichnung text,
    preisliste_4_id bigint not null default 0,
    preisliste_5_bezeichnung text,
    preisliste_5_id bigint not null default 0,
    lager_bezeichnung text,
    lager_id bigint not null default 0,
    lager_2_bezeichnung text,
    lager_2_id bigint not null default 0,
    lager_3_bezeichnung text,
    lager_3_id bigint not null default 0,
    lager_4_bezeichnung text,
    lager_4_id bigint not null default 0,
    lager_5_bezeichnung text,
    lager_5_id bigint not null default 0,
    script_kategorien text
);

create table std.lager (
    id bigserial primary key,
    erstellt_am timestamp not null default y42.utc_now(),
    geaendert_am timestamp not null default y42.utc_now(),
    import_kennung varchar(50),
    import_id varchar(50),
    import_stand timestamp,
    check_daten varchar(32),
    check_systemdienst varchar(32),
    name varchar(200),
    bemerkung text,
    script text,
    hat_automatik integer not null default 0
);

create table std.preislisten (
    id bigserial primary key,
    erstellt_am timestamp not null default y42.utc_now(),
    geaendert_am timestamp not null default y42.utc_now(),
    import_kennung varchar(50),
    import_id varchar(50),
    import_stand timestamp,
    check_daten varchar(32),
    check_systemdienst varchar(32),
    name varchar(200),
    bemerkung text,
    hat_automatik integer not null default 0,
    script text,
    ist_brutto integer not null default 1
);

create table std.marken (
    id bigserial primary key,
    erstellt_am timestamp not null default y42.utc_now(),
    geaendert_am timestamp not null default y42.utc_now(),
    import_kennung varchar(50),
    import_id varchar(50),
    import_stand timestamp,
    name varchar(200),
    bemerkung text
);

create table std.steuersaetze (
    id bigserial primary key,
    erstellt_am timestamp not null default y42.utc_now(),
    geaendert_am timestamp not null default y42.utc_now(),
    import_kennung varchar(50),
    import_id varchar(50),
    import_stand timestamp,
    kennung integer not null,
    gueltig_ab timestamp not null,
    steuersatz numeric(7,3) not null
);

create table std.artikel (
    id bigserial primary key,
    erstellt_am timestamp not null default y42.utc_now(),
    geaendert_am timestamp not null default y42.utc_now(),
    stand_daten timestamp not null default y42.utc_now(),
    import_kennung varchar(50),
    import_id varchar(50),
    import_stand timestamp,
    check_daten varchar(32),
    check_systemdienst varchar(32),
    hauptlieferant_id bigint,
    marke_id bigint,
    artikelnummer varchar(40),
    artikelnummer_hersteller varchar(40),
    warnhinweis text,
    gtin varchar(14),
    bezeichnung varchar(100),
    zusatz varchar(1000),
    langtext text,
    mindestbestand numeric not null default 0,
    verkaufseinheit numeric not null default 1,
    verpackungseinheit numeric not null default 1,
    preiseinheit numeric not null default 1,
    gewicht numeric,
    uvp numeric,
    steuersatz_kennung integer not null default 0,
    grundpreis_menge numeric,
    grundpreis_bezug_menge integer,
    grundpreis_bezug_einheit varchar(10),
    artikelgruppe_kennung varchar(50),
    rabattfaehig integer not null default 1,
    bonusfaehig integer not null default 1,
    variante_von_id bigint,
    varianten varchar(300),
    erste_lagerbuchung timestamp,
    info_1 varchar(300), info_2 varchar(300), info_3 varchar(300), info_4 varchar(300), info_5 varchar(300),
    info_6 varchar(300), info_7 varchar(300), info_8 varchar(300), info_9 varchar(300), info_10 varchar(300),
    info_11 varchar(300), info_12 varchar(300), info_13 varchar(300), info_14 varchar(300), info_15 varchar(300),
    info_16 varchar(300), info_17 varchar(300), info_18 varchar(300), info_19 varchar(300), info_20 varchar(300)
);

create table std.adressen (
    id bigserial primary key,
    erstellt_am timestamp not null default y42.utc_now(),
    geaendert_am timestamp not null default y42.utc_now(),
    titel varchar(100),
    anrede varchar(100),
    vorname varchar(100),
    nachname varchar(100),
    email varchar(100),
    telefon varchar(100),
    firma varchar(100),
    zusatz varchar(100),
    dhl_packstation_nummer varchar(100),
    dhl_packstation_kundennummer varchar(100),
    kontakt varchar(100),
    strasse varchar(100),
    hausnummer varchar(10),
    plz varchar(10),
    stadt varchar(100),
    land varchar(100),
    land_iso3 varchar(3)
);

create table std.bestellungen (
    id bigserial primary key,
    erstellt_am timestamp not null default y42.utc_now(),
    geaendert_am timestamp not null default y42.utc_now(),
    import_kennung varchar(50),
    import_id varchar(50),
    import_stand timestamp,
    id_marktplatz bigint,
    marktplatz_id_kunde varchar(50),
    marktplatz_kundennummer varchar(50),
    marktplatz_bestellt_am timestamp not null,
    marktplatz_bestellnummer varchar(100),
    yanis42_bestellnummer varchar(100),
    id_rechnungsadresse bigint,
    id_lieferadresse bigint,
    waehrung varchar(3),
    zahlung_kennung varchar(50),
    zahlung_text text,
    zahlung_zusatz text,
    zahlung_transaktionskennung varchar(100),
    kommentar text,
    portokosten numeric not null default 0,
    porto_bezahlt_am_wws timestamp,
    porto_bezahlt_am_wws_geaendert_am timestamp,
    porto_bezahlt_am_mp timestamp,
    porto_bezahlt_am_mp_geaendert_am timestamp,
    versandart text,
    status_wws integer,
    status_wws_geaendert_am timestamp,
    status_mp integer,
    status_mp_geaendert_am timestamp
);

create table std.bestellpositionen (
    id bigserial primary key,
    erstellt_am timestamp not null default y42.utc_now(),
    geaendert_am timestamp not null default y42.utc_now(),
    id_bestellung bigint not null,
    id_artikel bigint not null,
    artikel_import_kennung varchar(50),
    artikel_import_id varchar(50),
    artikel_marke varchar(100),
    artikel_nummer varchar(100),
    artikel_bezeichnung varchar(100),
    anzahl numeric not null default 0,
    preis numeric not null default 0,
    mwst_id bigint not null default 0,
    mwst_satz numeric not null default 0,
    in_wws_exportiert_am timestamp,
    in_wws_verarbeitet integer not null default 0,
    versendet_am_wws timestamp,
    versendet_am_wws_geaendert_am timestamp,
    versendet_am_mp timestamp,
    versendet_am_mp_geaendert_am timestamp,
    versendet_mit_wws varchar(255),
    versendet_mit_wws_geaendert_am timestamp,
    versendet_mit_mp varchar(255),
    versendet_mit_mp_geaendert_am timestamp,
    tracking_wws varchar(255),
    tracking_wws_geaendert_am timestamp,
    tracking_mp varchar(255),
    tracking_mp_geaendert_am timestamp,
    bezahlt_am_wws timestamp,
    bezahlt_am_wws_geaendert__am timestamp,
    bezahlt_am_mp timestamp,
    bezahlt_am_mp_geaendert_am timestamp
);

-- mpm: Matching der Marktplätze. Jeder neue Marktplatz bekommt seine eigene Tabelle nach dieser
-- Vorlage, fünfstellig numeriert: Marktplatz 42 hat mpm.marktplaetze_matching_00042.

create table mpm.marktplaetze_matching (
    id bigserial primary key,
    erstellt_am timestamp not null default y42.utc_now(),
    geaendert_am timestamp not null default y42.utc_now(),
    id_marktplatz bigint not null,
    yanis42_typ varchar(20) not null,
    yanis42_id bigint not null,
    yanis42_stand timestamp,
    marktplatz_id varchar(200),
    im_marktplatz integer not null default 0,
    zusatzinfo_1 text,
    zusatzinfo_2 text,
    zusatzinfo_3 text,
    zusatzinfo_4 text,
    zusatzinfo_5 text,
    fehler_anz integer not null default 0,
    fehler_am timestamp
);

create or replace function mpm.erstelle_matching_tabelle() returns trigger language plpgsql as
$$
declare
    tabelle text := 'marktplaetze_matching_' || lpad(new.id::text, 5, '0');
begin
    execute format('create table if not exists mpm.%I (like mpm.marktplaetze_matching including all)', tabelle);
    execute format('create or replace trigger geaendert_am before update on mpm.%I for each row execute function y42.setze_geaendert_am()', tabelle);
    return new;
end
$$;

create trigger erstelle_matching_tabelle after insert on std.marktplaetze
    for each row execute function mpm.erstelle_matching_tabelle();

-- geaendert_am jeder Tabelle, die die Spalte hat, bei jeder Änderung setzen
do $$
declare
    t record;
begin
    for t in select table_schema, table_name from information_schema.columns
             where column_name = 'geaendert_am' and table_schema in ('y42', 'std', 'mpm') loop
        execute format('create trigger geaendert_am before update on %I.%I for each row execute function y42.setze_geaendert_am()', t.table_schema, t.table_name);
    end loop;
end
$$;
