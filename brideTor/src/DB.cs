using System.IO;

namespace brideTor
{
    /// <summary>
    /// Zugang zur yanis42-Datenbank. Die Verbindungszeichenfolge steht als Text in der Datei
    /// y42-DB.cfg des Datenverzeichnisses; ein Start oder ein Test kann sie auch direkt setzen.
    /// </summary>
    public static class DB
    {
        private static string connectionString;

        public static string ConnectionString
        {
            get
            {
                if (connectionString == null)
                {
                    connectionString = File.ReadAllText(Path.Combine(Datenverzeichnis.Pfad, "y42-DB.cfg")).Trim();
                }
                return connectionString;
            }
            set => connectionString = value;
        }
    }
}
