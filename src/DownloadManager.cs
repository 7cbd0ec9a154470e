using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace NavigateProInstallerExe
{
    /// <summary>
    /// Downloads the chosen release's zip from m_downloadAddress to m_downloadedLocation in the
    /// background, with its progress in the window. A zip already downloaded there is used as it is.
    /// </summary>
    class DownloadManager
    {
        private MainWindow m_mainWindow;
        private WebClient m_webClient;

        // Set by a failed or cancelled download; the completed installation then ends the run.
        public bool m_isQuitRequested = false;

        public DownloadManager(MainWindow mainWindow)
        {
            m_mainWindow = mainWindow;
        }

        public void DownloadNavigateProZip()
        {
            // Cleared when the installation completes, so a "1" found by the next run means this one
            // did not complete.
            m_mainWindow.m_registryManager.WriteRegistry("NavigateProInstalling", 1);
            m_mainWindow.m_installationState = MainWindow.Enum_InstallationState.DOWNLOADING_INSTALLATION_FILE;

            if (File.Exists(m_mainWindow.m_downloadedLocation))
            {
                DownloadCompleted();
                return;
            }

            m_mainWindow.StatusTextBox.Content = "Downloading " + m_mainWindow.m_downloadAddress + " ...";
            m_webClient = new WebClient();
            m_webClient.DownloadProgressChanged += DownloadProgressChanged;
            m_webClient.DownloadFileCompleted += DownloadFileCompleted;
            m_webClient.DownloadFileAsync(new Uri(m_mainWindow.m_downloadAddress), m_mainWindow.m_downloadedLocation);
        }

        public void CancelDownload()
        {
            if (m_webClient != null)
            {
                m_webClient.CancelAsync();
            }
        }

        private void DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            m_mainWindow.ProgressStatus.Value = e.ProgressPercentage;
            m_mainWindow.StatusTextBox.Content = "Downloading " + Path.GetFileName(m_mainWindow.m_downloadedLocation) + ": " + e.ProgressPercentage + "%";
        }

        private void DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled || e.Error != null)
            {
                // A partly written zip must not be taken for a downloaded one by the next run.
                File.Delete(m_mainWindow.m_downloadedLocation);
                m_mainWindow.ProgressString += (e.Cancelled ? "Download cancelled" : e.Error.Message) + "\n";
                m_isQuitRequested = true;
                m_mainWindow.m_installationCompletedSignalEvent.Set();
            }
            else
            {
                DownloadCompleted();
            }
        }

        private void DownloadCompleted()
        {
            m_mainWindow.m_installationState = MainWindow.Enum_InstallationState.DOWNLOADING_INSTALLATION_FILE_DONE;
            m_mainWindow.m_downloadCompletedSignalEvent.Set();
        }
    }
}
