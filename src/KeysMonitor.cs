/*
 * Turns an Escape key press anywhere in the main window into a click on CancelInstallButton.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace NavigateProInstallerExe
{
    /// <summary>
    /// Watches the window's keys in interactive runs: Escape does what CancelInstallButton does.
    /// </summary>
    class KeysMonitor
    {
        private MainWindow m_mainWindow;

        public KeysMonitor(MainWindow mainWindow)
        {
            m_mainWindow = mainWindow;
            // PreviewKeyDown reaches the window before its focused child, so Escape is caught
            // whichever control has focus.
            m_mainWindow.PreviewKeyDown += MainWindow_PreviewKeyDown;
        }

        private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Raising ClickEvent runs the button's Click handlers directly; marking the key
                // handled keeps Escape from reaching other controls.
                m_mainWindow.CancelInstallButton.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                e.Handled = true;
            }
        }
    }
}
