/*
 * Shared look and helpers for the launcher windows: a fixed dark palette, a 760x460 window with a
 * 380-pixel art panel on the left and a control column starting at x=408, plus factories for
 * styled labels, checkboxes, buttons and links. Caixa, Link, Arte and Cabecalho add their controls
 * to the form themselves, while Rotulo and Botao only return them, so callers add those. Abrir and
 * Erro wrap shell opening and message boxes, and Invocar moves work onto the form's thread.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace DorviRen {
    internal static class UiHelper {
        public static readonly Color Fundo = Color.FromArgb(14, 11, 24);
        public static readonly Color Painel = Color.FromArgb(28, 22, 44);
        public static readonly Color Ouro = Color.FromArgb(222, 178, 84);
        public static readonly Color Texto = Color.FromArgb(236, 232, 246);
        public static readonly Color Muted = Color.FromArgb(160, 152, 182);
        public const string SITE = "https://portal.example";

        // Coluna direita: do limite da arte ate a margem direita.
        public const int ColumnX = 408;
        /// <summary>
        /// 408 + 322 = 730, leaving a 30-pixel margin inside the 760-pixel client width.
        /// </summary>
        public const int ColumnWidth = 322;

        /// <summary>
        /// Returns null when no embedded resource has that name. The stream is left open, as an
        /// image read from a stream needs it.
        /// </summary>
        public static Image Recurso(string nome) {
            Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(nome);
            return s == null ? null : Image.FromStream(s);
        }

        public static void PrepararJanela(Form f, string titulo) {
            // Layout numbers are written for 96 DPI, and Dpi scaling enlarges fonts and positions
            // on screens with higher DPI.
            f.AutoScaleDimensions = new SizeF(96f, 96f);
            f.AutoScaleMode = AutoScaleMode.Dpi;
            f.Text = titulo;
            f.FormBorderStyle = FormBorderStyle.FixedSingle;
            f.MaximizeBox = false;
            f.StartPosition = FormStartPosition.CenterScreen;
            f.ClientSize = new Size(760, 460);
            f.BackColor = Fundo;
            f.ForeColor = Texto;
            f.Font = new Font("Segoe UI", 9.5f);
            // The window icon is taken from the executable. On failure, the default icon stays.
            try { f.Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); } catch { }
        }

        public static void Arte(Form f) {
            PictureBox pb = new PictureBox();
            pb.Location = new Point(0, 0);
            pb.Size = new Size(380, 460);
            pb.SizeMode = PictureBoxSizeMode.StretchImage;
            pb.Image = Recurso("arte.jpg");
            // A gradient from transparent to the background color covers the art's right 100
            // pixels, so the picture fades into the window.
            pb.Paint += delegate(object s, PaintEventArgs e) {
                Rectangle r = new Rectangle(pb.Width - 100, 0, 101, pb.Height);
                using (System.Drawing.Drawing2D.LinearGradientBrush b =
                    new System.Drawing.Drawing2D.LinearGradientBrush(
                        r, Color.FromArgb(0, Fundo), Fundo, 0f)) {
                    e.Graphics.FillRectangle(b, r);
                }
            };
            f.Controls.Add(pb);
        }

        public static void Cabecalho(Form f, string sub) {
            PictureBox logo = new PictureBox();
            logo.Location = new Point(404, 22);
            logo.Size = new Size(60, 60);
            logo.SizeMode = PictureBoxSizeMode.Zoom;
            logo.Image = Recurso("logo.png");
            f.Controls.Add(logo);
            // The title and subtitle sit to the right of the 60-pixel logo.
            f.Controls.Add(Rotulo("DORVIREN", 470, 24, 260, Ouro, 18f, 36, true));
            f.Controls.Add(Rotulo(sub, 472, 58, 258, Muted, 9f, 20, false));
        }

        /// <summary>
        /// Builds a label on a transparent background without adding it to any form. tam, h and
        /// negrito set font size, height and bold.
        /// </summary>
        public static Label Rotulo(string t, int x, int y, int w, Color c,
                                   float tam = 9.5f, int h = 20, bool negrito = false) {
            return new Label {
                Text = t, Location = new Point(x, y), Size = new Size(w, h),
                ForeColor = c, BackColor = Color.Transparent,
                Font = new Font("Segoe UI", tam, negrito ? FontStyle.Bold : FontStyle.Regular)
            };
        }

        /// <summary>
        /// Every checkbox spans the control column at the given height, and it is added to the form
        /// before being returned.
        /// </summary>
        public static CheckBox Caixa(Form f, string t, int y) {
            CheckBox c = new CheckBox();
            c.Text = t;
            c.Location = new Point(ColumnX, y);
            c.Size = new Size(ColumnWidth, 24);
            c.ForeColor = Texto;
            c.BackColor = Fundo;
            c.FlatStyle = FlatStyle.Flat;
            c.FlatAppearance.BorderColor = Ouro;
            c.FlatAppearance.CheckedBackColor = Painel;
            c.Cursor = Cursors.Hand;
            f.Controls.Add(c);
            return c;
        }

        /// <summary>
        /// A main button has a gold fill, no border and a 13-point font. Other buttons are outlined
        /// in gold on the background.
        /// </summary>
        public static Button Botao(string t, bool principal) {
            Button b = new Button();
            b.Text = t;
            b.FlatStyle = FlatStyle.Flat;
            b.FlatAppearance.BorderSize = principal ? 0 : 1;
            b.FlatAppearance.BorderColor = Ouro;
            b.BackColor = principal ? Ouro : Fundo;
            b.ForeColor = principal ? Color.FromArgb(30, 20, 6) : Ouro;
            b.UseVisualStyleBackColor = false;
            b.Cursor = Cursors.Hand;
            b.Font = new Font("Segoe UI", principal ? 13f : 9.5f, FontStyle.Bold);
            return b;
        }

        public static LinkLabel Link(Form f, string t, int x, int y, EventHandler acao) {
            LinkLabel l = new LinkLabel();
            l.Text = t;
            l.AutoSize = true;
            l.Location = new Point(x, y);
            l.LinkColor = Ouro;
            l.ActiveLinkColor = Texto;
            l.VisitedLinkColor = Ouro;
            l.LinkBehavior = LinkBehavior.HoverUnderline;
            l.BackColor = Color.Transparent;
            // The action receives the link as sender and empty event arguments.
            l.LinkClicked += delegate { acao(l, EventArgs.Empty); };
            f.Controls.Add(l);
            return l;
        }

        public static void Abrir(string alvo) {
            // Process.Start opens a web address or folder through the shell. Any error is silently
            // ignored.
            try { System.Diagnostics.Process.Start(alvo); } catch { }
        }

        public static void Erro(string msg) {
            MessageBox.Show(msg, "DorviRen", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        // A thread de pintura do Windows derruba o processo se qualquer Invoke
        // falhar — inclusive o "nao deu tempo de executar" quando a janela fecha
        // no meio. Por isso, tudo que mexe no formulario vai por aqui.
        public static void Invocar(Form f, Action a) {
            // A disposed form gets nothing run.
            if (f.IsDisposed) return;
            // Off the UI thread the action is queued and runs later, and a failed queueing is
            // ignored. On the UI thread it runs at once. With no window handle, as while the form
            // closes, the thread can't be told and the action is dropped.
            if (f.InvokeRequired) {
                try { f.BeginInvoke(a); } catch { }
            } else if (f.IsHandleCreated) a();
        }
    }
}
