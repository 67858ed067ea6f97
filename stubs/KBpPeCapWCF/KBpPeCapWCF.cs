// Stand-in: ocupa el lugar del servidor de aplicaciones de Kactus, que no se puede obtener aquí.
// Sirve el contrato IKBpPeCapWCF de la librería en net.tcp://localhost:PUERTO/KBpPeCapWCF, con seguridad de transporte como el cliente
// y con una instancia por sesión. Uso: mono KBpPeCapWCF.exe [PUERTO] (8523 por omisión).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using KBpPeCapBD.ServiceReference;

namespace KBpPeCapWCF
{
    //Mono sólo envía al cliente el mensaje de una FaultException con IncludeExceptionDetailInFaults
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KBpPeCapWCF : IWcfService
    {
        //Paquetes de datos por nombre de proveedor, compartidos por todas las sesiones
        static readonly ConcurrentDictionary<string, byte[]> proveedores = new ConcurrentDictionary<string, byte[]>();

        string usuario;

        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(KBpPeCapWCF));
            host.AddServiceEndpoint(typeof(IWcfService), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/KBpPeCapWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Abrir(puerto);
            Console.WriteLine("KBpPeCapWCF escuchando en net.tcp://localhost:" + puerto + "/KBpPeCapWCF");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        void VerificarSesion()
        {
            if (usuario == null)
                throw new FaultException("La sesión no ha iniciado: llame primero a ProgramLogin");
        }

        byte[] Paquete(string ProviderName)
        {
            VerificarSesion();
            byte[] paquete;
            if (!proveedores.TryGetValue(ProviderName, out paquete))
                throw new FaultException("El proveedor " + ProviderName + " no existe");
            return paquete;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuarioIN = Convert.ToString(pDataIN[0]);
            pDataOUT = null;
            pStError = "";
            if (usuarioIN == "")
            {
                pStError = "Debe indicar el usuario";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            VerificarSesion();
            proveedores[ProviderName] = (byte[])Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            byte[] paquete = Paquete(ProviderName);
            RecsOut = 1;
            return paquete;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Paquete(ProviderName);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            VerificarSesion();
            return string.Join(",", proveedores.Keys.OrderBy(n => n));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Paquete(ProviderName);
            return OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Paquete(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Paquete(ProviderName);
            OwnerData = CommandText;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            VerificarSesion();
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            VerificarSesion();
            Console.WriteLine("Salida del programa " + pStCodProg + " del usuario " + usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            VerificarSesion();
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            VerificarSesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            VerificarSesion();
            Console.WriteLine("Empresa " + pDataIN[0] + " asignada al usuario " + usuario);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            VerificarSesion();
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
