/*
 * Checks three things: OpcoesJogoS6 writes and reads back every option, it keeps its defaults for
 * a missing or malformed file, and TelaS6 follows the real primary screen.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace DorviRen.Tests {
    public class OpcoesTelaTestes {
        [Fact]
        public void OpcoesSalvasVoltamIguais() {
            string pasta = Ajuda.NovaPasta();
            OpcoesJogoS6 o = new OpcoesJogoS6(pasta);
            // Every value differs from its default (Som and Musica start true), so a field lost by
            // Salvar or Carregar shows up.
            o.Largura = 1024; o.Altura = 768; o.TelaCheia = true; o.Som = false; o.Musica = false; o.Nivel = 2;
            o.Salvar();
            OpcoesJogoS6 lidas = new OpcoesJogoS6(pasta);
            lidas.Carregar();
            Assert.True(lidas.TemResolucaoSalva);
            Assert.Equal(new object[] { 1024, 768, true, false, false, 2 },
                new object[] { lidas.Largura, lidas.Altura, lidas.TelaCheia, lidas.Som, lidas.Musica, lidas.Nivel });
        }

        [Fact]
        public void ArquivoAusenteOuMalFormadoDaOPadrao() {
            string pasta = Ajuda.NovaPasta();
            OpcoesJogoS6 ausente = new OpcoesJogoS6(pasta);
            ausente.Carregar();
            // largura=muito fails to parse, so TemResolucaoSalva stays false even though altura
            // parses. talvez and an empty musica are neither 1 nor 0, and a line without = is
            // skipped.
            File.WriteAllText(Path.Combine(pasta, OpcoesJogoS6.ARQUIVO),
                "largura=muito\naltura=768\nsom=talvez\nmusica=\nnivel=x\nlixo sem igual\n");
            OpcoesJogoS6 ruim = new OpcoesJogoS6(pasta);
            ruim.Carregar();
            foreach (OpcoesJogoS6 o in new OpcoesJogoS6[] { ausente, ruim }) {
                Assert.False(o.TemResolucaoSalva);
                Assert.True(o.Som && o.Musica);
                Assert.Equal(0, o.Nivel);
            }
        }

        [Fact]
        public void ListasSeguemATela() {
            System.Drawing.Rectangle tela = Screen.PrimaryScreen.Bounds;
            List<int> cabem = new List<int>();
            for (int r = 0; r < OpcoesJogoS6.RES_W.Length; r++)
                if (OpcoesJogoS6.RES_W[r] <= tela.Width && OpcoesJogoS6.RES_H[r] <= tela.Height) cabem.Add(r);
            // Needs a screen where some but not all sizes fit. On 1366x768, indices 0 to 3 fit, so
            // maior is 3.
            Assert.InRange(cabem.Count, 1, OpcoesJogoS6.RES_W.Length - 1);
            Assert.Equal(cabem, TelaS6.Opcoes(false, 1f));

            // The largest size that fits the screen is offered in a window but doesn't fit a framed one.
            int maior = cabem[cabem.Count - 1];
            Assert.Contains(maior, TelaS6.Opcoes(true, 1f));
            // On that screen the working area, less the borders and title bar, is shorter than
            // 768. At zoom 1.5 the width becomes 1366 * 1.5 = 2049, which is past 1366.
            Assert.False(TelaS6.CabeEmJanela(maior, 1f));
            Assert.True(TelaS6.CabeEmJanela(0, 1f));
            // Enlarged by the zoom, it no longer fits the screen at all.
            Assert.DoesNotContain(maior, TelaS6.Opcoes(true, 1.5f));
        }
    }
}
