// Stand-in for the game, DorviRen.exe: a host program that is not rebuilt here. It only writes
// jogo.log into its working folder, saying that it started and holding the launcher's options
// file, then exits.
using System;
using System.IO;

namespace DorviRen {
    internal static class JogoSubstituto {
        static void Main() {
            string pasta = Directory.GetCurrentDirectory();
            string opcoes = Path.Combine(pasta, "opcoes.ini");
            File.WriteAllText(Path.Combine(pasta, "jogo.log"), "Jogo (substituto) iniciado em " + pasta
                + Environment.NewLine + (File.Exists(opcoes) ? File.ReadAllText(opcoes) : "(sem opcoes.ini)"));
        }
    }
}
