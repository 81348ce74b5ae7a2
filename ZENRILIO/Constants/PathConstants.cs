using ZENRILIO.Extensions;
using ZENRILIO.Generics;
using ZENRILIO.Helpers;
using System.Security.Cryptography;

namespace ZENRILIO.Constants
{
    public static class PathConstants
    {
        /// <summary>
        /// Evaluated once, on first use of PathConstants; the later paths depend on it, so it has
        /// to stay first.
        /// </summary>
        public static string AppPath = Singleton<AppHelper>.Instance.GetAppPath();

        public static string ScriptsInstallationDataPath = Extensions.FileExtensions.ToAttachPath("Scripts\\Installation", AppPath);
        public static string ScriptsUpgradeDataPath = Extensions.FileExtensions.ToAttachPath("Scripts\\Upgrade", AppPath);


        /// <summary>
        /// Creates both script folders under the app path.
        /// </summary>
        public static void InitPaths()
        {
            ScriptsInstallationDataPath.ToCreateDirectory();
            ScriptsUpgradeDataPath.ToCreateDirectory();
        }
    }
}
