// Stand-in del servidor de aplicaciones: abre el servicio de prueba para la biblioteca.
namespace KNmRhituBD.KNmRhituWCF
{
    using System;
    using System.IO;
    using System.ServiceModel;
    using Mono.Data.Sqlite;

    /// <summary>
    /// Host del servicio de prueba; guarda la carpeta de datos de sus sesiones.
    /// </summary>
    public class Servidor : ServiceHost
    {
        /// <summary>
        /// Carpeta que tiene sistema.db, las bases de las empresas y los archivos .RMT.
        /// </summary>
        public readonly string Carpeta;

        private Servidor(string carpeta) : base(typeof(ServicioKNmRhitu))
        {
            Carpeta = carpeta;
        }

        #region Abrir
        /// <summary>
        /// Crea sistema.db cuando no existe y abre el servicio en la dirección dada.
        /// </summary>
        /// <param name="direccion">Dirección net.tcp del servicio.</param>
        /// <param name="carpeta">Carpeta de datos.</param>
        public static ServiceHost Abrir(string direccion, string carpeta)
        {
            string archivo = Path.Combine(carpeta, "sistema.db");
            if (!File.Exists(archivo))
            {
                using (var lector = new StreamReader(typeof(Servidor).Assembly.GetManifestResourceStream("datos.sql")))
                using (var conexion = ServicioKNmRhitu.Conectar(archivo))
                using (var comando = new SqliteCommand(lector.ReadToEnd(), conexion))
                    comando.ExecuteNonQuery();
            }
            var host = new Servidor(carpeta);
            host.AddServiceEndpoint(typeof(KNmRhituBD.ServiceReference.IKNmRhituWCF), new NetTcpBinding(SecurityMode.None), direccion);
            host.Open();
            return host;
        }
        #endregion

        #region Main
        /// <summary>
        /// Uso: KNmRhituWCF.exe dirección [carpeta de datos]. Se detiene con Enter.
        /// </summary>
        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(args[0], args.Length > 1 ? args[1] : Directory.GetCurrentDirectory());
            Console.WriteLine("Escuchando en " + args[0] + "; Enter para terminar");
            Console.ReadLine();
            host.Close();
        }
        #endregion
    }
}
