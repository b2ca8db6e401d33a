// Stand-in for IXVINIAUpdate.exe, the updater that FormMenu's "Baixar Atualização" downloads, unzips
// and starts with the ParametrosXml text: it writes the arguments it received to argumentos.txt
// beside itself and ends. The program starts it by a backslash path, which mono keeps in its
// location. scripts/servicos.sh compiles it with mcs and zips it for servidor_atualizacao.py.
using System.IO;

public static class IXVINIAUpdate
{
    public static void Main(string[] args)
    {
        var pasta = Path.GetDirectoryName(typeof(IXVINIAUpdate).Assembly.Location.Replace('\\', '/'));
        File.WriteAllText(Path.Combine(pasta, "argumentos.txt"), string.Join(" ", args));
    }
}
