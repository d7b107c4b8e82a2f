// Stand-in for the Kactus KEd3rcomWCF application server, which this project does not rebuild: a plain
// net.tcp service on Mono whose answers are computed from each call's inputs and the session's state.
// Run: mono KEd3rcomWCF.exe <net.tcp address> <idle seconds> <provider names, comma-separated>
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Text;
using System.Threading;
using System.Xml;
using KEd3rcomBD.ServiceReference;

namespace KEd3rcomWCF
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
	public class Servidor : IKEd3rcomWCF
	{
		private static string[] proveedores;
		private string usuario = "";
		private string empresa = "";

		public static void Main(string[] args)
		{
			proveedores = args[2].Split(',');
			ServiceHost host = new ServiceHost(typeof(Servidor));
			ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKEd3rcomWCF), new NetTcpBinding(SecurityMode.None), args[0]);
			endpoint.Behaviors.Add(new Inactividad(TimeSpan.FromSeconds(int.Parse(args[1]))));
			host.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;
			host.Open();
			Console.WriteLine("Escuchando en " + args[0]);
			Thread.Sleep(Timeout.Infinite);
		}

		private static string Texto(object valor)
		{
			object[] arreglo = valor as object[];
			return arreglo == null ? Convert.ToString(valor) : string.Join(",", Array.ConvertAll(arreglo, Texto));
		}

		// Paquete de datos DataSnap: los bytes del proveedor y de lo que se le pidio.
		private static byte[] Paquete(string proveedor, params object[] partes)
		{
			if (Array.IndexOf(proveedores, proveedor) < 0)
			{
				throw new FaultException("Proveedor desconocido: " + proveedor);
			}
			return Encoding.UTF8.GetBytes(proveedor + "|" + string.Join("|", Array.ConvertAll(partes, Texto)));
		}

		private object[] Sesion(object[] pDataIN)
		{
			object[] salida = new object[pDataIN.Length + 2];
			salida[0] = this.usuario;
			salida[1] = this.empresa;
			pDataIN.CopyTo(salida, 2);
			return salida;
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			Paquete(ProviderName);
			ErrorCount = 0;
			Console.WriteLine(this.usuario + " " + ((byte[])Delta).Length + " " + ProviderName);
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			RecsOut = Count;
			OwnerData = this.usuario;
			return Paquete(ProviderName, CommandText, Params);
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			return Paquete(ProviderName, Data);
		}

		public object AS_GetProviderNames()
		{
			return string.Join(",", proveedores);
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			return Paquete(ProviderName, OwnerData);
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			return Paquete(ProviderName, Row, RequestType, OwnerData);
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			Paquete(ProviderName);
			Params = CommandText;
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			string usuario = Texto(pDataIN[0]);
			pDataOUT = null;
			pStError = "";
			if (string.IsNullOrEmpty(usuario))
			{
				pStError = "Usuario no valido";
				return 1;
			}
			this.usuario = usuario;
			pDataOUT = new object[] { this.usuario, DateTime.Now };
			return 0;
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			pDataOUT = Sesion(pDataIN);
			return pDataIN.Length;
		}

		public DateTime BuscarFechaServidor()
		{
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			if (string.IsNullOrEmpty(pStCodProg))
			{
				throw new FaultException("Codigo de programa vacio");
			}
			Console.WriteLine(this.usuario + " " + pStCodProg);
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			pDataOUT = Array.ConvertAll(pArrPrograma, codigo => (object)(pStParams + "/" + codigo));
		}

		public int GenerarRMT(object[] pDataIN)
		{
			return pDataIN.Length;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			this.empresa = Texto(pDataIN[0]);
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			pDataOUT = Sesion(pDataIN);
			pStError = "";
			return 0;
		}
	}

	// Aborta cada sesion inactiva por mas del tiempo dado, como el tiempo de inactividad del servidor real, y pone
	// RelatesTo en las respuestas de falla, que Mono omite. Aborta desde un hilo propio y no en la llamada siguiente: el
	// listener de Mono pierde a veces la conexion que llega mientras cierra otra, y el cliente reconecta enseguida.
	public class Inactividad : IEndpointBehavior, IDispatchMessageInspector
	{
		private readonly TimeSpan limite;
		private readonly Dictionary<IContextChannel, DateTime> ultimas = new Dictionary<IContextChannel, DateTime>();

		public Inactividad(TimeSpan limite)
		{
			this.limite = limite;
			new Thread(this.Revisar) { IsBackground = true }.Start();
		}

		private void Revisar()
		{
			while (true)
			{
				Thread.Sleep(500);
				lock (this.ultimas)
				{
					foreach (IContextChannel canal in new List<IContextChannel>(this.ultimas.Keys))
					{
						if (DateTime.Now - this.ultimas[canal] > this.limite)
						{
							this.ultimas.Remove(canal);
							canal.Abort();
						}
					}
				}
			}
		}

		public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
		{
			lock (this.ultimas)
			{
				this.ultimas[OperationContext.Current.Channel] = DateTime.Now;
			}
			return request.Headers.MessageId;
		}

		public void BeforeSendReply(ref Message reply, object correlationState)
		{
			if (reply != null && reply.Headers.RelatesTo == null)
			{
				reply.Headers.RelatesTo = (UniqueId)correlationState;
			}
		}

		public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
		{
			endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
		}

		public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
		{
		}

		public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
		{
		}

		public void Validate(ServiceEndpoint endpoint)
		{
		}
	}
}
