using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Text;
using KEd3rcomBD;
using Midas;
using Xunit;

namespace KEd3rcomBD.Tests
{
	/// <summary>
	/// ServidorLargo's 600 s idle limit keeps the shared server from aborting sessions during these
	/// tests.
	/// </summary>
	public class TrabajosTests : IClassFixture<ServidorLargo>
	{
		private readonly ServidorLargo servidor;

		public TrabajosTests(ServidorLargo servidor)
		{
			this.servidor = servidor;
		}

		private static string Paquete(object paquete)
		{
			return Encoding.UTF8.GetString((byte[])paquete);
		}

		[Fact]
		public void ProgramLogin_DevuelveLosDatosDelServidor()
		{
			using KEd3rcom kactus = this.servidor.Nuevo();
			// datos holds the logged-in user followed by the server's DateTime.
			Assert.Equal(0, kactus.ProgramLogin(new object[] { "juan", "clave" }, out object datos, out string error));
			Assert.Equal("juan", ((object[])datos)[0]);
			Assert.IsType<DateTime>(((object[])datos)[1]);
		}

		[Fact]
		public void ProgramLogin_RechazadoOInalcanzable()
		{
			using KEd3rcom kactus = this.servidor.Nuevo();
			// An empty user is refused with result 1 and the message in error.
			Assert.Equal(1, kactus.ProgramLogin(new object[] { "", "clave" }, out object datos, out string error));
			Assert.Equal("Usuario no valido", error);

			using KEd3rcom perdido = new KEd3rcom();
			// PuertoLibre releases the port again, so nothing listens on it.
			perdido.Set_Appserver("127.0.0.1:" + Servidor.PuertoLibre(), "KEd3rcom");
			// An unreachable server still returns 0, with datos set to 0 and the connection error
			// text in error.
			Assert.Equal(0, perdido.ProgramLogin(new object[] { "juan", "clave" }, out datos, out error));
			Assert.Equal(0, datos);
			Assert.Contains("connect", error);
		}

		[Fact]
		public void Lectura_PorProveedor()
		{
			using KEd3rcom kactus = this.servidor.Conectar("juan");
			IAppServer appServer = kactus;
			object ownerData = null;
			object parametros = new object[] { "p1", 5 };
			// Params {"p1", 5} is joined with commas, giving "empleados|select 1|p1,5". RecsOut
			// echoes Count 7, and OwnerData comes back as the session user.
			Assert.Equal("empleados|select 1|p1,5", Paquete(appServer.AS_GetRecords("empleados", 7, out int registros, 0, "select 1", ref parametros, ref ownerData)));
			Assert.Equal(7, registros);
			Assert.Equal("juan", ownerData);
			// ownerData is now "juan" from the previous call, so it becomes the packet's only
			// part.
			Assert.Equal("nomina|juan", Paquete(appServer.AS_GetParams("nomina", ref ownerData)));
			Assert.Equal("nomina|fila|1|juan", Paquete(appServer.AS_RowRequest("nomina", "fila", 1, ref ownerData)));
			Assert.Equal("empleados|a|b", Paquete(appServer.AS_DataRequest("empleados", new object[] { "a", "b" })));
			Assert.Equal("empleados,nomina", appServer.AS_GetProviderNames());
		}

		[Fact]
		public void Escritura_PorProveedor()
		{
			using KEd3rcom kactus = this.servidor.Conectar("juan");
			IAppServer appServer = kactus;
			object ownerData = null;
			// The server returns null, which arrives as DBNull.Value. It also prints the user, the
			// delta length 3 and the provider, and Escribio waits for that line.
			Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("nomina", new byte[] { 1, 2, 3 }, -1, out int errores, ref ownerData));
			Assert.Equal(0, errores);
			Assert.True(this.servidor.Escribio("juan 3 nomina"));
			object parametros = null;
			appServer.AS_Execute("nomina", "delete from nomina", ref parametros, ref ownerData);
			// The server writes CommandText back into Params.
			Assert.Equal("delete from nomina", parametros);
		}

		[Fact]
		public void EntradasNulas_SeEnvianVacias()
		{
			using KEd3rcom kactus = this.servidor.Conectar("juan");
			// DBNull.Value reaches the server as one empty entry, so the count is 1 and the output
			// is the user, the still-empty company and "".
			Assert.Equal(1, kactus.Generic(DBNull.Value, out object salida));
			Assert.Equal(new object[] { "juan", "", "" }, salida);
			object parametros = DBNull.Value;
			object ownerData = null;
			// A null CommandText and DBNull params each become an empty part.
			Assert.Equal("empleados||", Paquete(kactus.AS_GetRecords("empleados", 1, out int registros, 0, null, ref parametros, ref ownerData)));
			Assert.Equal("empleados|", Paquete(kactus.AS_DataRequest("empleados", DBNull.Value)));
		}

		[Fact]
		public void FallaDelServidor_LlegaComoCOMException()
		{
			using KEd3rcom kactus = this.servidor.Conectar("juan");
			Assert.Equal("Codigo de programa vacio", Assert.Throws<COMException>(() => kactus.ActualizarSalidas("")).Message);
			object ownerData = null;
			// "clientes" is not among the provider names the fixture passed (empleados, nomina).
			Assert.Equal("Proveedor desconocido: clientes", Assert.Throws<COMException>(() => kactus.AS_GetParams("clientes", ref ownerData)).Message);
		}

		[Fact]
		public void Generic_DevuelveLaSesionYLaEntrada()
		{
			using KEd3rcom kactus = this.servidor.Conectar("juan");
			Assert.Equal(2, kactus.Generic(new object[] { "a", 1 }, out object salida));
			// The output is the session user and company followed by the input.
			Assert.Equal(new object[] { "juan", "", "a", 1 }, salida);
		}

		[Fact]
		public void BuscarFechaServidor_DevuelveSuReloj()
		{
			using KEd3rcom kactus = this.servidor.Conectar("juan");
			// The server runs as a local process, so its clock is compared with the test's clock
			// within a minute.
			Assert.InRange(kactus.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		}

		[Fact]
		public void ActualizarSalidas_RegistraElPrograma()
		{
			using KEd3rcom kactus = this.servidor.Conectar("juan");
			kactus.ActualizarSalidas("NOM01");
			Assert.True(this.servidor.Escribio("juan NOM01"));
		}

		[Fact]
		public void BuscarPathProgramaArreglo_UnaRutaPorPrograma()
		{
			using KEd3rcom kactus = this.servidor.Conectar("juan");
			kactus.BuscarPathProgramaArreglo(new object[] { "NOM01", "RH02" }, "C:/kactus", "A", "juan", out object salida);
			// Each path is pStParams, then "/", then the program code.
			Assert.Equal(new object[] { "C:/kactus/NOM01", "C:/kactus/RH02" }, salida);
		}

		[Fact]
		public void GenerarRMT_CuentaLaEntrada()
		{
			using KEd3rcom kactus = this.servidor.Conectar("juan");
			Assert.Equal(3, kactus.GenerarRMT(new object[] { "a", "b", "c" }));
		}

		[Fact]
		public void AsignaEmpresa_QuedaEnLaSesion()
		{
			using KEd3rcom kactus = this.servidor.Conectar("juan");
			kactus.AsignaEmpresa(new object[] { "EMP1" });
			kactus.Generic(new object[0], out object salida);
			// Empty input gives only the session user and the company set just before.
			Assert.Equal(new object[] { "juan", "EMP1" }, salida);
		}

		[Fact]
		public void EjecutarSQL_DevuelveLaSesionYLaEntrada()
		{
			using KEd3rcom kactus = this.servidor.Conectar("juan");
			Assert.Equal(0, kactus.EjecutarSQL(new object[] { "select 1" }, out object salida, out string error));
			Assert.Equal(new object[] { "juan", "", "select 1" }, salida);
			Assert.Equal("", error);
		}

		// Tras un tiempo agotado el servidor pudo haber hecho ya la escritura: no se envia otra vez.
		[Fact]
		public void TiempoAgotado_NoRepiteLaEscritura()
		{
			using KEd3rcom kactus = this.servidor.Conectar("eva");
			TiempoMinimo(kactus);
			Assert.Throws<COMException>(() => kactus.EjecutarSQL(new object[] { "update nomina" }, out object salida, out string error));
			using KEd3rcom otro = this.servidor.Conectar("eva");
			TiempoMinimo(otro);
			object ownerData = null;
			Assert.Throws<COMException>(() => otro.AS_ApplyUpdates("nomina", new byte[] { 1 }, -1, out int errores, ref ownerData));
		}

		/// <summary>
		/// This reads KEd3rcom's private field "com" by reflection as an IContextChannel. The
		/// 1-tick timeout makes the next call through it time out.
		/// </summary>
		private static void TiempoMinimo(KEd3rcom kactus)
		{
			((IContextChannel)typeof(KEd3rcom).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kactus)).OperationTimeout = TimeSpan.FromTicks(1);
		}

		[Fact]
		public void Dispose_CierraLaSesion()
		{
			KEd3rcom kactus = this.servidor.Conectar("juan");
			kactus.Dispose();
			// After Dispose, a call throws a COMException whose message names
			// ObjectDisposedException.
			Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => kactus.GenerarRMT(new object[] { "a" })).Message);
		}
	}
}
