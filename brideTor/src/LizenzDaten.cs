using System;

namespace brideTor
{
    /// <summary>
    /// Die Daten einer Lizenz, wie der Lizenzserver sie als JSON liefert und Lizenz sie speichert.
    /// </summary>
    public class LizenzDaten
    {
        public string Nummer { get; set; }
        public int Anz_benutzer { get; set; }
        public string Programm { get; set; }
        public string Text { get; set; }
        public DateTime? Aktiviert_am { get; set; }
        public string Dauer { get; set; }
        public DateTime? Gueltig_bis { get; set; }
        public string Installationskennung { get; set; }
        public string Daten { get; set; }
        public bool LizenzAbgelaufen { get; set; }
        public bool ServerProblem { get; set; }
    }

    /// <summary>
    /// Antwort des Lizenzservers: Status, Lizenz und die Prüfsumme über beides.
    /// </summary>
    public class ResLizenzServer
    {
        public string Status { get; set; }
        public LizenzDaten Lizenz { get; set; }
        public string Check { get; set; }
    }
}
