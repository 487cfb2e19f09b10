/*
 * Asks the release server for the application's release list, keeps the newest release that is
 * above both the installed build and the build the user chose to ignore, checks again periodically
 * in the background, and opens the window that offers the kept release.
 */
using System;
using System.Configuration;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;

namespace UpdateAppLibrary
{
    public class YAppReleaseManager
    {
        private readonly YAppInterface app;
        private YAppRelease latestRelease;
        private Uri releaseListUri;

        public YAppReleaseManager(YAppInterface app)
        {
            this.app = app;
        }

        /// <summary>
        /// Null when checking is off, when the server can't be reached or its reply doesn't parse,
        /// and when no release is newer than both the installed and the ignored build.
        /// </summary>
        public YAppRelease CheckLatestRelease()
        {
            if (!app.GetCheckUpdateSettings())
            {
                return null;
            }
            YAppRelease[] releases;
            try
            {
                // The setting holds the list's address with {0} for the app's name and {1} for its platform.
                releaseListUri = new Uri(String.Format(ConfigurationManager.AppSettings["ReleaseListUrl"],
                    app.GetAppName(), app.GetPlatform()));
                using (WebClient client = new WebClient())
                using (System.IO.Stream stream = client.OpenRead(releaseListUri))
                {
                    releases = (YAppRelease[])new DataContractJsonSerializer(typeof(YAppRelease[])).ReadObject(stream);
                }
            }
            catch (WebException)
            {
                return null;
            }
            catch (SerializationException)
            {
                return null;
            }
            int floor = Math.Max(app.GetBuildNumber(), app.GetBuildNumberToIgnoreSettings());
            YAppRelease newest = null;
            foreach (YAppRelease release in releases)
            {
                if (release.version > floor && (newest == null || release.version > newest.version))
                {
                    newest = release;
                }
            }
            latestRelease = newest;
            return newest;
        }

        /// <summary>
        /// Runs on a thread-pool thread: each period it checks again and calls onNewRelease when a
        /// release is found, until the token is cancelled.
        /// </summary>
        public void StartPeriodicTask(Action onNewRelease, TimeSpan period, CancellationToken token)
        {
            Task.Run(async () =>
            {
                while (!token.IsCancellationRequested)
                {
                    try
                    {
                        await Task.Delay(period, token);
                    }
                    catch (TaskCanceledException)
                    {
                        return;
                    }
                    if (CheckLatestRelease() != null)
                    {
                        onNewRelease();
                    }
                }
            });
        }

        /// <summary>
        /// Shows the release kept by the last check; does nothing when that check found none.
        /// </summary>
        public void OpenNewReleaseForm()
        {
            if (latestRelease != null)
            {
                // A relative link is taken from the release list's own address.
                new NewReleaseForm(app, latestRelease, new Uri(releaseListUri, latestRelease.link)).Show();
            }
        }
    }
}
