namespace KNmRhituBD.Ejemplo
{
    using System;

    /// <summary>
    /// Cliente de ejemplo: usa KNmRhitu como lo haría un cliente COM.
    /// </summary>
    public class Program
    {
        #region Main
        /// <summary>
        /// Uso: Ejemplo.exe sistema dirección usuario clave consulta
        /// </summary>
        public static int Main(string[] args)
        {
            using (var servidor = new KNmRhitu())
            {
                servidor.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
                {
                    Console.WriteLine(error);
                    return 1;
                }
                Console.WriteLine(servidor.BuscarFechaServidor());
                int filas;
                object parametros = DBNull.Value, propietario = null;
                Console.WriteLine(servidor.AS_GetRecords("Consulta", -1, out filas, 0, args[4], ref parametros, ref propietario));
                return 0;
            }
        }
        #endregion
    }
}
