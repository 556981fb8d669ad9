/*
 * Checks AtualizadorS6 against the local site in two ways. One goes through the launcher's /teste
 * command line, which writes teste-launcher.log starting with OK or ERRO. The other calls Iniciar
 * with a shown form and waits for its fim callback. The cases are a full download followed by a
 * run that fetches only the changed file, a stopped server, and replacement of the launcher's own
 * file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DorviRen.Tests {
    public class AtualizadorTestes {
        // Runs "/teste <pasta>" through the launcher's own Main and returns its log.
        static string Teste(string pasta) {
            // Main is private, so it is called through reflection, and the log is read only after
            // that call returns.
            typeof(LauncherS6).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { new string[] { "/teste", pasta } });
            return File.ReadAllText(Path.Combine(pasta, "teste-launcher.log"));
        }

        [Fact]
        public void BaixaTudoEDepoisSoOQueMudou() {
            using (Site site = new Site()) {
                site.Arquivo("DorviRen.exe", "jogo");
                site.Arquivo("Data/Mapa 1.att", "mapa um");
                site.Arquivo("Data/mapa2.att", "mapa dois");
                string pasta = Ajuda.NovaPasta();
                string log = Teste(pasta);
                Assert.StartsWith("OK ", log);
                Assert.EndsWith("| DorviRen.exe: True", log);
                Assert.Equal("mapa um", File.ReadAllText(Path.Combine(pasta, "Data", "Mapa 1.att")));

                string[] nomes = { "DorviRen.exe", "Data/Mapa 1.att", "Data/mapa2.att" };
                DateTime antes = new DateTime(2020, 1, 1);
                // Atual compares size and MD5, not times. Only mapa2.att changes, from 9 to 15
                // bytes, so the two untouched files must keep this back-dated time.
                foreach (string n in nomes) File.SetLastWriteTimeUtc(Path.Combine(pasta, n), antes);
                site.Arquivo("Data/mapa2.att", "mapa dois, novo");
                Assert.StartsWith("OK ", Teste(pasta));
                Assert.Equal("mapa dois, novo", File.ReadAllText(Path.Combine(pasta, "Data", "mapa2.att")));
                Assert.Equal(antes, File.GetLastWriteTimeUtc(Path.Combine(pasta, nomes[0])));
                Assert.Equal(antes, File.GetLastWriteTimeUtc(Path.Combine(pasta, nomes[1])));
            }
        }

        [Fact]
        public void SemOSiteOLogDizErro() {
            Site site = new Site();
            site.Parar();
            Assert.StartsWith("ERRO", Teste(Ajuda.NovaPasta()));
        }

        [Fact]
        public void IniciarTrocaOLauncherEPedeParaReabrir() {
            using (Site site = new Site())
            using (Form f = new Form()) {
                // The local launcher differs from the listed one, so Rodar renames it to .antigo,
                // moves the new file in and sets reabrir.
                site.Arquivo(LauncherS6.NOME_LAUNCHER, "launcher novo");
                string pasta = Ajuda.NovaPasta();
                File.WriteAllText(Path.Combine(pasta, LauncherS6.NOME_LAUNCHER), "launcher antigo");
                f.Show();
                int maximo = -1;
                bool[] fim = null;
                AtualizadorS6.Iniciar(f, pasta, delegate(string s) { },
                    delegate(int p) { maximo = Math.Max(maximo, p); },
                    delegate(bool ok, bool reabrir) { fim = new bool[] { ok, reabrir }; });
                Ajuda.Esperar(delegate { return fim != null; });
                Assert.Equal(new bool[] { true, true }, fim);
                // One file of 13 bytes is downloaded, so Baixar reaches feito*100/13 = 100, and
                // Rodar then reports 100 again.
                Assert.Equal(100, maximo);
                Assert.Equal("launcher novo", File.ReadAllText(Path.Combine(pasta, LauncherS6.NOME_LAUNCHER)));
                // The old file was moved aside, not lost.
                string[] outros = Array.FindAll(Directory.GetFiles(pasta), delegate(string a) {
                    return Path.GetFileName(a) != LauncherS6.NOME_LAUNCHER; });
                // The .baixando file is deleted in Rodar's finally block, which leaves the .antigo
                // copy as the only other file.
                Assert.Equal(new string[] { "launcher antigo" }, Array.ConvertAll(outros, File.ReadAllText));
            }
        }
    }
}
