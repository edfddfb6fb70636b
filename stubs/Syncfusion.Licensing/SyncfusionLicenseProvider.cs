// Stand-in for Syncfusion.Licensing (the licence key registration of the Syncfusion controls).
// It takes the key the app passes and licenses nothing: no key is made or accepted here.

namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        /// <summary>
        /// Takes the app's key and registers nothing; it never throws, and nothing becomes licensed.
        /// </summary>
        public static void RegisterLicense(string licenseKey)
        {
        }
    }
}
