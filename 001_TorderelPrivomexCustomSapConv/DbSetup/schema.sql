-- Tables of the program's database (schema TORDEREL).
CREATE TABLE u_sdl_property (
	prop_name varchar(64) NOT NULL PRIMARY KEY,
	prop_value varchar(4000) NULL)
GO
CREATE TABLE u_sdl_sequence (
	seq_name varchar(64) NOT NULL PRIMARY KEY,
	seq_value int NOT NULL DEFAULT 0)
GO
CREATE TABLE u_sdl_xml (
	id varchar(64) NOT NULL PRIMARY KEY,
	xmltext varchar(max) NULL,
	filename varchar(255) NULL,
	fileext varchar(10) NULL,
	ab_excel_vers_major int NOT NULL DEFAULT 0,
	ab_excel_vers_minor int NOT NULL DEFAULT 0,
	ab_excel varchar(32) NULL)
GO
CREATE TABLE u_sdl_map_company (
	bnr int NOT NULL,
	mnr int NOT NULL,
	company_id varchar(50) NULL,
	company_site_id varchar(50) NULL,
	payroll_group_id varchar(50) NULL,
	payroll_group_name varchar(80) NULL,
	PRIMARY KEY (bnr, mnr))
GO
-- umsatz stays the first column: the reader tells the layouts apart by the first column.
CREATE TABLE u_sdl_fibu_import (
	umsatz varchar(32) NULL,
	s_h varchar(1) NULL,
	umsatz_shkz varchar(32) NULL,
	gegenkonto varchar(32) NULL,
	yyyymm varchar(8) NULL,
	beleg2 varchar(36) NULL,
	ddmm varchar(8) NULL,
	konto varchar(32) NULL,
	kost1 varchar(36) NULL,
	kost2 varchar(36) NULL,
	menge varchar(32) NULL,
	hinweis varchar(255) NULL,
	bnr int NULL,
	mnr int NULL,
	wkz varchar(3) NULL,
	company_id varchar(50) NULL,
	zeile_nr int NULL,
	auto_lfd_nr int IDENTITY(1,1) NOT NULL PRIMARY KEY)
GO
CREATE TABLE u_sdl_fibu_export (
	auto_lfd_nr int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	company_id varchar(50) NULL,
	credit_debit varchar(1) NULL,
	posting_date datetime NULL,
	account varchar(16) NULL,
	amount decimal(15,2) NULL,
	currency varchar(3) NULL,
	cost_centre varchar(36) NULL,
	short_text varchar(255) NULL,
	balance_type int NULL,
	bnr int NULL,
	mnr int NULL)
GO
CREATE TABLE u_sdl_protokoll (
	auto_lfd_nr int IDENTITY(1,1) NOT NULL PRIMARY KEY,
	session_id int NULL,
	bereich varchar(64) NULL,
	bnr int NULL,
	mnr int NULL,
	pnr int NULL,
	gueltig_dat datetime NULL,
	hinweise varchar(2048) NULL,
	zeit datetime NULL,
	err_record_id int NULL,
	err_source_table varchar(64) NULL,
	err_source_column varchar(64) NULL,
	err_xml_node varchar(64) NULL,
	err_xml_path varchar(2048) NULL,
	ziel int NULL,
	grad int NULL,
	value varchar(128) NULL,
	username varchar(128) NULL)
GO
-- Import metadata of the library's XML readers (NodeSetReader, ColumnMappingFactory).
CREATE TABLE u_sdl_sap_meta_import_tables (
	src_id varchar(64) NOT NULL PRIMARY KEY,
	parent_src_id varchar(64) NULL,
	dest_table varchar(128) NULL,
	tbl_node_name varchar(128) NULL,
	tbl_rel_xpath varchar(512) NULL,
	enabled int NOT NULL DEFAULT 1)
GO
CREATE TABLE u_sdl_sap_meta_import_columns (
	src_id varchar(64) NOT NULL,
	dest_column varchar(128) NOT NULL,
	required int NOT NULL DEFAULT 0,
	node_name varchar(128) NOT NULL,
	rel_xpath varchar(512) NULL,
	node_type varchar(1) NOT NULL,
	data_type varchar(32) NULL,
	min_value varchar(32) NULL,
	max_value varchar(32) NULL,
	custom_check varchar(255) NULL,
	lohn_feld_id varchar(64) NULL,
	is_selektor int NOT NULL DEFAULT 0,
	update_sort_rank int NOT NULL DEFAULT 0,
	is_deletor int NOT NULL DEFAULT 0,
	enabled int NOT NULL DEFAULT 1,
	PRIMARY KEY (src_id, dest_column))
GO
CREATE TABLE u_sdl_lodas_metainfo (
	[lohn_tab_name#map] varchar(128) NULL,
	[lohn_feld_name#map] varchar(128) NULL,
	tabname varchar(128) NULL,
	feld_kurzname varchar(128) NULL)
GO
-- Procedures and the function, in the dialect of the database behind the SQL Server stand-in.
-- p_sequence_get: the next value of a named counter (created on first use), for @NextValue.
CREATE FUNCTION torderel.p_sequence_get(sequence varchar) RETURNS int LANGUAGE sql VOLATILE AS $$
	INSERT INTO torderel.u_sdl_sequence AS s (seq_name, seq_value) VALUES (sequence, 1)
	ON CONFLICT (seq_name) DO UPDATE SET seq_value = s.seq_value + 1 RETURNING seq_value $$
GO
-- p_set_curr_session_id: the session id of this connection's run.
CREATE FUNCTION torderel.p_set_curr_session_id(id int) RETURNS void LANGUAGE sql VOLATILE AS $$
	SELECT set_config('torderel.curr_session_id', id::text, false); $$
GO
-- f_sap_metaabsolutePath: the absolute XPath of an import node, along its parents' paths.
CREATE FUNCTION torderel.f_sap_metaabsolutepath(p_src_id varchar) RETURNS varchar LANGUAGE sql STABLE AS $$
	WITH RECURSIVE up(src_id, parent_src_id, path, depth) AS (
		SELECT src_id, parent_src_id, coalesce(tbl_rel_xpath, tbl_node_name, ''), 0
			FROM torderel.u_sdl_sap_meta_import_tables WHERE src_id = p_src_id
		UNION ALL
		SELECT t.src_id, t.parent_src_id, coalesce(t.tbl_rel_xpath, t.tbl_node_name, '') || '/' || up.path, up.depth + 1
			FROM torderel.u_sdl_sap_meta_import_tables t JOIN up ON t.src_id = up.parent_src_id WHERE up.depth < 32)
	SELECT '/' || path FROM up ORDER BY depth DESC LIMIT 1 $$
GO
