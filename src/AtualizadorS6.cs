using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace DorviRen {
    /// <summary>
    /// Brings the game folder up to date with the site: &lt;site&gt;/s6/lista.txt names each file
    /// with its MD5 and size, and each missing or changed file is downloaded from &lt;site&gt;/s6/.
    /// </summary>
    internal static class AtualizadorS6 {
        class Arquivo {
            public string Md5, Caminho;
            public long Tamanho;
        }

        /// <summary>UiHelper.SITE, or the value of DORVIREN_SITE when it is set.</summary>
        static string Site() {
            string s = Environment.GetEnvironmentVariable("DORVIREN_SITE");
            return (String.IsNullOrEmpty(s) ? UiHelper.SITE : s).TrimEnd('/') + "/s6/";
        }

        /// <summary>
        /// Returns at once and updates on a background thread. Every call back reaches the form
        /// through UiHelper.Invocar. fim(ok, reabrir): ok is false on any failure, after a status
        /// line that says what failed; reabrir is true when the launcher's own file was replaced.
        /// </summary>
        public static void Iniciar(Form f, string pasta, Action<string> status,
                                   Action<int> progresso, Action<bool, bool> fim) {
            Thread t = new Thread(delegate() {
                bool reabrir = false;
                bool ok = false;
                try {
                    Rodar(pasta,
                        delegate(string s) { UiHelper.Invocar(f, delegate { status(s); }); },
                        delegate(int p) { UiHelper.Invocar(f, delegate { progresso(p); }); },
                        ref reabrir);
                    ok = true;
                } catch (Exception e) {
                    UiHelper.Invocar(f, delegate { status("Não consegui atualizar o jogo: " + e.Message); });
                }
                UiHelper.Invocar(f, delegate { fim(ok, reabrir); });
            });
            t.IsBackground = true;
            t.Start();
        }

        /// <summary>The same work on the calling thread. Returns the last status line and throws on failure.</summary>
        public static string RodarSemJanela(string pasta) {
            string ultimo = "";
            bool reabrir = false;
            Rodar(pasta, delegate(string s) { ultimo = s; }, delegate(int p) { }, ref reabrir);
            return ultimo;
        }

        static void Rodar(string pasta, Action<string> status, Action<int> progresso, ref bool reabrir) {
            status("Verificando os arquivos do jogo...");
            string site = Site();
            List<Arquivo> baixar = new List<Arquivo>();
            long total = 0;
            using (WebClient wc = new WebClient()) {
                wc.Encoding = Encoding.UTF8;
                string lista = wc.DownloadString(site + "lista.txt");
                foreach (string linha in lista.Split('\n')) {
                    string[] p = linha.Trim().Split(new char[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    if (p.Length == 0) continue;
                    if (p.Length < 3) throw new InvalidDataException("Lista de arquivos inválida: " + linha);
                    Arquivo a = new Arquivo { Md5 = p[0], Tamanho = long.Parse(p[1]), Caminho = p[2] };
                    if (!Atual(Local(pasta, a), a)) {
                        baixar.Add(a);
                        total += a.Tamanho;
                    }
                }
            }
            if (baixar.Count == 0) {
                progresso(100);
                status("O jogo já está atualizado.");
                return;
            }
            long feito = 0;
            for (int i = 0; i < baixar.Count; i++) {
                Arquivo a = baixar[i];
                status("Baixando " + a.Caminho + " (" + (i + 1) + " de " + baixar.Count + ")...");
                string destino = Local(pasta, a);
                string temp = destino + ".baixando";
                Directory.CreateDirectory(Path.GetDirectoryName(destino));
                try {
                    Baixar(site + Uri.EscapeUriString(a.Caminho), temp, feito, total, progresso);
                    if (!Atual(temp, a))
                        throw new InvalidDataException("o arquivo " + a.Caminho + " chegou corrompido");
                    if (File.Exists(destino)) {
                        if (String.Equals(a.Caminho, LauncherS6.NOME_LAUNCHER, StringComparison.OrdinalIgnoreCase)) {
                            // O Windows nao sobrescreve um exe em execucao, mas deixa renomear.
                            string antigo = destino + ".antigo";
                            if (File.Exists(antigo)) File.Delete(antigo);
                            File.Move(destino, antigo);
                            reabrir = true;
                        } else {
                            File.Delete(destino);
                        }
                    }
                    File.Move(temp, destino);
                } finally {
                    if (File.Exists(temp)) File.Delete(temp);
                }
                feito += a.Tamanho;
            }
            progresso(100);
            status("Jogo atualizado: " + baixar.Count + " arquivo(s) baixado(s).");
        }

        static string Local(string pasta, Arquivo a) {
            return Path.Combine(pasta, a.Caminho.Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>Whether the file exists with the listed size and MD5.</summary>
        static bool Atual(string caminho, Arquivo a) {
            FileInfo fi = new FileInfo(caminho);
            if (!fi.Exists || fi.Length != a.Tamanho) return false;
            using (MD5 md5 = MD5.Create())
            using (FileStream fs = File.OpenRead(caminho)) {
                string h = BitConverter.ToString(md5.ComputeHash(fs)).Replace("-", "");
                return String.Equals(h, a.Md5, StringComparison.OrdinalIgnoreCase);
            }
        }

        // Progresso de 0 a 100 pelos bytes baixados do total a baixar.
        static void Baixar(string url, string temp, long feito, long total, Action<int> progresso) {
            byte[] buf = new byte[65536];
            int ultimo = -1;
            using (WebClient wc = new WebClient())
            using (Stream origem = wc.OpenRead(url))
            using (FileStream fs = File.Create(temp)) {
                int n;
                while ((n = origem.Read(buf, 0, buf.Length)) > 0) {
                    fs.Write(buf, 0, n);
                    feito += n;
                    int p = total > 0 ? (int)(feito * 100 / total) : 100;
                    if (p != ultimo) progresso(ultimo = p);
                }
            }
        }
    }
}
