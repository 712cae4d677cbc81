namespace ShopifyConnector
{
    /// <summary>
    /// Sperrobjekte, mit denen Monitor Arbeiten verhindert, die nicht gleichzeitig laufen dürfen.
    /// </summary>
    internal static class Semaphore
    {
        public static readonly object WorkerImportBestellungen = new object();
    }
}
