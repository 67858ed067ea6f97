// Ejemplo: hace la parte del cliente Delphi de Kactus, que carga KBpPeCap por COM.
// Uso: mono Cliente.exe SERVIDOR:PUERTO SERVICIO USUARIO TEXTO
using System;
using System.Text;
using KBpPeCapBD;

namespace Cliente
{
    class Cliente
    {
        static int Main(string[] args)
        {
            // The finally disposes the client even when an argument is missing, because args are
            // only read inside the try.
            KBpPeCap servidor = new KBpPeCap();
            try
            {
                servidor.Set_Appserver(args[0], args[1]);

                object datosOUT;
                string error;
                // A result of 1 means the login failed; provider calls made without a login fail
                // on the server.
                if (servidor.ProgramLogin(new object[] { args[2] }, out datosOUT, out error) == 1)
                {
                    Console.WriteLine("Error de ingreso: " + error);
                    return 1;
                }
                // On success the first element holds the user name.
                Console.WriteLine("Usuario: " + ((object[])datosOUT)[0]);

                //Envía el texto como paquete de datos al proveedor y lo lee de nuevo
                object ownerData = null;
                int errores;
                // The UTF-8 bytes become the provider's packet, so reading them back with UTF-8
                // gives the original text.
                servidor.AS_ApplyUpdates("dspEjemplo", Encoding.UTF8.GetBytes(args[3]), 0, out errores, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: " + errores + " errores");

                object parametros = DBNull.Value;
                int registros;
                object paquete = servidor.AS_GetRecords("dspEjemplo", -1, out registros, 0, null, ref parametros, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + Encoding.UTF8.GetString((byte[])paquete));

                Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());
                return 0;
            }
            finally
            {
                servidor.Dispose();
            }
        }
    }
}
