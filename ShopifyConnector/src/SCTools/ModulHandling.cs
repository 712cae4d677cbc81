using System;

namespace ShopifyConnector.SCTools
{
    internal static class ModulHandling
    {
        /// <summary>
        /// Beendet das Modul sofort, wie es die Dialoge von brideTor ohne OK tun.
        /// </summary>
        public static void BeendeModul()
        {
            Environment.Exit(0);
        }
    }
}
