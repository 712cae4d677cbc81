using System.Net;

namespace brideTor
{
    public static class Internet
    {
        /// <summary>
        /// True, wenn die URL ohne HTTP-Fehler antwortet. Keine Antwort, ein Status ab 400 oder eine
        /// ungültige URL ergeben false.
        /// </summary>
        public static bool TesteInternetVerbindung(string url)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 10000;
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return (int)response.StatusCode < 400;
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
