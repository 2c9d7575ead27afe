/*
 * Declares the COM-visible contract that COM clients program against, under a fixed interface
 * GUID. It covers choosing the server endpoint, logging in, and the generic, SQL, date and
 * program-path calls. Most inputs are typed object so a client can pass a variant array.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPcresBD
{
    #region INTERFACE
    /// <summary>
    /// Interface del User Defined Type KNmPcres
    /// </summary>
    [Guid("55B891FE-679D-4F0D-87C0-EB7DC2BD546F"),
    ComVisible(true)//Contrato para el interface de Com
    ]

    public interface IKNmPcres
    {
        // Metodos de IKNmPcres
        void Set_Appserver(string valueA, string valueB);
        /// <summary>
        /// Returns the service's result code, or 1 when the connection fails, with the reason in
        /// p_txtError.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
    #endregion INTERFACE
}
