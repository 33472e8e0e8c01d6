/*
 * Declares the COM-visible contract that COM clients call; KNmRhitu implements it by forwarding
 * the program calls to the matching operations of a WCF service channel.
 */
namespace KNmRhituBD
{
    using System;
    using System.Runtime.InteropServices;

    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.Guid("8631656F-478E-4A3C-91A9-5988837FE476")]
    public interface IKactusComService
    {
        /// Metodo ppal, llamado desde el crear objeto
        void Set_Appserver(string valueA, string valueB);

        /// Metodos del Programa
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out  object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        /// <summary>
        /// pDataIN must hold an object array; after a communication error the implementation
        /// reconnects, logs in again and sends the statement once more.
        /// </summary>
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
