/*
 * Declares the channel setup, login and helper methods that COM clients reach through this
 * interface, which KEd3rcom implements.
 */
using System;
using System.Runtime.InteropServices;

namespace KEd3rcomBD
{
	[Guid("D9B5C2FE-8C00-4601-B21C-02F3BF6B4FDE"), ComVisible(true)]
	public interface IKEd3rcom
	{
		/// <summary>
		/// Must be called before any other member, since it creates the service channel that every
		/// other call uses.
		/// </summary>
		void Set_Appserver(string valueA, string valueB);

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
