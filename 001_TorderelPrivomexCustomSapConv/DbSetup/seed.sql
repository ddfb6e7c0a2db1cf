-- Rows the program expects in a new database.
INSERT INTO u_sdl_property (prop_name, prop_value) VALUES ('_DATABASE_VERSION', '2.00');
INSERT INTO u_sdl_sequence (seq_name, seq_value) VALUES ('SessionId', 0);
-- Voucher templates: Content/<filename><fileext> beside the program; the stylesheet is read from a file (dbmake.xml).
INSERT INTO u_sdl_xml (id, filename, fileext, ab_excel_vers_major, ab_excel_vers_minor, ab_excel) VALUES ('By Design V.2.0', 'SapVoucher', '.xls', 12, 0, '2007');
INSERT INTO u_sdl_xml (id, filename, fileext, ab_excel_vers_major, ab_excel_vers_minor, ab_excel) VALUES ('By Design V.3.0', 'SapVoucher', '.xls', 14, 0, '2010');
GO
