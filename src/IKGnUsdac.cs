/*
 * Declares the COM-visible interface, under a fixed GUID, through which COM clients set the
 * application server address, log in and call the other service operations; KGnUsdac implements it
 * by relaying each call over its WCF channel.
 */
using System;

namespace KGnUsdacBD
{
    [System.Runtime.InteropServices.ComVisible(true)]

    [System.Runtime.InteropServices.Guid("88DCDC14-A25E-42BA-A724-54D5A92FA285")]

    public interface IKGnUsdac
    {
        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
