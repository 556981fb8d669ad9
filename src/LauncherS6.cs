/*
 * A WinForms launcher window either installs itself into a chosen folder or, when the game is
 * already beside it, lets the player set display, sound and graphics options and start the game.
 * The constructor picks the mode from which files exist in the executable's folder and builds
 * every control, and MostrarModo then shows the set for that mode. Atualizar passes status,
 * progress and completion callbacks to AtualizadorS6, and the completion callback relaunches the
 * launcher, enables JOGAR, or turns the button into a retry button. Option controls are filled
 * from OpcoesJogoS6 while the carregando flag mutes their change handlers, and they are written
 * back just before the game starts. The argument pair "/teste <pasta>" runs the update with no
 * window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;

namespace DorviRen {
    // Launcher da Season 6: baixa e atualiza o jogo.
    internal class LauncherS6 : Form {
        /// <summary>
        /// ExeDoJogo probes these game executable names in this order. The older name still counts,
        /// so a folder holding only the old executable opens in play mode.
        /// </summary>
        const string EXE_JOGO = "DorviRen.exe";
        const string EXE_JOGO_ANTIGO = "MuMono.exe";
        /// <summary>
        /// The launcher copies itself under this file name during install, and relaunches from this
        /// name after an update asks for a reopen.
        /// </summary>
        internal const string NOME_LAUNCHER = "DorviRen-S6.exe";
        /// <summary>
        /// This folder is pre-filled in the folder box. It lies outside Program Files, which
        /// Instalar rejects.
        /// </summary>
        const string PASTA_PADRAO = @"C:\Jogos\DorviRen S6";

        Button btn;
        Label lbStatus;
        ProgressBar barra;
        TextBox txPasta;
        CheckBox ckAtalho;
        Label lbPasta;
        /// <summary>
        /// Starts as the launcher's own folder and becomes the chosen destination after a
        /// successful install. Updates, options and game start all use it.
        /// </summary>
        string pasta;
        /// <summary>
        /// True when none of the three game files is found. It selects the controls MostrarModo
        /// shows and what the main button does.
        /// </summary>
        bool modoInstalar;

        OpcoesJogoS6 opcoes;
        Label lbRes, lbGraf, lbNivel;
        ComboBox cbRes;
        CheckBox ckJanela, ckSom, ckMusica;
        readonly RadioButton[] rbNivel = new RadioButton[4];
        /// <summary>
        /// Maps each combo box position to an index into OpcoesJogoS6.RES_W/RES_H. A combo index is
        /// never used as a resolution index directly, because PreencherResolucoes rebuilds this
        /// list.
        /// </summary>
        List<int> resLista = new List<int>();   // indices que cabem na tela
        /// <summary>
        /// CarregarOpcoes sets this to DpiX/96 and never lets it go below 1, so 144 DPI gives 1.5.
        /// TelaS6 uses it to judge whether a window fits.
        /// </summary>
        float zoom = 1f;                        // escala do Windows (125%/150%)
        /// <summary>
        /// True while CarregarOpcoes sets controls in code, so the window checkbox and graphics
        /// level handlers do not react to those changes.
        /// </summary>
        bool carregando;

        [STAThread]
        static void Main(string[] args) {
            // Auto-teste headless: "/teste <pasta>" roda a atualizacao sem
            // janela e grava o resultado nessa pasta.
            if (args.Length == 2 && args[0] == "/teste") {
                // The log goes into the target folder, which is created first. Any exception,
                // including one from the update itself, becomes a single "ERRO" line in the same
                // log.
                string log = Path.Combine(args[1], "teste-launcher.log");
                try {
                    Directory.CreateDirectory(args[1]);
                    string msg = AtualizadorS6.RodarSemJanela(args[1]);
                    // Records the update message and whether DorviRen.exe exists afterwards, so
                    // the log shows whether the game executable arrived.
                    File.WriteAllText(log, "OK " + msg + " | DorviRen.exe: "
                        + File.Exists(Path.Combine(args[1], EXE_JOGO)));
                } catch (Exception e) {
                    File.WriteAllText(log, "ERRO " + e.Message);
                }
                // The test path exits before any window or visual style is set up.
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new LauncherS6());
        }

        public LauncherS6() {
            pasta = Path.GetDirectoryName(Path.GetFullPath(Application.ExecutablePath));
            // Sem o jogo aqui → modo instalar.
            modoInstalar = !File.Exists(Path.Combine(pasta, EXE_JOGO))
                        && !File.Exists(Path.Combine(pasta, EXE_JOGO_ANTIGO))
                        && !File.Exists(Path.Combine(pasta, "Client.Main.dll"));

            UiHelper.PrepararJanela(this, "DorviRen · Season 6");
            UiHelper.Arte(this);
            UiHelper.Cabecalho(this, "Season 6 · PC");

            lbPasta = UiHelper.Rotulo("Pasta do jogo", UiHelper.ColumnX, 100, UiHelper.ColumnWidth, UiHelper.Muted);
            Controls.Add(lbPasta);
            txPasta = new TextBox();
            txPasta.Location = new Point(UiHelper.ColumnX, 122);
            txPasta.Size = new Size(UiHelper.ColumnWidth, 24);
            txPasta.BackColor = UiHelper.Painel;
            txPasta.ForeColor = UiHelper.Texto;
            txPasta.BorderStyle = BorderStyle.FixedSingle;
            txPasta.Text = PASTA_PADRAO;
            Controls.Add(txPasta);

            ckAtalho = UiHelper.Caixa(this, "Criar atalho na área de trabalho", 156);
            ckAtalho.Checked = true;

            // The option controls are created in both modes and hidden in install mode. They must
            // exist before MostrarModo runs, because it toggles them.
            CriarOpcoes();

            btn = UiHelper.Botao(modoInstalar ? "INSTALAR" : "JOGAR", true);
            // A single handler serves both modes by reading modoInstalar at click time, so
            // switching to play mode after an install needs no rewiring.
            btn.Click += delegate { if (modoInstalar) Instalar(); else Jogar(); };
            Controls.Add(btn);
            AcceptButton = btn;

            lbStatus = UiHelper.Rotulo(modoInstalar
                ? "Escolha a pasta e clique em INSTALAR. O jogo será baixado do site oficial."
                : "", UiHelper.ColumnX, 318, UiHelper.ColumnWidth, UiHelper.Muted, 8.5f, 40);
            Controls.Add(lbStatus);
            barra = new ProgressBar();
            barra.Style = ProgressBarStyle.Continuous;
            barra.Visible = false;
            Controls.Add(barra);

            LinkLabel lkSite = UiHelper.Link(this, "Site", UiHelper.ColumnX, 404,
                delegate { UiHelper.Abrir(UiHelper.SITE); });
            // Each link in a row starts 14 pixels after the preferred width of the link before it,
            // so longer captions push the following links to the right.
            LinkLabel lkConta = UiHelper.Link(this, "Criar conta", lkSite.Left + lkSite.PreferredWidth + 14, 404,
                delegate { UiHelper.Abrir(UiHelper.SITE + "/cadastro.php"); });
            UiHelper.Link(this, "Esqueci a senha", lkConta.Left + lkConta.PreferredWidth + 14, 404,
                delegate { UiHelper.Abrir(UiHelper.SITE + "/recuperar.php"); });
            LinkLabel lkCelular = UiHelper.Link(this, "Celular (Android)", UiHelper.ColumnX, 428,
                delegate { UiHelper.Abrir(UiHelper.SITE + "/download.php"); });
            // pasta is read when the link is clicked, so after an install the link opens the new
            // destination.
            UiHelper.Link(this, "Pasta do jogo", lkCelular.Left + lkCelular.PreferredWidth + 14, 428,
                delegate { UiHelper.Abrir(pasta); });

            // Must run after lbStatus and barra exist, because it sets their bounds.
            MostrarModo();
            // In play mode the update waits until the window is first shown, so the status text
            // and progress bar are visible while it runs. In install mode, Instalar starts the
            // update instead.
            if (!modoInstalar) Shown += delegate { Atualizar(); };
        }

        void MostrarModo() {
            lbPasta.Visible = modoInstalar;
            txPasta.Visible = modoInstalar;
            ckAtalho.Visible = modoInstalar;
            btn.Text = modoInstalar ? "INSTALAR" : "JOGAR";

            bool opcoesVisiveis = !modoInstalar;
            Control[] misturados = { lbRes, cbRes, ckJanela, ckSom, ckMusica, lbGraf, lbNivel };
            foreach (Control c in misturados) c.Visible = opcoesVisiveis;
            foreach (RadioButton rb in rbNivel) rb.Visible = opcoesVisiveis;

            // With the options showing, the button sits lower and is slightly shorter (290 and 50
            // against 250 and 56). The status label and bar follow at 346/386 against 318/364.
            btn.SetBounds(UiHelper.ColumnX, opcoesVisiveis ? 290 : 250, UiHelper.ColumnWidth, opcoesVisiveis ? 50 : 56);
            lbStatus.SetBounds(UiHelper.ColumnX, opcoesVisiveis ? 346 : 318, UiHelper.ColumnWidth, 36);
            barra.SetBounds(UiHelper.ColumnX, opcoesVisiveis ? 386 : 364, UiHelper.ColumnWidth, 10);
            // Runs on every switch to play mode, so after an install the options are read from the
            // new folder.
            if (opcoesVisiveis) CarregarOpcoes();
        }

        void CriarOpcoes() {
            lbRes = UiHelper.Rotulo("Resolução", UiHelper.ColumnX, 94, UiHelper.ColumnWidth, UiHelper.Muted);
            Controls.Add(lbRes);
            cbRes = new ComboBox();
            cbRes.DropDownStyle = ComboBoxStyle.DropDownList;
            cbRes.FlatStyle = FlatStyle.Flat;
            cbRes.BackColor = UiHelper.Painel;
            cbRes.ForeColor = UiHelper.Texto;
            cbRes.Location = new Point(UiHelper.ColumnX, 114);
            cbRes.Width = UiHelper.ColumnWidth;
            cbRes.Cursor = Cursors.Hand;
            // Owner drawing lets the dark palette reach the dropdown list. The DrawItem handler
            // below paints each entry.
            cbRes.DrawMode = DrawMode.OwnerDrawFixed;
            cbRes.ItemHeight = 20;
            cbRes.DrawItem += delegate(object s, DrawItemEventArgs e) {
                // An index of -1 means there is no item to draw, for example with an empty list.
                if (e.Index < 0) return;
                // The closed box's edit area is never painted as highlighted. Only the selected
                // entry in the open list gets the gold background and dark text.
                bool campo = (e.State & DrawItemState.ComboBoxEdit)
                    == DrawItemState.ComboBoxEdit;
                bool marcado = !campo
                    && (e.State & DrawItemState.Selected) == DrawItemState.Selected;
                using (SolidBrush b = new SolidBrush(marcado ? UiHelper.Ouro : UiHelper.Painel)) {
                    e.Graphics.FillRectangle(b, e.Bounds);
                }
                Rectangle txt = new Rectangle(
                    e.Bounds.X + 4, e.Bounds.Y, e.Bounds.Width - 4, e.Bounds.Height);
                TextRenderer.DrawText(e.Graphics, cbRes.Items[e.Index].ToString(),
                    cbRes.Font, txt, marcado ? Color.FromArgb(30, 20, 6) : UiHelper.Texto,
                    TextFormatFlags.VerticalCenter);
            };
            Controls.Add(cbRes);
            ckJanela = UiHelper.Caixa(this, "Jogar em janela", 146);
            // Switching between window and fullscreen rebuilds the list for the new mode and tries
            // to keep the current width and height. If that size is missing from the new list, the
            // last entry is selected.
            ckJanela.CheckedChanged += delegate {
                if (carregando) return;
                // The resolution is read before the list is replaced, because ResolucaoEscolhida
                // depends on the current resLista.
                int ri = ResolucaoEscolhida();
                PreencherResolucoes(ckJanela.Checked,
                    OpcoesJogoS6.RES_W[ri], OpcoesJogoS6.RES_H[ri]);
            };

            ckSom = UiHelper.Caixa(this, "Efeitos sonoros", 170);
            // Sound and music share row 170, each taking 161 pixels, half of the 322-pixel column.
            ckSom.Width = 161;
            ckMusica = UiHelper.Caixa(this, "Música", 170);
            ckMusica.Left = UiHelper.ColumnX + 161;
            ckMusica.Width = 161;

            lbGraf = UiHelper.Rotulo("Gráficos", UiHelper.ColumnX, 200, UiHelper.ColumnWidth, UiHelper.Muted);
            Controls.Add(lbGraf);
            // Column offsets and widths of the four level buttons. For example, the third starts
            // at ColumnX + 178 and is 70 pixels wide.
            int[] xs = { 0, 100, 178, 250 };
            int[] ws = { 98, 76, 70, 72 };
            for (int i = 0; i < rbNivel.Length; i++) {
                RadioButton rb = new RadioButton();
                rb.Text = OpcoesJogoS6.NIVEL_NOME[i];
                rb.SetBounds(UiHelper.ColumnX + xs[i], 220, ws[i], 24);
                rb.ForeColor = UiHelper.Texto;
                rb.BackColor = UiHelper.Fundo;
                rb.FlatStyle = FlatStyle.Flat;
                rb.FlatAppearance.CheckedBackColor = UiHelper.Painel;
                rb.Cursor = Cursors.Hand;
                // NivelMudou reads this level index back from Tag.
                rb.Tag = i;
                rb.CheckedChanged += NivelMudou;
                Controls.Add(rb);
                rbNivel[i] = rb;
            }
            lbNivel = UiHelper.Rotulo("", UiHelper.ColumnX, 246, UiHelper.ColumnWidth, UiHelper.Muted, 8.5f, 36);
            Controls.Add(lbNivel);
        }

        /// <summary>
        /// Fires both for the button losing its check and for the one gaining it, and only the
        /// newly checked one acts. It shows that level's description. When the user picks level 3
        /// and the first list entry is resolution index 0, it also selects that entry.
        /// </summary>
        void NivelMudou(object s, EventArgs e) {
            RadioButton rb = (RadioButton)s;
            if (!rb.Checked) return;
            int nivel = (int)rb.Tag;
            lbNivel.Text = OpcoesJogoS6.NIVEL_DESC[nivel];
            if (nivel == 3 && !carregando
                    && resLista.Count > 0 && resLista[0] == 0)
                cbRes.SelectedIndex = 0;
        }

        /// <summary>
        /// Returns the index of the checked level button, or 0 if none is checked.
        /// </summary>
        int NivelEscolhido() {
            for (int i = 0; i < rbNivel.Length; i++)
                if (rbNivel[i].Checked) return i;
            return 0;
        }

        // Indice em RES_W/RES_H da resolucao escolhida.
        int ResolucaoEscolhida() {
            // An empty list reports resolution index 0.
            if (resLista.Count == 0) return 0;
            // Clamps the combo selection into the list, so -1 (no selection) maps to the first
            // entry. For example, 5 entries with SelectedIndex -1 give position 0.
            int sel = Math.Max(0, Math.Min(resLista.Count - 1, cbRes.SelectedIndex));
            return resLista[sel];
        }

        /// <summary>
        /// Builds a summary such as "W x H em janela" or "W x H em tela cheia" from the current
        /// selection.
        /// </summary>
        string Descreve() {
            int ri = ResolucaoEscolhida();
            return OpcoesJogoS6.RES_W[ri] + " x " + OpcoesJogoS6.RES_H[ri]
                + (ckJanela.Checked ? " em janela" : " em tela cheia");
        }

        // Lista so as resolucoes que cabem na tela (janela) ou que o monitor suporta.
        void PreencherResolucoes(bool janela, int w, int h) {
            // TelaS6.Opcoes decides which resolution indices are listed for this mode and zoom.
            resLista = TelaS6.Opcoes(janela, zoom);
            cbRes.Items.Clear();
            // This default holds when no entry matches w and h. int.MaxValue never matches, so
            // that call picks the last entry. An empty list leaves -1, which clears the selection.
            int idx = resLista.Count - 1;   // a maior da lista e o padrao
            for (int i = 0; i < resLista.Count; i++) {
                int r = resLista[i];
                // In window mode, entries that do not fit are still listed, marked with a suffix.
                bool naoCabe = janela && !TelaS6.CabeEmJanela(r, zoom);
                cbRes.Items.Add(OpcoesJogoS6.RES_W[r] + " x " + OpcoesJogoS6.RES_H[r]
                    + (naoCabe ? "  (maior que a tela)" : ""));
                // If several entries match, the last match wins.
                if (OpcoesJogoS6.RES_W[r] == w && OpcoesJogoS6.RES_H[r] == h) idx = i;
            }
            cbRes.SelectedIndex = idx;
        }

        /// <summary>
        /// True if any known resolution fits in a window at this zoom. It decides whether window
        /// mode is offered by default or kept.
        /// </summary>
        static bool AlgumaCabeEmJanela(float zoom) {
            for (int i = 0; i < OpcoesJogoS6.RES_W.Length; i++)
                if (TelaS6.CabeEmJanela(i, zoom)) return true;
            return false;
        }

        void CarregarOpcoes() {
            // Set first so every programmatic change below is muted. The finally block clears it
            // even if loading throws.
            carregando = true;
            try {
                try {
                    // DPI is read from the form's graphics. Any failure falls back to a zoom of 1.
                    using (Graphics g = CreateGraphics()) zoom = Math.Max(1f, g.DpiX / 96f);
                } catch { zoom = 1f; }

                opcoes = new OpcoesJogoS6(pasta);
                opcoes.Carregar();
                bool janela = !opcoes.TelaCheia;
                string aviso = null;

                // With no saved resolution, the window starts in window mode if any resolution
                // fits, and otherwise in fullscreen, with the last list entry selected.
                if (!opcoes.TemResolucaoSalva) {
                    // Primeira vez: em janela, se a tela permite; senao em tela cheia.
                    janela = AlgumaCabeEmJanela(zoom);
                    ckJanela.Checked = janela;
                    PreencherResolucoes(janela, int.MaxValue, int.MaxValue);
                } else {
                    // A saved window mode that no resolution fits is switched to fullscreen, and
                    // the user is told.
                    if (janela && !AlgumaCabeEmJanela(zoom)) {
                        // Resolucao grande num notebook: antes sumia tudo da tela.
                        janela = false;
                        aviso = "Em janela o jogo não cabe na sua tela: ajustei para tela cheia.";
                    }
                    ckJanela.Checked = janela;
                    PreencherResolucoes(janela, opcoes.Largura, opcoes.Altura);
                    // Compares the size actually selected with the saved one and reports the
                    // adjusted choice. The fullscreen notice takes precedence, so at most one
                    // notice shows.
                    int ri = ResolucaoEscolhida();
                    if (aviso == null && (OpcoesJogoS6.RES_W[ri] != opcoes.Largura
                            || OpcoesJogoS6.RES_H[ri] != opcoes.Altura))
                        aviso = "Ajustei a resolução para caber na sua tela: " + Descreve() + ".";
                }
                ckSom.Checked = opcoes.Som;
                ckMusica.Checked = opcoes.Musica;
                // Clamps the saved level to 0..3, so 7 becomes 3 and -1 becomes 0.
                int nivel = Math.Max(0, Math.Min(rbNivel.Length - 1, opcoes.Nivel));
                // Checking the button raises NivelMudou, but carregando blocks its resolution
                // jump. The description is also set explicitly here.
                rbNivel[nivel].Checked = true;
                lbNivel.Text = OpcoesJogoS6.NIVEL_DESC[nivel];
                if (aviso != null) lbStatus.Text = aviso;
            } finally {
                carregando = false;
            }
        }

        /// <summary>
        /// Copies the control state into opcoes and saves it. Nothing happens if the options were
        /// never loaded. A save failure is only reported, so Jogar still starts the game.
        /// </summary>
        void SalvarOpcoes() {
            if (opcoes == null) return;
            int ri = ResolucaoEscolhida();
            opcoes.Largura = OpcoesJogoS6.RES_W[ri];
            opcoes.Altura = OpcoesJogoS6.RES_H[ri];
            opcoes.TelaCheia = !ckJanela.Checked;
            opcoes.Nivel = NivelEscolhido();
            opcoes.Som = ckSom.Checked;
            opcoes.Musica = ckMusica.Checked;
            try {
                opcoes.Salvar();
            } catch (Exception e) {
                UiHelper.Erro("Não consegui salvar as opções do jogo (" + e.Message
                    + "). O jogo vai abrir com as opções anteriores.");
            }
        }

        void Instalar() {
            // Rejects empty, short or relative paths. "C:\" has 3 characters and fails, while
            // "D:\x" passes.
            string destino = (txPasta.Text ?? "").Trim();
            if (destino.Length < 4 || !Path.IsPathRooted(destino)) {
                UiHelper.Erro("Escolha uma pasta, por exemplo C:\\Jogos\\DorviRen S6.");
                return;
            }
            // The prefix test ignores case. An empty folder path is skipped, because every string
            // starts with "".
            string pf = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string pf86 = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
            if ((pf.Length > 0 && destino.StartsWith(pf, StringComparison.OrdinalIgnoreCase)) ||
                (pf86.Length > 0 && destino.StartsWith(pf86, StringComparison.OrdinalIgnoreCase))) {
                UiHelper.Erro("Não instale em \"Arquivos de Programas\": o jogo precisa gravar "
                      + "na própria pasta. Use, por exemplo, C:\\Jogos.");
                return;
            }
            try {
                Directory.CreateDirectory(destino);
                string alvo = Path.Combine(destino, NOME_LAUNCHER);
                // Copies the running executable only when the target is a different file,
                // overwriting any older copy.
                if (!String.Equals(Path.GetFullPath(alvo), Path.GetFullPath(Application.ExecutablePath),
                        StringComparison.OrdinalIgnoreCase))
                    File.Copy(Application.ExecutablePath, alvo, true);
                // Shortcut errors are ignored. The Start menu shortcut is always attempted, and
                // the desktop one only when its box is checked.
                try {
                    Atalho(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs),
                        "DorviRen S6.lnk"), alvo, destino);
                    if (ckAtalho.Checked)
                        Atalho(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory),
                            "DorviRen S6.lnk"), alvo, destino);
                } catch { }
                // The switch happens only after the folder and the copy succeed. This process
                // keeps running from its original location while updating the new folder.
                pasta = destino;
                modoInstalar = false;
                MostrarModo();
                Atualizar();
            } catch (Exception e) {
                UiHelper.Erro("Não consegui instalar nessa pasta: " + e.Message);
            }
        }

        /// <summary>
        /// Blocks the button and resets the bar. AtualizadorS6 calls back with status text, a
        /// percentage clamped to 0..100 (120 shows as 100), and at the end success and reopen
        /// flags.
        /// </summary>
        void Atualizar() {
            btn.Enabled = false;
            barra.Value = 0;
            barra.Visible = true;
            AtualizadorS6.Iniciar(this, pasta,
                delegate(string s) { lbStatus.Text = s; },
                delegate(int p) { barra.Value = Math.Max(0, Math.Min(100, p)); },
                delegate(bool ok, bool reabrir) {
                    // On reopen, the copy in the game folder is started and this window closes. If
                    // that start fails, the status asks for a manual reopen and the normal
                    // handling continues.
                    if (reabrir) {
                        try {
                            Process.Start(new ProcessStartInfo(Path.Combine(pasta, NOME_LAUNCHER)) {
                                WorkingDirectory = pasta, UseShellExecute = true });
                            Close();
                            return;
                        } catch { lbStatus.Text = "Launcher atualizado. Feche e abra de novo."; }
                    }
                    // JOGAR stays enabled only after success with a game executable present.
                    // Otherwise the button becomes a retry button.
                    btn.Enabled = ok && ExeDoJogo() != null;
                    if (!btn.Enabled) {
                        btn.Text = "TENTAR DE NOVO";
                        btn.Enabled = true;
                        // Removing before adding keeps exactly one TentarDeNovo handler, however
                        // many failures occur.
                        btn.Click -= TentarDeNovo;
                        btn.Click += TentarDeNovo;
                    }
                });
        }

        /// <summary>
        /// Unhooks itself and restores the JOGAR caption, then reruns the update. The update
        /// disables the button until it finishes.
        /// </summary>
        void TentarDeNovo(object sender, EventArgs e) {
            btn.Click -= TentarDeNovo;
            btn.Text = "JOGAR";
            Atualizar();
        }

        /// <summary>
        /// Returns the path of the first game executable found in pasta, or null.
        /// </summary>
        string ExeDoJogo() {
            foreach (string n in new string[] { EXE_JOGO, EXE_JOGO_ANTIGO }) {
                string caminho = Path.Combine(pasta, n);
                if (File.Exists(caminho)) return caminho;
            }
            return null;
        }

        void Jogar() {
            string exe = ExeDoJogo();
            // Clicks are also ignored while the button is disabled during an update, and while it
            // is a retry button, whose click TentarDeNovo handles.
            if (exe == null || !btn.Enabled || btn.Text != "JOGAR") return;
            SalvarOpcoes();   // grava as opcoes antes de iniciar o jogo
            try {
                // The game runs with the game folder as its working directory. The launcher closes
                // only if the start succeeds.
                Process.Start(new ProcessStartInfo(exe) { WorkingDirectory = pasta, UseShellExecute = true });
                Close();
            } catch (Exception e) { UiHelper.Erro("Não consegui abrir o jogo: " + e.Message); }
        }

        /// <summary>
        /// Creates a .lnk through the late-bound WScript.Shell COM object, setting target, working
        /// folder, icon, description, and then Save. Errors reach the caller, and Instalar ignores
        /// them.
        /// </summary>
        static void Atalho(string lnk, string alvo, string destino) {
            Type t = Type.GetTypeFromProgID("WScript.Shell");
            object shell = Activator.CreateInstance(t);
            object atalho = t.InvokeMember("CreateShortcut", System.Reflection.BindingFlags.InvokeMethod,
                                           null, shell, new object[] { lnk });
            Type ta = atalho.GetType();
            ta.InvokeMember("TargetPath", System.Reflection.BindingFlags.SetProperty, null, atalho, new object[] { alvo });
            ta.InvokeMember("WorkingDirectory", System.Reflection.BindingFlags.SetProperty, null, atalho, new object[] { destino });
            // ",0" selects the first icon in the target executable.
            ta.InvokeMember("IconLocation", System.Reflection.BindingFlags.SetProperty, null, atalho, new object[] { alvo + ",0" });
            ta.InvokeMember("Description", System.Reflection.BindingFlags.SetProperty, null, atalho,
                            new object[] { "Jogar DorviRen Season 6" });
            ta.InvokeMember("Save", System.Reflection.BindingFlags.InvokeMethod, null, atalho, null);
        }
    }
}
