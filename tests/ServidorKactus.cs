using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace KNmChepnBD.Tests
{
    /// <summary>
    /// Inicia el servidor de reemplazo (stubs/KNmChepnWCF, con mono) en un puerto libre de 127.0.0.1.
    /// </summary>
    public sealed class ServidorKactus : IDisposable
    {
        public string Puerto { get; }
        Process g_proceso;

        public ServidorKactus()
        {
            Puerto = PuertoLibre();
            Iniciar();
        }

        public static string PuertoLibre()
        {
            // Port 0 lets the system pick a free port; the listener stops at once, so the port is
            // not held for the server.
            TcpListener l_libre = new TcpListener(IPAddress.Loopback, 0);
            l_libre.Start();
            string l_puerto = ((IPEndPoint)l_libre.LocalEndpoint).Port.ToString();
            l_libre.Stop();
            return l_puerto;
        }

        // Detiene el proceso sin cerrar sus conexiones: recibe las llamadas pero no las responde.
        public void Pausar()
        {
            Process.Start("kill", new[] { "-STOP", g_proceso.Id.ToString() }).WaitForExit();
        }

        public void Reiniciar()
        {
            Dispose();
            Iniciar();
        }

        private void Iniciar()
        {
            string l_dir = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(l_dir, "KNmChepnBD.slnx")))
            {
                l_dir = Path.GetDirectoryName(l_dir);
            }
            string l_exe = Path.Combine(l_dir, "stubs", "KNmChepnWCF", "bin", "Debug", "net48", "KNmChepnWCF.exe");
            g_proceso = Process.Start(new ProcessStartInfo("mono", new[] { l_exe, Puerto }) { RedirectStandardOutput = true });
            // The host prints its listening line only after ServiceHost.Open, so this read waits
            // until the server accepts connections.
            string l_linea = g_proceso.StandardOutput.ReadLine();
            if (l_linea == null || !l_linea.Contains("escuchando"))
            {
                throw new InvalidOperationException("KNmChepnWCF no inicio: " + l_linea);
            }
            // Drains the later per-call output so the child does not block on a full pipe.
            g_proceso.StandardOutput.ReadToEndAsync();
        }

        public void Dispose()
        {
            g_proceso.Kill();
            g_proceso.WaitForExit();
            g_proceso.Dispose();
        }
    }
}
