// Hace la parte del cliente Delphi DataSnap: crea KEd3rcom y lo llama como lo haria por COM.
// Uso: dotnet run --project examples/Cliente -- <host:puerto> <servicio> <usuario> <clave>
using System;
using System.Text;
using KEd3rcomBD;
using Midas;

class Cliente
{
	static void Main(string[] args)
	{
		using (KEd3rcom kactus = new KEd3rcom())
		{
			kactus.Set_Appserver(args[0], args[1]);
			object datos;
			string error;
			int resultado = kactus.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
			Console.WriteLine("ProgramLogin: " + resultado + " " + error);
			object[] login = datos as object[];
			// An unreachable server still returns 0, with datos set to 0 and the message in error,
			// so success also needs an object[] in datos.
			if (resultado != 0 || login == null)
			{
				return;
			}
			Console.WriteLine("Datos del login: " + string.Join(", ", login));
			IAppServer appServer = kactus;
			string proveedores = appServer.AS_GetProviderNames().ToString();
			Console.WriteLine("Proveedores: " + proveedores);
			string proveedor = proveedores.Split(',')[0];
			int registros;
			// With DBNull for no parameters, the parameters go as an empty entry.
			object parametros = DBNull.Value;
			object ownerData = null;
			byte[] paquete = (byte[])appServer.AS_GetRecords(proveedor, 10, out registros, 0, "select * from " + proveedor, ref parametros, ref ownerData);
			Console.WriteLine("AS_GetRecords: " + registros + " registros, paquete " + Encoding.UTF8.GetString(paquete) + ", OwnerData " + ownerData);
			Console.WriteLine("BuscarFechaServidor: " + kactus.BuscarFechaServidor());
		}
	}
}
