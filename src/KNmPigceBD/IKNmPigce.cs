/*
 * Exposes to COM the calls KNmPigce relays over a WCF channel; Set_Appserver must come first, as
 * it builds that channel.
 */
namespace KNmPigceBD
{
    using System;
    using System.Runtime.InteropServices;
	
    [Guid("FD70FFFC-EBB0-43C6-8D87-930885976ECE"), ComVisible(true)]
    public interface IKNmPigce
    {
        void Set_Appserver(string host, string port);

        /// <summary>
        /// KNmPigce returns 1 on failure, including when the server cannot be reached.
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
