/*
 * Exposes a COM-visible object that forwards each AppServer-style call and each helper call to a
 * WCF session channel. It turns COM variants such as DBNull or single values into the object
 * arrays that the channel contract expects. Set_Appserver must run first, because it builds the
 * channel and keeps its two arguments. ProgramLogin keeps its input so that InicializaServer can
 * rebuild the channel and repeat the login. Some methods then retry once after a
 * CommunicationException, and every other error reaches COM callers as a COMException.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;
using KEd3rcomBD.ServiceReference;

namespace KEd3rcomBD
{
	/// <summary>
	/// AutoDual with a fixed Guid and ProgId lets COM clients create this class by name and call
	/// its public methods, including the AS_ ones that are not declared on IKEd3rcom.
	/// </summary>
	[ClassInterface(ClassInterfaceType.AutoDual), Guid("C0041C55-843A-4BA9-875A-92FE25C9132E"), ComVisible(true), ProgId("KEd3rcomBD.KEd3rcom")]
	public class KEd3rcom : IKEd3rcom, Midas.IAppServer, IDisposable
	{
		/// <summary>
		/// Channel proxy created by Set_Appserver and replaced on each reconnect. Until
		/// Set_Appserver runs it is null, so every call fails with a NullReferenceException, which
		/// the catch-all wraps in a COMException.
		/// </summary>
		private IKEd3rcomWCF com;
		/// <summary>
		/// Input of the last ProgramLogin call, replayed by InicializaServer when it logs in again.
		/// </summary>
		private object g_data_in;
		/// <summary>
		/// Receives the replayed login's output and error text; only g_Txterror is read afterwards,
		/// as the COMException message.
		/// </summary>
		private object g_data_out;
		private string g_Txterror;
		/// <summary>
		/// Kept so InicializaServer can build a new channel with the same two arguments after a
		/// communication failure.
		/// </summary>
		private string g_valueA;
		private string g_valueB;

		/// <summary>
		/// Appended after the exception type name in timeout and communication error messages.
		/// </summary>
		private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

		public KEd3rcom()
		{
		}

		/// <summary>
		/// Builds a new channel with the saved arguments and repeats the last login on it. It
		/// relies on Set_Appserver and ProgramLogin having run before, or it passes nulls. A result
		/// of 1 is treated as a login failure and thrown as a COMException carrying the server's
		/// error text.
		/// </summary>
		private void InicializaServer()
		{
			Set_Appserver(g_valueA, g_valueB);
			int result = this.ProgramLogin(this.g_data_in, out this.g_data_out, out this.g_Txterror);
			if (result == 1)
			{
				throw new COMException(g_Txterror);
			}
		}

		public void Set_Appserver(string valueA, string valueB)
		{
			this.g_valueA = valueA;
			this.g_valueB = valueB;
			// The wrapper's Channel is stored, not the wrapper itself; Dispose later casts that
			// channel to IClientChannel.
			ServiceWrapper<IKEd3rcomWCF> serviceWrapper = new ServiceWrapper<IKEd3rcomWCF>(valueA, valueB);
			this.com = serviceWrapper.Channel;
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			object obj;
			// FaultException derives from CommunicationException, so its catch must come first, or
			// server faults would trigger a reconnect instead of being reported.
			try
			{
				object obj2 = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (obj2 == null)
				{
					obj = DBNull.Value;
				}
				else
				{
					obj = obj2;
				}
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				// One reconnect and retry; the retried call runs inside the catch block, so a
				// second failure escapes unwrapped rather than as a COMException.
				InicializaServer();
				object obj3 = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
				if (obj3 == null)
				{
					obj = DBNull.Value;
				}
				else
				{
					obj = obj3;
				}
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + this.Message);
			}
			catch (Exception ex2)
			{
				throw new COMException(ex2.GetType().FullName + ex2.Message);
			}
			return obj;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
		{
			// Normalizes COM inputs before the call: a null CommandText becomes empty, and Params
			// always becomes an object[]. For example, Params = 5 gives {5}, DBNull gives {""},
			// and null gives {null}. An existing object[] is passed through as is.
			if (CommandText == null)
			{
				CommandText = "";
			}
			if (Params is DBNull)
			{
				Params = "";
			}
			object[] array;
			if (Params is object[] && !(Params is DBNull))
			{
				array = (object[])Params;
			}
			else
			{
				array = new object[1];
				if (Params != null)
				{
					array[0] = Params;
				}
			}
			try
			{
				object obj2 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
				// Params is reset to an empty string after each successful call, so the caller
				// never gets back the array the service may have changed.
				Params = "";
				return obj2;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				object obj3 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
				Params = "";
				return obj3;
			}
			catch (TimeoutException)
			{
				InicializaServer();
				object obj4 = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref array, ref OwnerData);
				Params = "";
				return obj4;
			}
			catch (Exception ex2)
			{
				throw new COMException(ex2.GetType().FullName + ex2.Message);
			}
		}

		public object AS_DataRequest(string ProviderName, object Data)
		{
			// The cast happens outside the try, so a Data that is neither DBNull nor an object[]
			// raises InvalidCastException directly instead of a COMException.
			object[] array;
			if (!(Data is DBNull))
			{
				array = (object[])Data;
			}
			else
			{
				array = new object[1];
				array[0] = "";
			}
			object obj;
			try
			{
				obj = this.com.AS_DataRequest(ProviderName, array);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				obj = this.com.AS_DataRequest(ProviderName, array);
			}
			catch (TimeoutException ex2)
			{
				throw new COMException(ex2.GetType().FullName + this.Message);
			}
			catch (Exception ex3)
			{
				throw new COMException(ex3.GetType().FullName + ex3.Message);
			}
			return obj;
		}

		public object AS_GetProviderNames()
		{
			object obj;
			try
			{
				obj = this.com.AS_GetProviderNames();
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				obj = this.com.AS_GetProviderNames();
			}
			catch (TimeoutException ex2)
			{
				throw new COMException(ex2.GetType().FullName + this.Message);
			}
			catch (Exception ex3)
			{
				throw new COMException(ex3.GetType().FullName + ex3.Message);
			}
			return obj;
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			object result;
			try
			{
				result = this.com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				result = this.com.AS_GetParams(ProviderName, ref OwnerData);
			}
			catch (TimeoutException ex2)
			{
				throw new COMException(ex2.GetType().FullName + this.Message);
			}
			catch (Exception ex3)
			{
				throw new COMException(ex3.GetType().FullName + ex3.Message);
			}
			return result;
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			object result;
			try
			{
				result = this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				result = this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
			}
			catch (TimeoutException ex2)
			{
				throw new COMException(ex2.GetType().FullName + this.Message);
			}
			catch (Exception ex3)
			{
				throw new COMException(ex3.GetType().FullName + ex3.Message);
			}
			return result;
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			// No retry here: a CommunicationException is reported as a COMException with its own
			// message.
			try
			{
				this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				throw new COMException(ex2.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + ex4.Message);
			}
		}

		/// <summary>
		/// Returns the service's result code. On a communication failure or timeout it does not
		/// throw: it returns 0, sets p_data_out to the boxed integer 0 and puts the exception
		/// message in p_txtError.
		/// </summary>
		public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
		{
			int result;
			try
			{
				// Saved before the call so that a later reconnect can replay this login even if
				// this attempt fails.
				this.g_data_in = p_data_in;
				object[] array;
				result = this.com.ProgramLogin((object[])p_data_in, out array, out p_txtError);
				p_data_out = array;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				p_data_out = 0;
				p_txtError = ex2.Message;
				result = 0;
			}
			catch (TimeoutException ex3)
			{
				p_data_out = 0;
				p_txtError = ex3.Message;
				result = 0;
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.Message);
			}
			return result;
		}

		/// <summary>
		/// A DBNull input is sent as {""}. Any other value is cast to object[], and that cast runs
		/// outside the try. Communication failures are not retried here.
		/// </summary>
		public int Generic(object pDataIN, out object pDataOUT)
		{
			object[] array;
			if (pDataIN is DBNull)
			{
				array = new object[1];
				array[0] = "";
			}
			else
			{
				array = (object[])pDataIN;
			}
			int result;
			try
			{
				object[] array2;
				result = this.com.Generic(array, out array2);
				pDataOUT = array2;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				throw new COMException(ex2.GetType().FullName + this.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + ex4.Message);
			}
			return result;
		}

		/// <summary>
		/// Returns the date reported by the service; the DateTime comes from the service, not the
		/// local clock.
		/// </summary>
		public DateTime BuscarFechaServidor()
		{
			DateTime result;
			try
			{
				result = this.com.BuscarFechaServidor();
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				// These helper methods put two spaces between the exception type name and the
				// message text.
				throw new COMException(ex2.GetType().FullName + "  " + this.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + "  " + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
			}
			return result;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			try
			{
				this.com.ActualizarSalidas(pStCodProg);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				throw new COMException(ex2.GetType().FullName + "  " + this.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + "  " + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
			}
		}

		public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
		{
			try
			{
				object[] array;
				this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out array);
				pDataOUT = array;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				throw new COMException(ex2.GetType().FullName + "  " + this.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + "  " + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
			}
		}

		public int GenerarRMT(object pDataIN)
		{
			int result;
			try
			{
				result = this.com.GenerarRMT((object[])pDataIN);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				throw new COMException(ex2.GetType().FullName + "  " + this.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + "  " + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
			}
			return result;
		}

		public void AsignaEmpresa(object pDataIN)
		{
			try
			{
				this.com.AsignaEmpresa((object[])pDataIN);
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException ex2)
			{
				throw new COMException(ex2.GetType().FullName + "  " + this.Message);
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + "  " + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
			}
		}

		/// <summary>
		/// The only helper that reconnects and retries after a CommunicationException. The retry
		/// casts pDataIN again, and its failure propagates unwrapped.
		/// </summary>
		public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
		{
			int result;
			try
			{
				object[] array;
				result = this.com.EjecutarSQL((object[])pDataIN, out array, out pStError);
				pDataOUT = array;
			}
			catch (FaultException ex)
			{
				throw new COMException(ex.Message);
			}
			catch (CommunicationException)
			{
				InicializaServer();
				object[] array2;
				result = this.com.EjecutarSQL((object[])pDataIN, out array2, out pStError);
				pDataOUT = array2;
			}
			catch (TimeoutException ex3)
			{
				throw new COMException(ex3.GetType().FullName + "  " + this.Message);
			}
			catch (Exception ex4)
			{
				throw new COMException(ex4.GetType().FullName + "  " + ex4.Message);
			}
			return result;
		}

		private void OnChannelFaulted(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// A faulted WCF channel throws if closed, so it is aborted instead. A healthy channel is
		/// closed gracefully. If Set_Appserver never ran, nothing is released.
		/// </summary>
		public void Dispose()
		{
			if (this.com != null)
			{
				IClientChannel channel = (IClientChannel)this.com;
				if (channel.State == CommunicationState.Faulted)
				{
					channel.Abort();
				}
				else
				{
					channel.Close();
				}
			}
		}
	}
}
