/*
 * COM-visible contract implemented by KBpPeCap. Set_Appserver must be called before any other
 * member, because it opens the channel they use. ProgramLogin's input is kept so a lost connection
 * can be rebuilt and logged in again.
 */
using System;
using System.Runtime.InteropServices;

namespace KBpPeCapBD
{
    [ComVisible(true)]
    [Guid("E5EA7183-57FB-462F-9E5B-0A361C3085C6")]
    public interface IKBpPeCap
    {
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// Returns 1 on a failed connection, with the reason in p_txtError.
        /// </summary>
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
