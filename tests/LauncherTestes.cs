/*
 * Drives the LauncherS6 form through its real controls, reading private fields and calling private
 * methods through reflection. The tests cover an install into a new folder, play mode writing
 * opcoes.ini and starting DorviRen.exe (which writes jogo.log), and a retry after a failed update.
 * A disabled button that becomes enabled again marks the end of background work.
 */
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DorviRen.Tests {
    // The launcher's form as the program builds it; private members through reflection.
    public class LauncherTestes {
        /// <summary>
        /// Fields and methods are looked up by name, so renaming them in LauncherS6 breaks these
        /// tests only at run time.
        /// </summary>
        const BindingFlags PRIVADO = BindingFlags.NonPublic | BindingFlags.Instance;

        static T Campo<T>(LauncherS6 j, string nome) {
            return (T)typeof(LauncherS6).GetField(nome, PRIVADO).GetValue(j);
        }

        static string Jogo() {
            return Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "DorviRen.exe");
        }

        // A launcher shown in play mode on pasta, as it is right after an install.
        static LauncherS6 Jogar(string pasta) {
            LauncherS6 j = new LauncherS6();
            typeof(LauncherS6).GetField("pasta", PRIVADO).SetValue(j, pasta);
            // Setting pasta and modoInstalar before MostrarModo skips install mode, so no site is
            // needed.
            typeof(LauncherS6).GetField("modoInstalar", PRIVADO).SetValue(j, false);
            typeof(LauncherS6).GetMethod("MostrarModo", PRIVADO).Invoke(j, null);
            j.Show();
            return j;
        }

        [Fact]
        public void InstalaNumaPastaNovaEPassaAJogar() {
            using (Site site = new Site())
            using (LauncherS6 j = new LauncherS6()) {
                File.Copy(Jogo(), Path.Combine(site.Pasta, "DorviRen.exe"));
                site.Arquivo("Data/mapa.att", "mapa");
                string destino = Path.Combine(Ajuda.NovaPasta(), "DorviRen S6");
                j.Show();
                Button btn = Campo<Button>(j, "btn");
                Assert.Equal("INSTALAR", btn.Text);
                Campo<TextBox>(j, "txPasta").Text = destino;
                // A new launcher starts in install mode, and btn stays disabled until the install
                // ends.
                btn.PerformClick();
                Ajuda.Esperar(delegate { return btn.Enabled; });
                Assert.Equal("JOGAR", btn.Text);
                Assert.False(Campo<TextBox>(j, "txPasta").Visible);
                foreach (string f in new string[] { LauncherS6.NOME_LAUNCHER, "DorviRen.exe", "Data/mapa.att" })
                    Assert.True(File.Exists(Path.Combine(destino, f)), f);
            }
        }

        [Fact]
        public void JogarGravaAsOpcoesEAbreOJogo() {
            string pasta = Ajuda.NovaPasta();
            File.Copy(Jogo(), Path.Combine(pasta, "DorviRen.exe"));
            LauncherS6 j = Jogar(pasta);
            Campo<CheckBox>(j, "ckSom").Checked = false;
            // An unchecked ckJanela gives telacheia=1, and rbNivel[3] gives nivel=3, the lightest
            // level.
            Campo<CheckBox>(j, "ckJanela").Checked = false;
            Campo<RadioButton[]>(j, "rbNivel")[3].Checked = true;
            Campo<Button>(j, "btn").PerformClick();
            string log = Path.Combine(pasta, "jogo.log");
            Ajuda.Esperar(delegate { return File.Exists(log); });
            Assert.True(j.IsDisposed);
            // jogo.log can exist before its text is written. nivel is the last line Salvar writes,
            // so waiting for it waits for the whole options text.
            Ajuda.Esperar(delegate { return File.ReadAllText(log).Contains("nivel="); });
            string texto = File.ReadAllText(log);
            Assert.StartsWith("Jogo (substituto) iniciado em " + pasta, texto);
            // The fresh folder has no opcoes.ini, so the launcher must pick the smallest size,
            // 640x480.
            foreach (string linha in new string[] { "largura=640", "altura=480", "telacheia=1", "som=0", "nivel=3" })
                Assert.Contains(linha, texto);
        }

        [Fact]
        public void TentarDeNovoAtualizaSemAbrirOJogo() {
            using (Site site = new Site()) {
                site.Arquivo("Data/mapa.att", "mapa novo");
                string pasta = Ajuda.NovaPasta();
                File.Copy(Jogo(), Path.Combine(pasta, "DorviRen.exe"));
                // With the server stopped, Atualizar fails and the button offers TENTAR DE NOVO.
                site.Parar();
                LauncherS6 j = Jogar(pasta);
                Button btn = Campo<Button>(j, "btn");
                typeof(LauncherS6).GetMethod("Atualizar", PRIVADO).Invoke(j, null);
                Ajuda.Esperar(delegate { return btn.Enabled; });
                Assert.Equal("TENTAR DE NOVO", btn.Text);

                site.Iniciar();
                btn.PerformClick();
                // Waiting on either outcome lets a click that started the game fail at once,
                // instead of after the 60 s limit.
                Ajuda.Esperar(delegate { return j.IsDisposed || btn.Enabled; });
                Assert.False(j.IsDisposed, "o clique abriu o jogo");
                Assert.Equal("JOGAR", btn.Text);
                Assert.Equal("mapa novo", File.ReadAllText(Path.Combine(pasta, "Data", "mapa.att")));
                j.Close();
            }
        }
    }
}
