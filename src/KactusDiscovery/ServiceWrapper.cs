namespace KNmRhituBD.KactusDiscovery
{
    using System;
    using System.ServiceModel;

    /// <summary>
    /// Crea el canal de comunicación con el WCF de un sistema.
    /// </summary>
    /// <typeparam name="T">Contrato del servicio.</typeparam>
    public class ServiceWrapper<T>
    {
        /// <summary>
        /// Canal creado por la fábrica; implementa IClientChannel.
        /// </summary>
        public T Channel { get; private set; }

        #region ServiceWrapper
        /// <summary>
        /// Arma la dirección del servicio y crea el canal.
        /// </summary>
        /// <param name="valueA">Nombre del sistema</param>
        /// <param name="valueB">Dirección del WCF o IP (host:puerto)</param>
        public ServiceWrapper(string valueA, string valueB)
        {
            // Una dirección completa se usa tal cual; un host o IP se completa con el sistema.
            string direccion = valueB.Contains("://") ? valueB : "net.tcp://" + valueB + "/" + valueA;
            // El contrato exige sesión; la seguridad de Windows no está disponible.
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), direccion).CreateChannel();
        }
        #endregion
    }
}
