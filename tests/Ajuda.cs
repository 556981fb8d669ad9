/*
 * Site runs stubs/site.py with python3 on a free loopback port, serving its own new temp folder.
 * It waits until that port accepts connections, then points DORVIREN_SITE at it, which
 * AtualizadorS6 reads on each run. Arquivo puts files into the served folder. Parar stops the
 * process, and Iniciar starts it again on the same port. Esperar polls a condition while pumping
 * the WinForms loop, so callbacks sent to forms on this thread can run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

// DORVIREN_SITE is one per process, and the forms share one UI loop.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DorviRen.Tests {
    /// <summary>The site's stand-in (stubs/site.py) on a free port, serving a new folder.</summary>
    internal sealed class Site : IDisposable {
        public readonly string Pasta = Ajuda.NovaPasta();
        readonly int porta;
        Process py;

        public Site() {
            // Port 0 makes the system choose a free port, and the listener is stopped at once so
            // the script can bind that port itself.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            porta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Iniciar();
            Environment.SetEnvironmentVariable("DORVIREN_SITE", "http://127.0.0.1:" + porta);
        }

        public void Iniciar() {
            string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/site.py");
            py = Process.Start(new ProcessStartInfo("python3", "\"" + script + "\" \"" + Pasta + "\" " + porta) {
                UseShellExecute = false, RedirectStandardError = true });
            py.ErrorDataReceived += delegate { };
            // Standard error is read and thrown away, so the script never blocks on a full pipe.
            py.BeginErrorReadLine();
            Ajuda.Esperar(delegate {
                try { using (new TcpClient("127.0.0.1", porta)) return true; } catch (SocketException) { return false; }
            });
        }

        public void Parar() {
            // WaitForExit lets the process end fully before a later Iniciar binds the same port
            // again.
            if (!py.HasExited) py.Kill();
            py.WaitForExit();
        }

        public void Arquivo(string caminho, string texto) {
            string f = Path.Combine(Pasta, caminho);
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            File.WriteAllText(f, texto);
        }

        public void Dispose() { Parar(); }
    }

    internal static class Ajuda {
        public static string NovaPasta() {
            string p = Path.Combine(Path.GetTempPath(), "dorviren-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(p);
            return p;
        }

        /// <summary>Pumps the UI loop until cond holds; fails after 60 s.</summary>
        public static void Esperar(Func<bool> cond) {
            Stopwatch sw = Stopwatch.StartNew();
            while (!cond()) {
                Assert.True(sw.Elapsed.TotalSeconds < 60, "tempo esgotado");
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }
    }
}
