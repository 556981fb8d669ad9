using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DorviRen {
    // Quais resolucoes de OpcoesJogoS6 a tela principal consegue mostrar.
    internal static class TelaS6 {
        /// <summary>
        /// Indices into RES_W/RES_H, smallest first, of the sizes no larger than the primary
        /// screen. In a window, Windows enlarges the game by the DPI zoom, so the size is
        /// enlarged by zoom before it is compared.
        /// </summary>
        public static List<int> Opcoes(bool janela, float zoom) {
            Rectangle tela = Screen.PrimaryScreen.Bounds;
            float z = janela ? zoom : 1f;
            List<int> lista = new List<int>();
            for (int r = 0; r < OpcoesJogoS6.RES_W.Length; r++)
                if (OpcoesJogoS6.RES_W[r] * z <= tela.Width && OpcoesJogoS6.RES_H[r] * z <= tela.Height)
                    lista.Add(r);
            return lista;
        }

        /// <summary>
        /// Whether resolution r, enlarged by zoom, fits as a window with its border and title bar
        /// inside the screen's working area.
        /// </summary>
        public static bool CabeEmJanela(int r, float zoom) {
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Size borda = SystemInformation.FixedFrameBorderSize;
            return OpcoesJogoS6.RES_W[r] * zoom + 2 * borda.Width <= area.Width
                && OpcoesJogoS6.RES_H[r] * zoom + 2 * borda.Height + SystemInformation.CaptionHeight <= area.Height;
        }
    }
}
