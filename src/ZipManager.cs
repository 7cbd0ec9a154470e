using System.IO;
using System.IO.Compression;

namespace NavigateProInstallerExe
{
    /// <summary>
    /// Extracts the downloaded release zip into m_extractWhereTo.
    /// </summary>
    class ZipManager
    {
        private MainWindow m_mainWindow;

        public ZipManager(MainWindow mainWindow)
        {
            m_mainWindow = mainWindow;
        }

        /// <summary>
        /// A release whose folder is already there is not extracted again.
        /// </summary>
        public void ExtractNavigateProZip()
        {
            if (Directory.Exists(m_mainWindow.m_installationFullPathSubDirectory) == false)
            {
                ZipFile.ExtractToDirectory(m_mainWindow.m_downloadedLocation, m_mainWindow.m_extractWhereTo);
            }
        }
    }
}
