namespace Belrinor.Hub.Sdk.Model
{
    /// <summary>
    /// The one local catalogue context of the process: the configured database unless an
    /// MxAssetManager opened another one.
    /// </summary>
    internal static class ProductionDBContextSingleton
    {
        private static MxAssetLocalDBContext instance;

        public static MxAssetLocalDBContext Instance
        {
            get { return instance ?? (instance = new MxAssetLocalDBContext(null, null)); }
        }

        internal static void Open(string databaseFilename, string databasePath)
        {
            instance?.Dispose();
            instance = new MxAssetLocalDBContext(databaseFilename, databasePath);
        }
    }
}
