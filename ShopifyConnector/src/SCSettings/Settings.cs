using System;
using brideTor;

namespace ShopifyConnector.SCSettings
{
    /// <summary>
    /// Die Einstellungen des Connectors. Jede steht als brideTor.Option unter ihrem Namen mit dem
    /// Präfix ModulKennungOptionen, zum Beispiel "ShopifyConnector.ShopURL".
    /// </summary>
    internal static class Settings
    {
        public const string ModulKennungOptionen = "ShopifyConnector";

        public static string ShopURL { get => Lese("ShopURL", ""); set => Schreibe("ShopURL", value); }

        public static string ClientId { get => Lese("ClientId", ""); set => Schreibe("ClientId", value); }

        public static string ClientSecret { get => Lese("ClientSecret", ""); set => Schreibe("ClientSecret", value); }

        public static string Script_ArtikelExport { get => Lese("Script_ArtikelExport", ""); set => Schreibe("Script_ArtikelExport", value); }

        /// <summary>
        /// Abstand der Bestellimporte in Sekunden.
        /// </summary>
        public static int TimerImportBestellungen { get => Convert.ToInt32(Lese("TimerImportBestellungen", "300")); set => Schreibe("TimerImportBestellungen", value.ToString()); }

        /// <summary>
        /// Sys-Key der Gruppe, die Nachrichten über Probleme beim Import bekommt.
        /// </summary>
        public static string EmpfaengerBenachrichtigungen { get => Lese("EmpfaengerBenachrichtigungen", "ad"); set => Schreibe("EmpfaengerBenachrichtigungen", value); }

        private static string Lese(string name, string def)
        {
            return Option.LeseOption(ModulKennungOptionen + "." + name, def);
        }

        private static void Schreibe(string name, string wert)
        {
            Option.SchreibeOption(ModulKennungOptionen + "." + name, wert);
        }
    }
}
