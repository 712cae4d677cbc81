// Stand-in für die Verschlüsselung der Lizenzdaten. Ihr Schlüssel ist das Geheimnis des
// Herstellers und liegt diesem Projekt nicht vor: hier wird nichts ver- oder entschlüsselt.
// Decodiere liefert immer einen leeren Text, so dass keine gespeicherte Lizenz je anerkannt wird.
namespace brideTor
{
    public static class VerschluesselungAES
    {
        public static string Codiere(string text)
        {
            return "";
        }

        public static string Decodiere(string text)
        {
            return "";
        }
    }
}
