namespace KNmRhituBD.Tests
{
    using System;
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
        public void AS_GetRecords_y_EjecutarSQL_reconectan_y_repiten_el_ingreso()
        {
            using (var cliente = Cliente())
            {
                Reiniciar();
                int filas;
                object parametros = DBNull.Value;
                cliente.AS_GetRecords("Usuarios", -1, out filas, 0, "SELECT * FROM usuarios", ref parametros, ref propietario);
                Assert.Equal(2, filas);

                Reiniciar();
                object salida;
                string error;
                Assert.Equal(0, cliente.EjecutarSQL(new object[] { "SELECT count(*) FROM programas" }, out salida, out error));
                Assert.Equal(new object[] { 2L }, (object[])salida);
            }
        }

        [Fact]
        public void Un_ingreso_repetido_rechazado_lanza_COMException_con_su_texto()
        {
            using (var cliente = Cliente("OPERA", "opera1"))
            {
                object salida;
                string error;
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
                Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", e.Message);
            }
        }
    }
}
