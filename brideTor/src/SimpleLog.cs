using System;
using System.IO;

namespace brideTor
{
    /// <summary>
    /// Hängt Zeit, Stufe und Text an die Logdatei brideTor.log im Temp-Verzeichnis an. Fehler beim
    /// Schreiben werden verschluckt, damit das Loggen nie das Programm beendet.
    /// </summary>
    public static class SimpleLog
    {
        private static readonly object sperre = new object();

        private static readonly string dateiname = Path.Combine(Path.GetTempPath(), "brideTor.log");

        public static void Info(string text)
        {
            Schreibe("INFO", text);
        }

        public static void Warning(string text)
        {
            Schreibe("WARNUNG", text);
        }

        public static void Error(string text)
        {
            Schreibe("FEHLER", text);
        }

        /// <summary>
        /// Schreibt die Exception mit Stacktrace; mit innere = true auch ihre inneren Exceptions,
        /// jede eine Ebene tiefer eingerückt.
        /// </summary>
        public static void Log(Exception ex, bool innere = true, int ebene = 0)
        {
            Schreibe("FEHLER", new string(' ', ebene * 2) + ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
            if (innere && ex.InnerException != null)
            {
                Log(ex.InnerException, true, ebene + 1);
            }
        }

        private static void Schreibe(string stufe, string text)
        {
            try
            {
                lock (sperre)
                {
                    File.AppendAllText(dateiname, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + stufe + " " + text + Environment.NewLine);
                }
            }
            catch
            {
            }
        }
    }
}
