using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using KEd3rcomBD;
using Xunit;

namespace KEd3rcomBD.Tests
{
	// El servidor sustituto aborta la sesion inactiva por mas de 2 segundos.
	public class InactividadTests : IClassFixture<ServidorCorto>
	{
		private readonly ServidorCorto servidor;

		public InactividadTests(ServidorCorto servidor)
		{
			this.servidor = servidor;
		}

		[Fact]
		public void EjecutarSQL_ReconectaYRepite()
		{
			using KEd3rcom kactus = this.servidor.Conectar("ana");
			kactus.AsignaEmpresa(new object[] { "EMP1" });
			// 3000 ms is past the 2 s limit plus the server's 500 ms check interval, so the
			// session is already aborted.
			Thread.Sleep(3000);
			Assert.Equal(0, kactus.EjecutarSQL(new object[] { "select 1" }, out object salida, out string error));
			// The new session repeats only the login, so the company set by AsignaEmpresa is back
			// to "".
			Assert.Equal(new object[] { "ana", "", "select 1" }, salida);
		}

		[Fact]
		public void AS_GetRecords_ReconectaYRepite()
		{
			using KEd3rcom kactus = this.servidor.Conectar("ana");
			Thread.Sleep(3000);
			object parametros = "p1";
			object ownerData = null;
			Assert.Equal("nomina|q|p1", Encoding.UTF8.GetString((byte[])kactus.AS_GetRecords("nomina", 1, out int registros, 0, "q", ref parametros, ref ownerData)));
			Assert.Equal("ana", ownerData);
		}

		[Fact]
		public void Generic_NoReconecta()
		{
			KEd3rcom kactus = this.servidor.Conectar("ana");
			Thread.Sleep(3000);
			Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => kactus.Generic(new object[] { "a" }, out object salida)).Message);
		}

		[Fact]
		public void Reconexion_ConLoginRechazado()
		{
			using KEd3rcom kactus = this.servidor.Conectar("");
			Thread.Sleep(3000);
			// The empty user is refused again when the session is reopened, and the server's
			// message becomes the COMException message.
			Assert.Equal("Usuario no valido", Assert.Throws<COMException>(() => kactus.EjecutarSQL(new object[] { "select 1" }, out object salida, out string error)).Message);
		}
	}
}
