/*
 * Contract through which the release manager reads the host's version, build, platform and name,
 * stops it, and stores update preferences.
 */
namespace UpdateAppLibrary
{
    public interface YAppInterface
    {
        string GetVersion();
        int GetBuildNumber();

        void StopRunningProcess();

        string GetPlatform();

        string GetAppName();

        bool GetCheckUpdateSettings();

        void SetCheckUpdateSettings(bool newval);

        int GetBuildNumberToIgnoreSettings();

        void SetBuildNumberToIgnoreSettings(int buildnumber);

    }
}
