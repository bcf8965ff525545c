/*
 * The newest version that the licence engine's update info names: version, setup download URL,
 * change-log URL and the setup's upgrade code. Empty when the engine names none.
 */
namespace Ralbevel.Registration
{
    public class UpdateInfo
    {
        public UpdateInfo()
            : this("", "", "", "")
        {
        }

        public UpdateInfo(string version, string url, string changeLogUrl, string upgradeCode)
        {
            Version = version;
            Url = url;
            ChangeLogUrl = changeLogUrl;
            UpgradeCode = upgradeCode;
        }

        public string Version { get; private set; }

        public string Url { get; private set; }

        public string ChangeLogUrl { get; private set; }

        public string UpgradeCode { get; private set; }
    }
}
