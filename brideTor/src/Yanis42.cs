using System.IO;

namespace brideTor
{
    public static class Yanis42
    {
        /// <summary>
        /// True, solange das Datenverzeichnis die Sperrdatei y42.lock enthält, das System also
        /// gesperrt ist und heruntergefahren wird.
        /// </summary>
        public static bool TesteSystemAufShutdown()
        {
            return File.Exists(Path.Combine(Datenverzeichnis.Pfad, "y42.lock"));
        }
    }
}
