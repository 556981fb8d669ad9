using System;
using System.Collections.Generic;
using System.IO;

namespace DorviRen {
    /// <summary>
    /// The game's options, kept as one key=value text file in the game folder. The launcher
    /// writes them before it starts the game.
    /// </summary>
    internal class OpcoesJogoS6 {
        public const string ARQUIVO = "opcoes.ini";

        // Resolucoes oferecidas, indice a indice, da menor para a maior.
        public static readonly int[] RES_W = { 640, 800, 1024, 1366, 1600, 1920 };
        public static readonly int[] RES_H = { 480, 600, 768, 768, 900, 1080 };

        // Niveis de graficos: 0 e o mais pesado, 3 o mais leve.
        public static readonly string[] NIVEL_NOME = { "Máximo", "Alto", "Médio", "Leve" };
        public static readonly string[] NIVEL_DESC = {
            "Todos os efeitos, sombras e a maior distância de visão. Para PCs com placa de vídeo.",
            "Efeitos e sombras, com distância de visão média. Bom para a maioria dos PCs.",
            "Menos efeitos e sem sombras. Para notebooks e PCs mais simples.",
            "O mínimo de efeitos, na menor resolução. Para PCs fracos ou antigos."
        };

        readonly string arquivo;

        public int Largura, Altura, Nivel;
        public bool TelaCheia;
        public bool Som = true, Musica = true;
        public bool TemResolucaoSalva;

        public OpcoesJogoS6(string pasta) {
            arquivo = Path.Combine(pasta, ARQUIVO);
        }

        /// <summary>
        /// Reads the file if it exists. A missing file, or a value that doesn't parse, keeps the
        /// default, so this never throws for the file's contents.
        /// </summary>
        public void Carregar() {
            if (!File.Exists(arquivo)) return;
            Dictionary<string, string> v = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string linha in File.ReadAllLines(arquivo)) {
                int i = linha.IndexOf('=');
                if (i > 0) v[linha.Substring(0, i).Trim()] = linha.Substring(i + 1).Trim();
            }
            bool temLargura = Numero(v, "largura", ref Largura);
            bool temAltura = Numero(v, "altura", ref Altura);
            TemResolucaoSalva = temLargura && temAltura;
            Numero(v, "nivel", ref Nivel);
            Sim(v, "telacheia", ref TelaCheia);
            Sim(v, "som", ref Som);
            Sim(v, "musica", ref Musica);
        }

        /// <summary>Writes the file. Errors go to the caller.</summary>
        public void Salvar() {
            File.WriteAllLines(arquivo, new string[] {
                "largura=" + Largura,
                "altura=" + Altura,
                "telacheia=" + (TelaCheia ? 1 : 0),
                "som=" + (Som ? 1 : 0),
                "musica=" + (Musica ? 1 : 0),
                "nivel=" + Nivel
            });
        }

        static bool Numero(Dictionary<string, string> v, string chave, ref int valor) {
            string s;
            int n;
            if (!v.TryGetValue(chave, out s) || !int.TryParse(s, out n)) return false;
            valor = n;
            return true;
        }

        static void Sim(Dictionary<string, string> v, string chave, ref bool valor) {
            string s;
            if (!v.TryGetValue(chave, out s)) return;
            if (s == "1") valor = true;
            else if (s == "0") valor = false;
        }
    }
}
