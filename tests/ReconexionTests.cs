/*
 * Restarts the test service in the middle of a session with Reiniciar, which aborts the host,
 * breaks the client's channel and makes the server forget its login and company base. The tests
 * check that AS_GetRecords reconnects and logs in again with the credentials of the last
 * ProgramLogin. They also check that ProgramLogin and Generic report the failure, and that
 * AS_ApplyUpdates and EjecutarSQL are not resent after the break. Port 8612 keeps these hosts
 * apart from those of LlamadasTests.
 */
namespace KNmRhituBD.Tests
{
    using System;
    using System.Data;
    using System.IO;
    using System.Runtime.InteropServices;
    using Xunit;

    /// <summary>
    /// Canal caído: el stand-in se reinicia y KNmRhitu crea otro canal y repite el ingreso.
    /// </summary>
    public class ReconexionTests : ConServidor
    {
        private object propietario;

        public ReconexionTests() : base(8612) { }

        [Fact]
        public void AS_GetRecords_reconecta_y_repite_el_ingreso()
        {
            using (var cliente = Cliente())
            {
                // The old session is gone, so the query returns 2 rows only if the client opens a
                // new channel and repeats the login.
                Reiniciar();
                int filas;
                object parametros = DBNull.Value;
                cliente.AS_GetRecords("Usuarios", -1, out filas, 0, "SELECT * FROM usuarios", ref parametros, ref propietario);
                Assert.Equal(2, filas);
            }
        }

        [Fact]
        public void ProgramLogin_con_el_canal_caido_devuelve_1_y_el_error()
        {
            using (var cliente = Cliente())
            {
                Reiniciar();
                object datos;
                string error;
                // A login on the broken channel returns 1 and a non-empty error instead of
                // throwing.
                Assert.Equal(1, cliente.ProgramLogin(new object[] { "ADMIN", "admin1" }, out datos, out error));
                Assert.NotEmpty(error);
            }
        }

        [Fact]
        public void AS_ApplyUpdates_y_EjecutarSQL_reconectan_sin_reenviar_tras_un_timeout()
        {
            using (var cliente = Cliente())
            {
                object parametros = null, salida;
                string error;
                int errores;
                cliente.AS_Execute("", "CREATE TABLE cargos (codigo INTEGER PRIMARY KEY, nombre TEXT)", ref parametros, ref propietario);
                var datos = new DataSet();
                datos.Tables.Add("cargos").Columns.Add("codigo", typeof(long));
                datos.Tables[0].Columns.Add("nombre");
                datos.Tables[0].Rows.Add(1L, "Jefe");
                var delta = new StringWriter();
                // The row was never accepted, so the DiffGram marks it as an insert.
                datos.WriteXml(delta, XmlWriteMode.DiffGram);

                Reiniciar();
                var e = Assert.Throws<COMException>(() => cliente.AS_ApplyUpdates("cargos", delta.ToString(), -1, out errores, ref propietario));
                // The exact text is pinned: ApplyUpdates puts no space between the exception type
                // and the message, while EjecutarSQL below puts two.
                Assert.Equal("System.TimeoutExceptionEl tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
                Reiniciar();
                e = Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "INSERT INTO cargos VALUES (2, 'Auxiliar')" }, out salida, out error));
                Assert.Equal("System.TimeoutException  El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);

                // A count of 0 shows that neither the DiffGram insert nor row 2 reached the base
                // after the breaks, while this call works on the new channel.
                Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT count(*) FROM cargos" }, out salida, out error));
                Assert.Equal(new object[] { 0L }, (object[])salida);
            }
        }

        [Fact]
        public void Un_ingreso_repetido_rechazado_lanza_COMException_con_su_texto()
        {
            using (var cliente = Cliente("OPERA", "opera1"))
            {
                object salida;
                string error;
                // OPERA changes its own key, so the repeated login with the stored old key fails
                // after the restart.
                cliente.EjecutarSQL(new object[] { "UPDATE usuarios SET clave = ? WHERE cod_usua = ?", "nueva", "OPERA" }, out salida, out error);
                Reiniciar();
                int filas;
                object parametros = DBNull.Value;
                var e = Assert.Throws<COMException>(() => cliente.AS_GetRecords("Usuarios", -1, out filas, 0, "SELECT * FROM usuarios", ref parametros, ref propietario));
                Assert.Equal("Usuario o clave no válidos", e.Message);
            }
        }

        [Fact]
        public void Generic_no_reintenta_y_lanza_COMException()
        {
            using (var cliente = Cliente())
            {
                Reiniciar();
                object salida;
                var e = Assert.Throws<COMException>(() => cliente.Generic(new object[] { "SELECT 1" }, out salida));
                // Generic raises the timeout text on the first failure instead of reconnecting.
                Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
            }
        }
    }
}
