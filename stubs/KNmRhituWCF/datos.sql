-- Stand-in: datos iniciales de sistema.db del servidor de aplicaciones de prueba.
CREATE TABLE usuarios (cod_usua TEXT PRIMARY KEY, clave TEXT, nom_usua TEXT, tip_usua TEXT);
INSERT INTO usuarios VALUES ('ADMIN', 'admin1', 'Administrador', 'J');
INSERT INTO usuarios VALUES ('OPERA', 'opera1', 'Operario', 'O');
CREATE TABLE programas (cod_prog TEXT PRIMARY KEY, ruta TEXT, salidas INTEGER DEFAULT 0, ult_salida TEXT);
INSERT INTO programas (cod_prog, ruta) VALUES ('NMNOMINA', 'C:\Programas\NmNomina.exe');
INSERT INTO programas (cod_prog, ruta) VALUES ('NMRHITU', 'C:\Programas\NmRhitu.exe');
