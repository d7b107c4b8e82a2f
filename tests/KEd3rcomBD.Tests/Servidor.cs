using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using KEd3rcomBD;
using Xunit;

namespace KEd3rcomBD.Tests
{
	// Arranca el servidor sustituto KEd3rcomWCF en un puerto libre de loopback y lo termina al final.
	public class Servidor : IDisposable
	{
		public readonly string Direccion = "127.0.0.1:" + PuertoLibre();
		private readonly ConcurrentQueue<string> salida = new ConcurrentQueue<string>();
		private readonly Process proceso;

		public Servidor(int inactividad)
		{
			ProcessStartInfo inicio = new ProcessStartInfo("mono", "KEd3rcomWCF/KEd3rcomWCF.exe net.tcp://" + this.Direccion + "/KEd3rcom " + inactividad + " empleados,nomina");
			// The relative path to KEd3rcomWCF.exe resolves from the test output folder.
			inicio.WorkingDirectory = AppContext.BaseDirectory;
			inicio.RedirectStandardOutput = true;
			this.proceso = Process.Start(inicio);
			this.proceso.OutputDataReceived += (sender, e) => this.salida.Enqueue(e.Data);
			// Reading starts only after the handler is attached, so the "Escuchando en" line
			// cannot be missed.
			this.proceso.BeginOutputReadLine();
			Assert.True(this.Escribio("Escuchando en net.tcp://" + this.Direccion + "/KEd3rcom"), "el servidor sustituto no arranco");
		}

		public static int PuertoLibre()
		{
			TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
			libre.Start();
			int puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
			libre.Stop();
			return puerto;
		}

		// El listener net.tcp de Mono a veces no atiende, hasta que el cliente se rinde al minuto, una conexion
		// que llega justo cuando se cierra otra sesion: cada cliente nuevo espera un poco antes de abrir la suya.
		public KEd3rcom Nuevo()
		{
			Thread.Sleep(300);
			KEd3rcom kactus = new KEd3rcom();
			kactus.Set_Appserver(this.Direccion, "KEd3rcom");
			return kactus;
		}

		public KEd3rcom Conectar(string usuario)
		{
			KEd3rcom kactus = this.Nuevo();
			// The login result is ignored on purpose, so a rejected login still gives back a
			// client, which Reconexion_ConLoginRechazado needs.
			kactus.ProgramLogin(new object[] { usuario, "clave" }, out object datos, out string error);
			return kactus;
		}

		public bool Escribio(string linea)
		{
			// This matches a whole output line exactly, not a substring, and gives up after 30
			// seconds.
			return SpinWait.SpinUntil(() => this.salida.Contains(linea), 30000);
		}

		public void Dispose()
		{
			this.proceso.Kill();
			// This waits for the exit so the process and its port are gone before the call
			// returns.
			this.proceso.WaitForExit();
		}
	}

	public class ServidorLargo : Servidor
	{
		/// <summary>
		/// 600 seconds keeps sessions from idling out during these tests.
		/// </summary>
		public ServidorLargo() : base(600)
		{
		}
	}

	public class ServidorCorto : Servidor
	{
		/// <summary>
		/// 2 seconds is short enough for InactividadTests to pass the limit with a 3 second sleep.
		/// </summary>
		public ServidorCorto() : base(2)
		{
		}
	}
}
