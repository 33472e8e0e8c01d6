/*
 * Drives each KNmRhitu call against the SQLite test service opened by ConServidor, checking both
 * its normal result and its error path. xUnit builds a new instance for each test, so every test
 * gets a fresh temporary folder, a new sistema.db seeded from the embedded script, and its own
 * host on port 8611. Deleted users or created tables therefore never carry over from one test to
 * the next. Most tests log in as ADMIN through Cliente, then read results either as DataSet XML
 * through Tabla or as the first row through Generic.
 */
namespace KNmRhituBD.Tests
{
    using System;
    using System.Data;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using Xunit;

    /// <summary>
    /// Un caso por cada llamada de KNmRhitu contra el stand-in, y sus caminos de error.
    /// </summary>
    public class LlamadasTests : ConServidor
    {
        /// <summary>
        /// Passed by ref as OwnerData to every AS_ call; no test sets it, so it stays null.
        /// </summary>
        private object propietario;

        /// <summary>
        /// Port 8611 differs from the one ReconexionTests uses, so the two classes never listen on
        /// the same address.
        /// </summary>
        public LlamadasTests() : base(8611) { }

        /// <summary>
        /// The XML from AS_GetRecords and AS_RowRequest carries its schema, so column types come
        /// back as the server wrote them; only the first table is returned.
        /// </summary>
        private static DataTable Tabla(object xml)
        {
            var datos = new DataSet();
            datos.ReadXml(new StringReader((string)xml));
            return datos.Tables[0];
        }

        /// <summary>
        /// Returns only the first row the server read, or an empty array when the query yields no
        /// rows; the row count that Generic returns is dropped.
        /// </summary>
        private object[] Generic(KNmRhitu cliente, params object[] datos)
        {
            object salida;
            cliente.Generic(datos, out salida);
            return (object[])salida;
        }

        [Theory]
        [InlineData(null)]
        [InlineData("127.0.0.1:8611")]
        public void Set_Appserver_conecta_por_direccion_completa_o_por_host(string direccion)
        {
            var cliente = new KNmRhitu();
            cliente.Set_Appserver("SISTEMA", direccion ?? Direccion);
            object datos;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "OPERA", "opera1" }, out datos, out error));
            cliente.Dispose();
        }

        /// <summary>
        /// On success the user row comes back as code, name and type; a wrong key gives 1 with the
        /// server's text instead of an exception.
        /// </summary>
        [Fact]
        public void ProgramLogin_devuelve_el_usuario_o_1_y_el_texto_del_rechazo()
        {
            var cliente = new KNmRhitu();
            cliente.Set_Appserver("SISTEMA", Direccion);
            object datos;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ADMIN", "admin1" }, out datos, out error));
            Assert.Equal(new object[] { "ADMIN", "Administrador", "J" }, (object[])datos);
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "ADMIN", "otra" }, out datos, out error));
            Assert.Equal("Usuario o clave no válidos", error);
            cliente.Dispose();
        }

        /// <summary>
        /// Covers three forms of Params: an array binds to the ? marks in order, a single string is
        /// wrapped as one value, and DBNull sends none. With NM% minus NMNOMINA only NMRHITU
        /// remains, so filas is 1.
        /// </summary>
        [Fact]
        public void AS_GetRecords_envuelve_un_escalar_y_DBNull()
        {
            using (var cliente = Cliente())
            {
                int filas;
                object parametros = new object[] { "NM%", "NMNOMINA" };
                var tabla = Tabla(cliente.AS_GetRecords("Programas", -1, out filas, 0, "SELECT cod_prog FROM programas WHERE cod_prog LIKE ? AND cod_prog <> ?", ref parametros, ref propietario));
                Assert.Equal(1, filas);
                Assert.Equal("Programas", tabla.TableName);
                Assert.Equal("NMRHITU", tabla.Rows[0]["cod_prog"]);
                // The client is expected to hand back an empty string through the ref Params after
                // the call.
                Assert.Equal("", parametros);

                parametros = "ADMIN";
                tabla = Tabla(cliente.AS_GetRecords("Usuarios", -1, out filas, 0, "SELECT nom_usua FROM usuarios WHERE cod_usua = ?", ref parametros, ref propietario));
                Assert.Equal("Administrador", tabla.Rows[0]["nom_usua"]);

                parametros = DBNull.Value;
                cliente.AS_GetRecords("Usuarios", -1, out filas, 0, "SELECT * FROM usuarios", ref parametros, ref propietario);
                Assert.Equal(2, filas);
            }
        }

        /// <summary>
        /// Builds a DiffGram with one change, one delete and one insert, then checks that the table
        /// ends with rows 1 and 3.
        /// </summary>
        [Fact]
        public void AS_ApplyUpdates_inserta_cambia_y_borra()
        {
            using (var cliente = Cliente())
            {
                object parametros = null;
                int filas;
                cliente.AS_Execute("", "CREATE TABLE cargos (codigo INTEGER PRIMARY KEY, nombre TEXT); INSERT INTO cargos VALUES (1, 'Jefe'); INSERT INTO cargos VALUES (2, 'Auxiliar')", ref parametros, ref propietario);
                var datos = new DataSet();
                datos.ReadXml(new StringReader((string)cliente.AS_GetRecords("cargos", -1, out filas, 0, "SELECT * FROM cargos", ref parametros, ref propietario)));
                // AcceptChanges marks the loaded rows Unchanged, so GetChanges holds only the
                // three edits below; without it both loaded rows would also be sent as inserts.
                datos.AcceptChanges();
                var tabla = datos.Tables["cargos"];
                tabla.Rows[0]["nombre"] = "Director";
                tabla.Rows[1].Delete();
                // Uses 3L because the codigo column read back from the XML schema is Int64.
                tabla.Rows.Add(3L, "Analista");
                var delta = new StringWriter();
                datos.GetChanges().WriteXml(delta, XmlWriteMode.DiffGram);

                int errores;
                // The server returns null, which the client is expected to pass on as
                // DBNull.Value.
                Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("cargos", delta.ToString(), -1, out errores, ref propietario));
                Assert.Equal(0, errores);
                tabla = Tabla(cliente.AS_GetRecords("cargos", -1, out filas, 0, "SELECT nombre FROM cargos ORDER BY codigo", ref parametros, ref propietario));
                Assert.Equal(new object[] { "Director", "Analista" }, tabla.Rows.Cast<DataRow>().Select(f => f[0]).ToArray());
            }
        }

        /// <summary>
        /// The server runs SELECT "name"(?, ...) with one marker per value; SQLite integers come
        /// back as Int64, hence 0L.
        /// </summary>
        [Fact]
        public void AS_DataRequest_llama_la_funcion_con_el_vector_o_con_DBNull()
        {
            using (var cliente = Cliente())
            {
                Assert.Equal("ABC", cliente.AS_DataRequest("upper", new object[] { "abc" }));
                Assert.Equal(0L, cliente.AS_DataRequest("length", DBNull.Value));
            }
        }

        /// <summary>
        /// Table names come sorted and joined by commas with no spaces, so the expected string
        /// depends on the seeded base having exactly these two tables.
        /// </summary>
        [Fact]
        public void AS_GetProviderNames_lista_las_tablas()
        {
            using (var cliente = Cliente())
                Assert.Equal("programas,usuarios", cliente.AS_GetProviderNames());
        }

        /// <summary>
        /// Column names follow their order in the table definition.
        /// </summary>
        [Fact]
        public void AS_GetParams_lista_las_columnas()
        {
            using (var cliente = Cliente())
                Assert.Equal("cod_prog,ruta,salidas,ult_salida", cliente.AS_GetParams("programas", ref propietario));
        }

        [Fact]
        public void AS_RowRequest_lee_una_fila()
        {
            // Row is matched against rowid, and rowid 2 is the NMRHITU row in the seeded data.
            using (var cliente = Cliente())
                Assert.Equal("NMRHITU", Tabla(cliente.AS_RowRequest("programas", 2, 0, ref propietario)).Rows[0]["cod_prog"]);
        }

        /// <summary>
        /// The SQLite error becomes a fault on the server, and the test expects it as a
        /// COMException carrying SQLite's text.
        /// </summary>
        [Fact]
        public void AS_Execute_ejecuta_y_reporta_el_error_de_SQL()
        {
            using (var cliente = Cliente())
            {
                object parametros = null;
                cliente.AS_Execute("", "DELETE FROM usuarios WHERE cod_usua = 'OPERA'", ref parametros, ref propietario);
                Assert.Empty(Generic(cliente, "SELECT * FROM usuarios WHERE cod_usua = 'OPERA'"));
                var e = Assert.Throws<COMException>(() => cliente.AS_Execute("", "DELETE FROM nada", ref parametros, ref propietario));
                Assert.Contains("no such table: nada", e.Message);
            }
        }

        /// <summary>
        /// Returns the count of rows read, 2, but only the first row; ORDER BY makes that row
        /// ADMIN's.
        /// </summary>
        [Fact]
        public void Generic_devuelve_la_primera_fila_y_las_filas()
        {
            using (var cliente = Cliente())
            {
                object salida;
                Assert.Equal(2, cliente.Generic(new object[] { "SELECT cod_usua, tip_usua FROM usuarios WHERE cod_usua LIKE ? ORDER BY cod_usua", "%A%" }, out salida));
                Assert.Equal(new object[] { "ADMIN", "J" }, (object[])salida);
            }
        }

        [Fact]
        public void BuscarFechaServidor_devuelve_la_hora_del_servidor()
        {
            // Allows a one-minute window either side, since client and server share the same clock
            // but the call takes time.
            using (var cliente = Cliente())
                Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_cuenta_la_salida()
        {
            // Two calls must give 2, which implies the seeded count for NMNOMINA starts at 0;
            // ult_salida is set to the server time on each call.
            using (var cliente = Cliente())
            {
                cliente.ActualizarSalidas("NMNOMINA");
                cliente.ActualizarSalidas("NMNOMINA");
                var fila = Generic(cliente, "SELECT salidas, ult_salida FROM programas WHERE cod_prog = 'NMNOMINA'");
                Assert.Equal(2L, fila[0]);
                Assert.NotNull(fila[1]);
            }
        }

        [Fact]
        public void BuscarPathProgramaArreglo_devuelve_la_ruta_o_1_y_el_mensaje()
        {
            using (var cliente = Cliente())
            {
                object salida;
                cliente.BuscarPathProgramaArreglo(new object[] { "NMRHITU", "" }, "", "J", "ADMIN", out salida);
                // Returns code "0" plus the stored path, or "1" plus a message naming the program,
                // as strings in an array rather than as an error.
                Assert.Equal(new object[] { "0", @"C:\Programas\NmRhitu.exe" }, (object[])salida);
                cliente.BuscarPathProgramaArreglo(new object[] { "XX", "" }, "", "J", "ADMIN", out salida);
                Assert.Equal(new object[] { "1", "El programa XX no existe" }, (object[])salida);
            }
        }

        [Fact]
        public void GenerarRMT_escribe_el_archivo_del_documento()
        {
            using (var cliente = Cliente())
            {
                Assert.Equal(0, cliente.GenerarRMT(new object[] { "HC", 2026, 15 }));
                // The file name joins the first three values with underscores, so HC, 2026 and 15
                // give HC_2026_15.RMT. The fourth line is the write time, so only three lines are
                // compared.
                Assert.Equal(new[] { "HC", "2026", "15" }, File.ReadAllLines(Path.Combine(Carpeta, "HC_2026_15.RMT")).Take(3));
            }
        }

        [Fact]
        public void AsignaEmpresa_cambia_la_base_de_la_sesion()
        {
            using (var cliente = Cliente())
            {
                // E01.db is created empty and later calls of this session use it, so the new table
                // is the only one listed and the sistema.db tables are not seen.
                cliente.AsignaEmpresa(new object[] { "E01" });
                object parametros = null;
                cliente.AS_Execute("", "CREATE TABLE nomina (valor REAL)", ref parametros, ref propietario);
                Assert.Equal("nomina", cliente.AS_GetProviderNames());
                Assert.True(File.Exists(Path.Combine(Carpeta, "E01.db")));
            }
        }

        [Fact]
        public void EjecutarSQL_devuelve_la_fila_o_1_y_el_error_como_texto()
        {
            using (var cliente = Cliente())
            {
                object salida;
                string error;
                // The first ? binds "Sr. " and the second binds "OPERA", so the concatenation
                // yields Sr. Operario.
                Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT ? || nom_usua FROM usuarios WHERE cod_usua = ?", "Sr. ", "OPERA" }, out salida, out error));
                Assert.Equal(new object[] { "Sr. Operario" }, (object[])salida);
                Assert.Equal("", error);
                // Unlike AS_Execute, a SQL error here returns 1 with the message in error and
                // throws nothing.
                Assert.Equal(1, cliente.EjecutarSQL(new object[] { "SELECT * FROM nada" }, out salida, out error));
                Assert.Contains("no such table: nada", error);
            }
        }

        [Fact]
        public void Una_llamada_sin_ingreso_lanza_COMException_con_el_mensaje_del_servidor()
        {
            // ProgramLogin is never called, so the server rejects the call and its fault text
            // reaches the COMException message unchanged.
            using (var cliente = new KNmRhitu())
            {
                cliente.Set_Appserver("SISTEMA", Direccion);
                Assert.Equal("Sesión sin ingreso", Assert.Throws<COMException>(() => cliente.AS_GetProviderNames()).Message);
            }
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            var cliente = Cliente();
            cliente.Dispose();
            // After Dispose the client still answers with a COMException, whose message starts
            // with the .NET exception type name.
            Assert.StartsWith("System.ObjectDisposedException", Assert.Throws<COMException>(() => cliente.BuscarFechaServidor()).Message);
        }
    }
}
