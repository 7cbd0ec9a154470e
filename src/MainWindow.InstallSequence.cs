/*
 * Runs an installer as a state machine on the UI thread. After the window loads, a release is
 * chosen from the command-line options, the zip is downloaded and then extracted on a worker task,
 * installed versions are read from the registry, and RunInstallationSequence starts. A step that
 * launches msiexec, reg.exe or cmd.exe stores the next state in m_installationState and returns;
 * the process's Exited event posts RunInstallationSequence back to the dispatcher, which resumes
 * from that state. Headset SDK components are uninstalled or installed, user preferences are
 * exported and later imported around the client's reinstall, and per-user files can be written
 * from a CSV. Completion is signalled through m_installationCompletedSignalEvent, which releases a
 * BackgroundWorker whose completed handler restores active hours, writes registry flags and may
 * exit the process.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Management;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace NavigateProInstallerExe
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs states until one starts an outside process or signals completion. Each such state
        /// has already stored its successor in m_installationState, so the next call picks up
        /// there. That call is posted by ExecuteCommandlineObject when the process exits, or by
        /// UnInstallProduct or Cleanup. A case body is always entered with isWaiting false, because
        /// the loop runs only while it is false, so a branch that leaves it untouched carries on at
        /// once. Must run on the UI thread, since the cases change WPF controls.
        /// </summary>
        public void RunInstallationSequence()
        {
            // Label of the last state run in this call. After each pass it is appended to
            // ProgressString with " complete", so a state that only started a process is logged
            // before that process has exited.
            string text = "";
            bool isWaiting = false;

            // Each state either sets isWaiting to false, which runs the next state at once in the
            // same pass, or to true, which leaves the loop and waits for a later call to carry on
            // from the stored m_installationState.
            while (isWaiting == false)
            {
                switch (m_installationState)
                {
                    case Enum_InstallationState.START_UNINSTALL_ALL_PLANTRONICS_SUPPORT:
                        text = m_installationState.ToString();
                        // The state moves on first. When no uninstall is started here, the loop
                        // falls straight into the UNINSTALLING_PLANTRONICES_SpokesSDKStartup case
                        // in this pass, and that case's call to UninstallAllPlantronicsSupport
                        // goes on from that state with the Runtime component.
                        this.m_installationState = Enum_InstallationState.UNINSTALLING_PLANTRONICES_SpokesSDKStartup;
                        isWaiting = false;
                        if (m_addPlantronicsSupport == true) // do both uninstall and install
                        {
                            if (m_plantronics_HUB_SDK_Startup_InstallationStatus == InstallationState.APPLICATION_INSTALLED_IS_OLD_VERSION ||
                                m_plantronics_HUB_SDK_Startup_InstallationStatus == InstallationState.APPLICATION_NOT_INSTALLED)
                            {
                                // The state is set back so that UninstallAllPlantronicsSupport
                                // takes its first case, which stores
                                // UNINSTALLING_PLANTRONICES_SpokesSDKStartup and runs the Startup
                                // uninstall. The status text is built after the call and so names
                                // that new state.
                                m_installationState = Enum_InstallationState.START_UNINSTALL_ALL_PLANTRONICS_SUPPORT;
                                UninstallAllPlantronicsSupport();
                                m_installingstatus = "Uninstalling Plantronics SDK phase: " + m_installationState.ToString();
                                isWaiting = true;
                            }
                        }
                        break;
                    // Both states are reached after a component's uninstall has exited. Each call
                    // uninstalls the next component and waits, so the uninstalls run one after
                    // another, each resuming this method on exit: from the Startup state the
                    // Runtime component, from the Runtime state the Native Runtime component.
                    case Enum_InstallationState.UNINSTALLING_PLANTRONICES_SpokesSDKStartup:
                    case Enum_InstallationState.UNINSTALLING_PLANTRONICES_SpokesSDKRuntime:
                        text = ("Uninstalling Plantronics SDK phase: " + m_installationState.ToString());
                        UninstallAllPlantronicsSupport();
                        isWaiting = true;
                        break;
                    // Reached after the last uninstall exits, and moves on to the installation
                    // without waiting. No uninstall exit code is looked at, since UnInstallProduct
                    // is called without a handler here.
                    case Enum_InstallationState.UNINSTALLING_PLANTRONICES_SpokesSDKNativeRuntime:
                        text = ("Uninstalling Plantronics SDK phase: " + m_installationState.ToString());
                        m_installationState = Enum_InstallationState.START_INSTALLATION;
                        isWaiting = false;
                        break;
                    case Enum_InstallationState.START_INSTALLATION:
                        text = "START_INSTALLATION";
                        // The process's working directory becomes the extracted release folder,
                        // and the paths below are rebuilt from the same
                        // m_installationFullPathSubDirectory. The next state logs them.
                        System.IO.Directory.SetCurrentDirectory(this.m_installationFullPathSubDirectory);
                        ProgressString += (GetCurrentWorkingDirectory() + "\n");
                        SetupReferencesToIntallationDirectory();
                        // The state is stored before cmd starts, so its exit resumes in
                        // CHANGE_TO_INSTALLATION_DIRECTORY. If cmd can't start,
                        // ChangeWorkingDirectoryToInstallation marks the run failed and signals
                        // completion, and nothing resumes this loop.
                        this.m_installationState = Enum_InstallationState.CHANGE_TO_INSTALLATION_DIRECTORY;
                        ChangeWorkingDirectoryToInstallation();
                        isWaiting = true;
                        break;
                    // Each case runs once the process started under its state has exited. So this
                    // body is the follow-up to the cmd step, and the
                    // SAVING_USER_PREFERENCE_NAVIGATE_1 case is the follow-up to the older
                    // product's export started here.
                    case Enum_InstallationState.CHANGE_TO_INSTALLATION_DIRECTORY:
                        ProgressString += "CHANGE_TO_INSTALLATION_DIRECTORY - completed\n";
                        ProgressString += (GetCurrentWorkingDirectory() + "\n");
                        ProgressString += (m_workingdirectory + "\n");
                        ProgressString += (m_plantronicsDirectory + "\n");
                        ProgressString += (m_userPreferenceFile + "\n");

                        text = "CHANGE_TO_INSTALLATION_DIRECTORY";
                        SavingUserPreferences.Visibility = System.Windows.Visibility.Visible;

                        this.m_installationState = Enum_InstallationState.SAVING_USER_PREFERENCE_NAVIGATE_1;

                        m_installingstatus = "Saving User Preferences in Navigate 1...";

                        // Step 1:

                        // save user preferences
                        if (m_wasPrevInstalledCompleted == true)
                        {
                            // The sequence numbers appear in the debug message box title. In
                            // builds without DEBUG the DebugShowWindowsMessagebox calls are
                            // dropped, but these assignments still run.
                            m_debugExecSequenceNumber = 20;
                            DebugShowWindowsMessagebox("m_wasPrevInstalledCompleted == true \n");
                            m_debugExecSequenceNumber = 21;
                            DebugShowWindowsMessagebox("Start MigrateUserPrefOldNavigateToNavigatePro() == true \n");
                            // Migration runs before either export, so values copied into the
                            // client's key are included in the client's export in the next state.
                            MigrateUserPrefOldNavigateToNavigatePro();
                            m_debugExecSequenceNumber = 22;
                            DebugShowWindowsMessagebox("Start SaveUsersProfileInNavigate_1() == true \n");
                            // The export runs asynchronously, and its exit resumes the sequence in
                            // SAVING_USER_PREFERENCE_NAVIGATE_1.
                            SaveUsersProfileInNavigate_1();
                            m_debugExecSequenceNumber = 23;
                            DebugShowWindowsMessagebox("Done SaveUsersProfileInNavigate_1() == true \n");

                            // Migration and the save run only when an earlier install finished.
                            // Otherwise isWaiting stays false and the next state follows at once,
                            // with nothing saved.
                            isWaiting = true;
                        }
                        else
                        {
                            m_debugExecSequenceNumber = 24;
                            DebugShowWindowsMessagebox("m_wasPrevInstalledCompleted == false \n");
                            isWaiting = false;
                        }
                        break;
                    // Follow-up to the older product's export. When m_wasPrevInstalledCompleted is
                    // false, this is reached in the same pass as the previous state and skips its
                    // own export too, so neither backup file is written by this run.
                    case Enum_InstallationState.SAVING_USER_PREFERENCE_NAVIGATE_1:
                        text = "SAVING_USER_PREFERENCE_NAVIGATE_1";
                        this.m_installationState = Enum_InstallationState.SAVING_USER_PREFERENCE_NAVIGATE_PRO;

                        // Step 2:

                        m_installingstatus = "Saving User Preferences in Navigate Pro ...";
                        if (m_wasPrevInstalledCompleted == true)
                        {
                            SavingUserPreferencesTick.Visibility = System.Windows.Visibility.Visible;
                            ProgressStatus.Value = 10;
                            // Records whether UserPrefIfMac ends in CR LF and exports the client's
                            // key. The export's exit resumes in
                            // SAVING_USER_PREFERENCE_NAVIGATE_PRO.
                            SaveUsersProfileInNavigatePro();
                            isWaiting = true;
                        }
                        else
                        {
                            isWaiting = false;
                        }
                        break;
                    // Follow-up to the client's export. It either uninstalls an installed client
                    // of another version or starts the headset SDK steps.
                    case Enum_InstallationState.SAVING_USER_PREFERENCE_NAVIGATE_PRO:
                        text = "SAVING_USER_PREFERENCE_NAVIGATE_PRO";
                        SavingUserPreferencesTick.Visibility = System.Windows.Visibility.Visible;
                        ProgressStatus.Value = 15;
                        // Another version of the client is uninstalled first, and the sequence carries
                        // on in UNINSTALLING_CURRENT_NAVIGATE_PRO.
                        if ((m_navigateProInstallationStatus == InstallationState.APPLICATION_INSTALLED_IS_OLD_VERSION ||
                            m_navigateProInstallationStatus == InstallationState.APPLICATION_INSTALLED_IS_NEWER_VERSION) && m_isUninstalledNavigatePro == false)
                        {
                            // m_isUninstalledNavigatePro is set only by the uninstall's exit
                            // handler. After a failed uninstall it stays as it was, and the next
                            // case still goes on, just without showing the tick.
                            m_installationState = Enum_InstallationState.UNINSTALLING_CURRENT_NAVIGATE_PRO;
                            UnInstallCurrentNavigatePro();
                            isWaiting = true;
                            break;
                        }
                        // Exactly one of the three branches runs. In add mode the Startup
                        // component is installed only when it is missing or older; a current or
                        // newer one is left alone, and the loop goes straight on to the next
                        // state.
                        if (m_addPlantronicsSupport == true) // do both uninstall and install
                        {
                            UninstallCurrentNavigatePro.Visibility = System.Windows.Visibility.Visible;
                            if (m_isUninstalledNavigatePro == true)
                            {
                                UninstallCurrentNavigateProTick.Visibility = System.Windows.Visibility.Visible;
                            }
                            UninstallCurrentNavigateProCircularProgressBar.Visibility = System.Windows.Visibility.Hidden;
                            m_installationState = Enum_InstallationState.INSTALLING_PLANTRONICES_SpokesSDKStartup;

                            InstallingPlantronicsSupports.Visibility = System.Windows.Visibility.Visible;
                            if (m_plantronics_HUB_SDK_Startup_InstallationStatus == InstallationState.APPLICATION_INSTALLED_IS_OLD_VERSION ||
                                m_plantronics_HUB_SDK_Startup_InstallationStatus == InstallationState.APPLICATION_NOT_INSTALLED)
                            {
                                m_installingstatus = "Installing Plantronics headsets support ...";
                                StatusTextBox.Content = m_installingstatus;
                                InstallingPlantronicsSupportsCircularProgressBar.Visibility = System.Windows.Visibility.Visible;
                                InstallPlantroniceSupportSpokesSDKStartup();
                                // m_isInstalledPlantronics is set when msiexec starts, not from
                                // its exit code. It decides the tick and the wording shown in the
                                // Native Runtime state.
                                m_isInstalledPlantronics = true;
                                isWaiting = true;
                            }
                            else
                            {
                                InstallingPlantronicsSupportsCircularProgressBar.Visibility = System.Windows.Visibility.Hidden;
                                m_isInstalledPlantronics = false;
                                isWaiting = false;
                            }
                        }
                        else if (m_removePlantronicsSupport == true) // do only uninstall and install
                        {
                            // In remove mode the Startup component is uninstalled unless it is
                            // absent or was put in by this run, which is what
                            // APPLICATION_NEW_VERSION_INSTALLED records.
                            m_installationState = Enum_InstallationState.INSTALLING_PLANTRONICES_SpokesSDKStartup;
                            if (m_plantronics_HUB_SDK_Startup_InstallationStatus != InstallationState.APPLICATION_NOT_INSTALLED &&
                                m_plantronics_HUB_SDK_Startup_InstallationStatus != InstallationState.APPLICATION_NEW_VERSION_INSTALLED)
                            {
                                m_installingstatus = "Uninstalling Plantronics Hub headsets support ...";
                                StatusTextBox.Content = m_installingstatus;
                                InstallingPlantronicsSupportsCircularProgressBar.Visibility = System.Windows.Visibility.Visible;
                                UnInstallPlantroniceSupportSpokesSDKStartup();
                                m_isInstalledPlantronics = true;
                                isWaiting = true;
                            }
                            else
                            {
                                InstallingPlantronicsSupportsCircularProgressBar.Visibility = System.Windows.Visibility.Hidden;
                                m_isInstalledPlantronics = false;
                                isWaiting = false;
                            }
                        }
                        else    // do neither uninstall and install
                        {
                            // With neither flag set, the Runtime steps are skipped and the loop
                            // goes on to the Native Runtime state in this pass.
                            // m_isInstalledPlantronics keeps whatever value it had.
                            ProgressStatus.Value = 40;
                            text = "INSTALLING_PLANTRONICES_SUPPORTS: SpokesRuntime";
                            m_installationState = Enum_InstallationState.INSTALLING_PLANTRONICES_SpokesSDKNativeRuntime;
                            isWaiting = false;
                        }

                        break;
                    // Follow-up to the client's uninstall. The exit handler has already set
                    // m_isUninstalledNavigatePro from the exit code, since
                    // ExecuteCommandlineObject calls the handler before resuming the sequence.
                    case Enum_InstallationState.UNINSTALLING_CURRENT_NAVIGATE_PRO:
                        ProgressStatus.Value = 20;
                        text = "UNINSTALLING_CURRENT_NAVIGATE_PRO";
                        if (m_isUninstalledNavigatePro == true)
                        {
                            UninstallCurrentNavigateProTick.Visibility = System.Windows.Visibility.Visible;
                        }
                        UninstallCurrentNavigateProCircularProgressBar.Visibility = System.Windows.Visibility.Hidden;

                        InstallingPlantronicsSupports.Visibility = System.Windows.Visibility.Visible;
                        // Whichever branch runs, the next state is the Startup step. If no branch
                        // below sets isWaiting, it stays at its previous value.
                        m_installationState = Enum_InstallationState.INSTALLING_PLANTRONICES_SpokesSDKStartup;

                        // Unlike the previous case, the add and remove branches here have no else.
                        // A component that needs no change leaves isWaiting false, so the Startup
                        // state runs at once with m_isInstalledPlantronics unchanged.
                        if (m_addPlantronicsSupport == true) // do only install
                        {
                            if (m_plantronics_HUB_SDK_Startup_InstallationStatus == InstallationState.APPLICATION_INSTALLED_IS_OLD_VERSION ||
                                m_plantronics_HUB_SDK_Startup_InstallationStatus == InstallationState.APPLICATION_NOT_INSTALLED)
                            {
                                m_installingstatus = "Installing HUB_SDK_Startup Plantronics Hub headsets support ...";
                                StatusTextBox.Content = m_installingstatus;
                                InstallingPlantronicsSupportsCircularProgressBar.Visibility = System.Windows.Visibility.Visible;
                                InstallPlantroniceSupportSpokesSDKStartup();
                                m_isInstalledPlantronics = true;
                                isWaiting = true;
                            }
                        }
                        else if (m_removePlantronicsSupport == true) // do only uninstall
                        {
                            if (m_plantronics_HUB_SDK_Startup_InstallationStatus != InstallationState.APPLICATION_NOT_INSTALLED &&
                                m_plantronics_HUB_SDK_Startup_InstallationStatus != InstallationState.APPLICATION_NEW_VERSION_INSTALLED)
                            {
                                m_installingstatus = "Uninstalling HUB_SDK_Startup Plantronics Hub headsets support ...";
                                StatusTextBox.Content = m_installingstatus;
                                InstallingPlantronicsSupportsCircularProgressBar.Visibility = System.Windows.Visibility.Visible;
                                UnInstallPlantroniceSupportSpokesSDKStartup();
                                m_isInstalledPlantronics = true;
                                isWaiting = true;
                            }
                        }
                        else    // do neither uninstall and install
                        {
                            InstallingPlantronicsSupportsCircularProgressBar.Visibility = System.Windows.Visibility.Hidden;
                            m_isInstalledPlantronics = false;
                            isWaiting = false;
                        }
                        break;

                    // Reached after the Startup component's msiexec run exits. It handles the
                    // Runtime component and stores the state whose case handles the Native Runtime
                    // component.
                    case Enum_InstallationState.INSTALLING_PLANTRONICES_SpokesSDKStartup:
                        ProgressStatus.Value = 30;
                        text = "INSTALLING_PLANTRONICES_SUPPORTS: SpokesStartup";
                        m_installationState = Enum_InstallationState.INSTALLING_PLANTRONICES_SpokesSDKRuntime;

                        // A branch that starts nothing leaves isWaiting false, so the next case
                        // runs in this pass. For example, in add mode with the Runtime component
                        // already current, no msiexec starts and the Runtime state follows at
                        // once.
                        if (m_addPlantronicsSupport == true) // do only install
                        {
                            if (m_plantronics_HUB_SDK_RUNTIME_InstallationStatus == InstallationState.APPLICATION_INSTALLED_IS_OLD_VERSION ||
                                m_plantronics_HUB_SDK_RUNTIME_InstallationStatus == InstallationState.APPLICATION_NOT_INSTALLED)
                            {
                                m_installingstatus = "Installing HUB_SDK_RUNTIME Plantronics headsets Hub SDK Runtime support ...";
                                StatusTextBox.Content = m_installingstatus;
                                InstallPlantroniceSupportSpokesSDKRuntime();
                                isWaiting = true;
                            }
                        }
                        else if (m_removePlantronicsSupport == true)
                        {
                            if (m_plantronics_HUB_SDK_RUNTIME_InstallationStatus != InstallationState.APPLICATION_NOT_INSTALLED &&
                                m_plantronics_HUB_SDK_RUNTIME_InstallationStatus != InstallationState.APPLICATION_NEW_VERSION_INSTALLED)
                            {
                                m_installingstatus = "Uninstalling HUB_SDK_RUNTIME Plantronics headsets Hub SDK Runtime support ...";
                                StatusTextBox.Content = m_installingstatus;
                                UnInstallPlantroniceSupportSpokesSDKRuntime();
                                isWaiting = true;
                            }
                        }

                        break;

                    case Enum_InstallationState.INSTALLING_PLANTRONICES_SpokesSDKRuntime:
                        ProgressStatus.Value = 40;
                        text = "INSTALLING_PLANTRONICES_SUPPORTS: SpokesRuntime";
                        m_installationState = Enum_InstallationState.INSTALLING_PLANTRONICES_SpokesSDKNativeRuntime;

                        // In add mode a component is installed only when it is missing or older.
                        // In remove mode it is uninstalled unless it is missing or was put in by
                        // this run, the status that the install handler writes on exit code 0.
                        if (m_addPlantronicsSupport == true) // do only install
                        {
                            if (m_plantronics_HUB_SDK_NATIVE_RUNTIME_InstallationStatus == InstallationState.APPLICATION_INSTALLED_IS_OLD_VERSION ||
                                m_plantronics_HUB_SDK_NATIVE_RUNTIME_InstallationStatus == InstallationState.APPLICATION_NOT_INSTALLED)
                            {
                                m_installingstatus = "Installing HUB_SDK_NATIVE_RUNTIME Plantronics headsets Spokes SDK Native Runtime support ...";
                                StatusTextBox.Content = m_installingstatus;
                                InstallPlantroniceSupportSpokesSDKNativeRuntime();
                                isWaiting = true;
                            }
                        }
                        else if (m_removePlantronicsSupport == true)
                        {
                            if (m_plantronics_HUB_SDK_NATIVE_RUNTIME_InstallationStatus != InstallationState.APPLICATION_NOT_INSTALLED &&
                                m_plantronics_HUB_SDK_NATIVE_RUNTIME_InstallationStatus != InstallationState.APPLICATION_NEW_VERSION_INSTALLED)
                            {
                                m_installingstatus = "Uninstalling HUB_SDK_NATIVE_RUNTIME Plantronics headsets Spokes SDK Native Runtime support ...";
                                StatusTextBox.Content = m_installingstatus;
                                UnInstallPlantroniceSupportSpokesSDKNativeRuntime();
                                isWaiting = true;
                            }
                        }
                        break;

                    // Reached after the Native Runtime step, or directly when no SDK work was due.
                    case Enum_InstallationState.INSTALLING_PLANTRONICES_SpokesSDKNativeRuntime:
                        ProgressStatus.Value = 50;
                        // After the SDK work the sequence goes to restoring preferences, and it
                        // runs straight on because isWaiting is false, unless the chosen release is
                        // installed first below.
                        this.m_installationState = Enum_InstallationState.RESTORING_USER_PREFEFERNCES_NAVIGATE_1;

                        text = "INSTALLING_PLANTRONICES_SUPPORTS: SpokesNativeRuntime";
                        InstallingPlantronicsSupportsCircularProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        if (m_isInstalledPlantronics == true)
                        {
                            InstallingPlantronicsSupportsTick.Visibility = System.Windows.Visibility.Visible;
                            InstallingPlantronicsSupports.Content = "Plantronics HUB_SDK_NATIVE_RUNTIME Support is installed, version: " + m_plantronicsSupportVersion;
                        }
                        else
                        {
                            InstallingPlantronicsSupports.Content = "Plantronics HUB_SDK_NATIVE_RUNTIME Support is already upto date version: " + m_plantronicsSupportVersion;
                        }

                        InstallingNavigatePro.Visibility = System.Windows.Visibility.Visible;
                        InstallingNavigateProCircularProgressBar.Visibility = System.Windows.Visibility.Visible;

                        // Any status other than up to date installs the chosen release,
                        // APPLICATION_INSTALLED_IS_NEWER_VERSION included. An up-to-date client
                        // goes on in this pass to RESTORING_USER_PREFEFERNCES_NAVIGATE_1, where
                        // only the client's backup is imported; the older product's import is
                        // started only from INSTALLING_NEW_NAVIGATE_PRO.
                        if (m_navigateProInstallationStatus != InstallationState.APPLICATION_INSTALLED_IS_UP_TO_DATE_VERSION)
                        {
                            this.m_installationState = Enum_InstallationState.INSTALLING_NEW_NAVIGATE_PRO;
                            InstallNewNavigatePro();
                            isWaiting = true;
                            break;
                        }
                        isWaiting = false;
                        break;
                    // Follow-up to the client install. A failed install has set
                    // m_isInstallationFailed but does not stop the run: preferences are still
                    // restored and cleanup still runs, and the failure is reported in
                    // DoWork_CompletedInstallation.
                    case Enum_InstallationState.INSTALLING_NEW_NAVIGATE_PRO:
                        ProgressStatus.Value = 70;
                        text = "INSTALLING_NEW_NAVIGATE_PRO";
                        InstallingNavigateProCircularProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        if (m_isInstalledNavigatePro == true)
                        {
                            InstallingNavigateProTick.Visibility = System.Windows.Visibility.Visible;
                            InstallingNavigatePro.Content = "Installing NavigatePro v" + m_navigateProVersion;
                        }
                        else
                        {
                            InstallingNavigatePro.Content = "Already installed NavigatePro v" + m_navigateProVersion;
                        }

                        RestoringUserPreferences.Visibility = System.Windows.Visibility.Visible;
                        m_installingstatus = "Restoring User Preferences ...";
                        StatusTextBox.Content = m_installingstatus;

                        this.m_installationState = Enum_InstallationState.RESTORING_USER_PREFEFERNCES_NAVIGATE_1;
                        // The older product's backup is imported first, and its exit resumes in
                        // the case that imports the client's backup. Both imports are started even
                        // when this run made no export.
                        RestoreUsersProfileNavigate1();
                        isWaiting = true;
                        break;
                    // Follow-up to the older product's import, whose exit code is not checked.
                    case Enum_InstallationState.RESTORING_USER_PREFEFERNCES_NAVIGATE_1:
                        ProgressStatus.Value = 70;
                        text = "RESTORING_USER_PREFEFERNCES_NAVIGATE_1";
                        InstallingNavigateProCircularProgressBar.Visibility = System.Windows.Visibility.Hidden;
                        this.m_installationState = Enum_InstallationState.RESTORING_USER_PREFEFERNCES_NAVIGATE_PRO;

                        // The client import's handler sets m_restoreNewLine when reg.exe exits
                        // with 0. DoWork_CompletedInstallation uses that flag to add back the line
                        // break of UserPrefIfMac.
                        RestoreUsersProfileNavigatePro();
                        isWaiting = true;
                        break;
                    case Enum_InstallationState.RESTORING_USER_PREFEFERNCES_NAVIGATE_PRO:
                        ProgressStatus.Value = 90;
                        text = "RESTORING_USER_PREFEFERNCES_NAVIGATE_PRO";
                        RestoringUserPreferencesTick.Visibility = System.Windows.Visibility.Visible;

                        Cleaningup.Visibility = System.Windows.Visibility.Visible;
                        this.m_installationState = Enum_InstallationState.CLEANING_UP;
                        m_installingstatus = "Cleaning up ...";
                        StatusTextBox.Content = m_installingstatus;
                        // Cleanup posts RunInstallationSequence through the dispatcher instead of
                        // calling it. The next call therefore starts after this one has returned,
                        // rather than nesting inside this loop.
                        Cleanup();
                        isWaiting = true;
                        break;
                    // Reached from Cleanup's posted call, so every run that gets past the restores
                    // ends here.
                    case Enum_InstallationState.CLEANING_UP:
                        ProgressString += "Setting up MultiInstances in Registry Local Machine \n\n";
                        SetupMultipleInstances();
                        InstallWindowErrorReport();

                        ProgressStatus.Value = 100;
                        text = "CLEANING_UP";
                        CleaningupTick.Visibility = System.Windows.Visibility.Visible;
                        // With a user-info CSV, the loop goes on in this pass to write it, and
                        // that state signals completion; otherwise completion is signalled here.
                        // The signal releases DoWork_WaitForInstallationComplete, whose worker
                        // then runs DoWork_CompletedInstallation.
                        if (this.m_isInstallUserInfo == true)
                        {
                            this.m_installationState = Enum_InstallationState.INSTALL_USER_LOGIN_INFORMATION;
                            isWaiting = false;
                        }
                        else
                        {
                            this.m_installationCompletedSignalEvent.Set();
                            isWaiting = true;
                        }
                        break;

                    case Enum_InstallationState.INSTALL_USER_LOGIN_INFORMATION:
                        // The state is set back to CLEANING_UP before the import. Any exception
                        // from InstallUserInfoCsvFile is logged and shown as a cross, and
                        // completion is signalled either way.
                        this.m_installationState = Enum_InstallationState.CLEANING_UP;
                        m_installingstatus = "Installing User Login information to Windows Users profile ...";
                        StatusTextBox.Content = m_installingstatus;
                        try
                        {
                            InstallUserInfoCsvFile();
                            InstallUserLoginInfoTick.Visibility = System.Windows.Visibility.Visible;
                        }
                        catch (Exception ex)
                        {
                            ProgressString += (ex.Message + "\n\n");
                            InstallUserLoginInfoCross.Visibility = System.Windows.Visibility.Visible;
                        }
                        this.m_installationCompletedSignalEvent.Set();
                        isWaiting = true;
                        break;
                    // Set only when the client is launched in DoWork_CompletedInstallation. A call
                    // in this state starts nothing.
                    case Enum_InstallationState.LAUNCH_NAVIGATE_PRO:
                        isWaiting = true;
                        break;
                    case Enum_InstallationState.IDLE:
                    case Enum_InstallationState.DOWNLOADING_INSTALLATION_FILE:
                    case Enum_InstallationState.DOWNLOADING_INSTALLATION_FILE_DONE:
                    default:
                        break;
                } // switch
                // Runs after every pass, including one that only started a process. The cases for
                // user login information and launch don't set text, so they log the previous
                // label.
                ProgressString = ProgressString + text + " complete\n";
            } // while
        }
        /// <summary>
        /// Runs on the BackgroundWorker's thread and blocks until
        /// m_installationCompletedSignalEvent is set. That happens at the end of the sequence, when
        /// cmd can't start in ChangeWorkingDirectoryToInstallation, when the release is not found,
        /// or when extraction fails.
        /// </summary>
        public void DoWork_WaitForInstallationComplete(object sender, DoWorkEventArgs e)
        {
            m_installationCompletedSignalEvent.WaitOne();
        }

        /// <summary>
        /// Runs on the UI thread once the worker's wait ends, because the worker was started from
        /// MainWindow_Loaded. m_isInstallationCompleted makes the cancel button close the window,
        /// and AllowWindowsRestart writes back any kept active hours before any of the exits below.
        /// </summary>
        public void DoWork_CompletedInstallation(object sender, RunWorkerCompletedEventArgs e)
        {
            m_isInstallationCompleted = true;
            AllowWindowsRestart();

            // m_isQuitRequested is also set by MainWindow_Loaded when the release is not found or
            // the zip can't be extracted. Those runs take the else branch too, report a failed
            // download and exit with its code.
            if (m_downloadManager.m_isQuitRequested == false)
            {
                CancelInstallButton.Content = "Close";
                StatusTextBox.Content = "Installation Complete";
                StatusTextBox.Width = 380;
                ShortDetailInstallCircularProgressBar.Visibility = System.Windows.Visibility.Hidden;
                // The versions recorded in SetupInstallationVersion are stored as the previous
                // install only when the client install exited with 0.
                if (m_isInstalledNavigatePro == true)
                {
                    m_registryManager.WriteRegistry("NavigateProPreviousInstalledOfficialVersion", m_prevOffcialReleaseVersion);
                    m_registryManager.WriteRegistry("NavigateProPreviousInstalledInternalVersion", m_prevInternalReleaseVersion);
                }
                // These three values are written on every run that reaches this point without a
                // quit request, whatever m_isInstallationFailed holds.
                m_registryManager.WriteRegistry("NavigateProInstalling", 0);
                m_registryManager.WriteRegistry("NavigateProNewInstallation", 1);
                m_registryManager.WriteRegistry("UpdatesAutoCheckNotAllow", 0);

            }
            else
            {
                ConsoleWriteError(ErrorCode.FAIL_IN_DOWNLOADING_INSTALLATION_FILE.ToString() + " - Fail to download Installation file");
                if (m_installFromCommandline == true)
                {
                    // In a command-line run a Return key press is sent before the exit, as on the
                    // success path below.
                    keybd_event(VK_RETURN, 0, 1, 0);
                }
                System.Environment.Exit((int)ErrorCode.FAIL_IN_DOWNLOADING_INSTALLATION_FILE);

            }
            // From the command line the process exits after this block: with 0 and "Installation
            // success", or with INSTALLATION_FAILED when m_isInstallationFailed is set.
            if (m_installFromCommandline == true)
            {
                if (m_isInstallationFailed == false)
                {
                    ConsoleWriteOutput("Installation success");
                    // The icon cache refresh and the launch happen only for the first instance.
                    // ie4uinit is waited for here on the UI thread before the process exits.
                    if (m_isFirstInstance)
                    {
                        RefreshIconCache();

                        if (m_isLaunchNavigateProOnCompleteInstallation)
                        {
                            LaunchNavigatePro();
                            this.m_installationState = Enum_InstallationState.LAUNCH_NAVIGATE_PRO;
                        }
                    }
                }
                else
                {
                    ConsoleWriteError(ErrorCode.INSTALLATION_FAILED.ToString());
                }
                keybd_event(VK_RETURN, 0, 1, 0);
                // Exit code 0 for success, otherwise the INSTALLATION_FAILED code.
                System.Environment.Exit(m_isInstallationFailed ? (int)ErrorCode.INSTALLATION_FAILED : 0);
            }
            else
            {
                // An interactive run stays open after completion unless the client is to be
                // launched; the cancel button then reads Close.
                if (m_isInstallationFailed == false)
                {

                    ConsoleWriteOutput("Installation completed Successfully");
                    if (m_isLaunchNavigateProOnCompleteInstallation)
                    {
                        m_registryManager.WriteRegistry("NavigateProNewInstallation", 1);
                        // Both conditions must hold: the value ended in CR LF when it was saved,
                        // and the client import exited with 0. The flag is cleared first, so the
                        // line break is added once. A missing value is created as "0" by the read.
                        if (m_restoreNewLine && m_prefIfMacValueHasNewLine)
                        {
                            m_restoreNewLine = false;
                            string userPrefIfMac = this.m_registryManager.ReadAndCreateRegistryMemberStrType("UserPrefIfMac", "0");
                            this.m_registryManager.WriteRegistry("UserPrefIfMac", userPrefIfMac + "\r\n");
                        }

                        // The rest runs on a thread-pool thread, so the icon refresh and the
                        // message box don't block the UI thread. Every path through it ends the
                        // process with exit code 0, including when the launch is declined.
                        Task.Run(() =>
                        {
                            RefreshIconCache();

                            if (m_isAutoInstall == false)
                            {
                                // With m_isAutoInstall the client is launched without asking.
                                if (MessageBox.Show("Installer will quit.\n\nLaunch NavigatePro?", "Installation complete", MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                                {
                                    LaunchNavigatePro();
                                    this.m_installationState = Enum_InstallationState.LAUNCH_NAVIGATE_PRO;
                                }
                                else
                                {
                                    m_isLaunchNavigateProOnCompleteInstallation = false;
                                }
                            }
                            else
                            {
                                LaunchNavigatePro();
                                this.m_installationState = Enum_InstallationState.LAUNCH_NAVIGATE_PRO;
                            }
                            System.Environment.Exit(0);
                        });
                    }
                }
                else
                {
                    ConsoleWriteError(ErrorCode.INSTALLATION_FAILED.ToString());
                }
            }

        }

        /// <summary>
        /// Makes the machine-wide MultipleInstances value match the platform: 1 on a server
        /// platform, 0 otherwise. The read creates the value as 0 when it is missing, and any
        /// stored text other than "0" counts as set. A write happens only when the stored value
        /// differs.
        /// </summary>
        void SetupMultipleInstances()
        {
            bool multipleInstance = (m_registryManager.ReadAndCreateRegistryLocalMachineMemberIntType("MultipleInstances", 0, false) == "0") ? false : true;
            if (m_isServerPlatform == true)
            {
                if (multipleInstance == false)
                {
                    m_registryManager.WriteRegistryToLocalMachineSetting("MultipleInstances", 1, false);
                }
            }
            else
            {
                if (multipleInstance == true)
                {
                    m_registryManager.WriteRegistryToLocalMachineSetting("MultipleInstances", 0, false);
                }
            }
        }

        /// <summary>
        /// Writes the three crash-dump values only when DumpCount can't be read, since a read that
        /// throws is taken as absence. An existing DumpCount leaves all three as they are.
        /// DumpFolder is passed with %LOCALAPPDATA% in its text.
        /// </summary>
        public void InstallWindowErrorReport()
        {
            bool hasDumpSetting = false;
            try
            {
                m_registryManager.ReadRegistrFromWindowErrorReportSetting("DumpCount", false);
                hasDumpSetting = true;
            }
            catch (Exception)
            {
                hasDumpSetting = false;
            }
            if (hasDumpSetting == false)
            {
                m_registryManager.WriteRegistryToWIndowErrorReportDumpSetting("DumpCount", 3, false);
                m_registryManager.WriteRegistryToWIndowErrorReportDumpSetting("DumpType", 2, false);
                m_registryManager.WriteRegistryToWIndowErrorReportDumpSetting("DumpFolder", @"%LOCALAPPDATA%\NavigateSfb\CrashDumps", false);
            }
        }

        /// <summary>
        /// Reads a CSV of users and writes a UserInfo.txt into each listed user's profile, under
        /// AppData\Local and, when it can be accessed, AppData\Roaming. Nothing happens when
        /// m_userInfoFilename doesn't exist. The first line gives the column order, and each later
        /// row names a profile folder, an import file and four hot-desk values. Any exception, a
        /// declined prompt included, ends the import and is rethrown keeping only its message,
        /// which the INSTALL_USER_LOGIN_INFORMATION state logs.
        /// </summary>
        public void InstallUserInfoCsvFile()
        {
            string windowsUserDirectory = "";
            string path = "";
            try
            {
                bool isUserInfoCsvValid = false;
                bool isAppDir = false;
                // The home root is cut from this process's own profile. For example, an
                // ApplicationData of C:\Users\someone\AppData\Roaming has the parent
                // C:\Users\someone\AppData; LastIndexOf("Users") is 3, plus 5 gives 8, and the
                // substring is C:\Users. Each row's folder is looked up under that root.
                string appDataDirectory = System.IO.Directory.GetParent(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)).FullName;
                int index = appDataDirectory.LastIndexOf("Users") + 5;
                string homeDiretory = appDataDirectory.Substring(0, index);
                if (System.IO.File.Exists(m_userInfoFilename))
                {
                    string dir;
                    string directoryAppDir = "";
                    string defHomeDirectory;
                    string fileName;
                    string fileNameAppDir = "";
                    string importFile;
                    // Sized for the fallback reader below; ReadAllLines replaces it with an array
                    // exactly as long as the file. In the fallback, unused slots stay null, and
                    // the row loop stops at the first null.
                    string[] lines = new string[1000];


                    try
                    {
                        // If ReadAllLines fails, for example because the file is held open, it is
                        // read again with FileShare.ReadWrite into the array, which grows as needed.
                        lines = System.IO.File.ReadAllLines(m_userInfoFilename);
                    }
                    catch (Exception)
                    {
                        try
                        {
                            FileStream s = new FileStream(m_userInfoFilename, FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                            using (System.IO.StreamReader file = new System.IO.StreamReader(s))
                            {
                                string line;
                                int k = 0;
                                while ((line = file.ReadLine()) != null)
                                {
                                    if (k == lines.Length)
                                    {
                                        Array.Resize(ref lines, lines.Length * 2);
                                    }
                                    lines[k] = line;
                                    k++;
                                }
                                file.Close();
                            }
                            s.Close();
                        }
                        catch (Exception ex)
                        {
                            // When both reads fail the error is only shown. lines then holds only
                            // nulls, so the heading Split below throws into the outer catch.
                            MessageBox.Show(ex.Message + "\n" + ex.StackTrace + "\n" + windowsUserDirectory + "\n" + path + "n", "Fails to open file: " + m_userInfoFilename, MessageBoxButton.OK, MessageBoxImage.Hand);

                        }
                    }

                    // Default column positions, used for any heading missing from the first line.
                    // Headings must match exactly, case and spaces included, and with a repeated
                    // heading the last position wins. For example, the first line "Import
                    // file,Windows User" gives windowsUserIndexCol 1 and
                    // importFileforUserLoginInfoIndexCol 0, while the four hot-desk columns keep 2
                    // to 5.
                    int windowsUserIndexCol = 0;
                    int importFileforUserLoginInfoIndexCol = 1;
                    int hotDeskNumberIndexCol = 2;
                    int hotDeskPinIndexCol = 3;
                    int softPhoneNumberIndexCol = 4;
                    int softPhoneHotDeskPinIndexCol = 5;
                    int i = 0;

                    string[] headings = lines[0].Split(',');
                    foreach (string heading in headings)
                    {
                        if (heading == "Windows User")
                        {
                            windowsUserIndexCol = i;
                        }
                        else if (heading == "Import file")
                        {
                            importFileforUserLoginInfoIndexCol = i;
                        }
                        else if (heading == "Partner Hot Desk Number")
                        {
                            hotDeskNumberIndexCol = i;
                        }
                        else if (heading == "Partner Hot Desk Code")
                        {
                            hotDeskPinIndexCol = i;
                        }
                        else if (heading == "Softphone Hot Desk Number")
                        {
                            softPhoneNumberIndexCol = i;
                        }
                        else if (heading == "Softphone Hot Desk Code")
                        {
                            softPhoneHotDeskPinIndexCol = i;
                        }

                        i++;
                    }

                    string row = "";
                    int j = 0;
                    // Rows start at 1 to skip the headings. Fields are split on every comma with
                    // no quoting, so a value that contains a comma shifts the later fields. A row
                    // shorter than a used column index throws and ends the whole import.
                    for (j = 1; j < lines.Length; j++)
                    {
                        if (lines[j] == null)
                        {
                            break;
                        }
                        row = lines[j];
                        // Empty lines are skipped.
                        if (row.Length > 0)
                        {
                            fileName = "";
                            fileNameAppDir = "";
                            dir = "";
                            isAppDir = false;
                            string[] colValues = row.Split(',');

                            windowsUserDirectory = colValues[windowsUserIndexCol];
                            path = homeDiretory + "\\" + windowsUserDirectory;
                            // A row whose profile folder doesn't exist under the home root is
                            // skipped without a message.
                            if (System.IO.Directory.Exists(path))
                            {
                                defHomeDirectory = path + "\\AppData\\Roaming";
                                if (System.IO.Directory.Exists(defHomeDirectory))
                                {
                                    // Find if can access the directory AppData\Roaming"
                                    try
                                    {
                                        System.IO.Directory.GetAccessControl(defHomeDirectory);
                                        isAppDir = true;
                                        directoryAppDir = defHomeDirectory + "\\NavigateSfb\\UserInfo\\";
                                        fileNameAppDir = directoryAppDir + "UserInfo.txt";
                                    }
                                    catch (System.UnauthorizedAccessException)
                                    {
                                        isAppDir = false;
                                        // Answering No stops the whole import by throwing.
                                        // Answering Yes skips only this row, so neither file is
                                        // written for this user.
                                        if (MessageBox.Show("Unauthorised Access " + defHomeDirectory + "\n\n Continue?", "Denied Access", MessageBoxButton.YesNo, MessageBoxImage.Hand) == MessageBoxResult.No)
                                        {
                                            throw new Exception("Unauthorised Access " + defHomeDirectory);
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                }

                                // The Local file is always the target. The Roaming file is added
                                // only when the access check above passed.
                                dir = path + "\\AppData\\Local\\NavigateSfb\\UserInfo\\";
                                fileName = dir + "UserInfo.txt";
                                // The file holds one key,value pair per CR LF line: NewUpdate,1,
                                // then Importfile with the path, then the four hot-desk lines in
                                // the order below.
                                var userInfo = "NewUpdate,1\r\n";

                                importFile = colValues[importFileforUserLoginInfoIndexCol];
                                userInfo += "Importfile," + importFile + "\r\n";
                                // The import file is checked after its line is added but before
                                // anything is written. So Yes skips the whole row, and No ends the
                                // import.
                                if (System.IO.File.Exists(importFile) == false)
                                {
                                    if (MessageBox.Show("File not exists: \n" + importFile + "\n\n Continue?", "Invalid File Path", MessageBoxButton.YesNo, MessageBoxImage.Hand) == MessageBoxResult.No)
                                    {
                                        throw new Exception("File not exists: \n" + importFile);
                                    }
                                    else
                                    {
                                        continue;
                                    }
                                }
                                string val = colValues[hotDeskNumberIndexCol];
                                userInfo += "PartnerPhoneHotDeskNumber," + val + "\r\n";

                                val = colValues[hotDeskPinIndexCol];
                                userInfo += "PartnerPhoneHotDeskCode," + val + "\r\n";

                                val = colValues[softPhoneNumberIndexCol];
                                userInfo += "SoftPhoneHotDeskNumber," + val + "\r\n";

                                val = colValues[softPhoneHotDeskPinIndexCol];
                                userInfo += "SoftPhoneHotDeskCode," + val + "\r\n";

                                if (fileName.Length > 0)
                                {
                                    // Both writes run. The Roaming call is the left operand of &&,
                                    // so it runs even when the Local write failed, and the row
                                    // counts only when both succeed.
                                    bool isWritten = AppendToFile(path, dir, ref fileName, ref userInfo);

                                    if (isAppDir == true)
                                    {
                                        isWritten = AppendToFile(path, directoryAppDir, ref fileNameAppDir, ref userInfo) && isWritten;
                                    }

                                    // One row written without error is enough to count the import as
                                    // valid.
                                    if (isWritten == true)
                                    {
                                        isUserInfoCsvValid = true;
                                    }
                                }
                            }
                        }
                    }

                    // The machine-wide counter goes up by one per run in which at least one row
                    // was written, for example from 0 to 1. The read creates it as 0 when it is
                    // missing.
                    if (isUserInfoCsvValid == true)
                    {
                        // increment the count if it number is valid
                        int countToUseDefaultPreference = int.Parse(m_registryManager.ReadAndCreateRegistryLocalMachineMemberIntType("CountToUseDefaultPreference", 0, false));
                        countToUseDefaultPreference = countToUseDefaultPreference + 1;
                        m_registryManager.WriteRegistryToLocalMachineSetting("CountToUseDefaultPreference", countToUseDefaultPreference, false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// This replaces fileName with exactly str. An existing file is deleted, an empty one is
        /// created, and then str is appended. If the home directory is missing it returns without
        /// writing. It returns false only when an error was shown.
        /// </summary>
        public bool AppendToFile(string windowsUserHomeDirectory, string directory, ref string fileName, ref string str)
        {
            // exec records the last step reached and appears in the error's title. For example, a
            // failure while deleting an existing file shows "Exception in AppendToFile: 5".
            int exec = 0;
            try
            {

                // The caller counts this case as written even though nothing is written.
                if (System.IO.Directory.Exists(windowsUserHomeDirectory) == false)
                {
                    exec = 1;
                    return true;
                }

                exec = 2;
                if (System.IO.Directory.Exists(directory) == false)
                {
                    exec = 3;
                    System.IO.Directory.CreateDirectory(directory);
                }

                exec = 4;
                // Deleting the file and creating an empty one before appending means the result
                // holds only str, with no earlier content. The ref parameters are never changed.
                if (System.IO.File.Exists(fileName))
                {
                    exec = 5;
                    System.IO.File.Delete(fileName);
                }

                exec = 6;
                FileStream f = new FileStream(fileName, FileMode.OpenOrCreate, System.IO.FileAccess.ReadWrite);
                exec = 7;
                StreamWriter streamWriter = new StreamWriter(f);
                exec = 8;
                streamWriter.Close();
                exec = 9;
                f.Close();
                exec = 10;
                // The file is closed by the using block even when a write or close throws.
                using (FileStream file = new FileStream(fileName, FileMode.Append, System.IO.FileAccess.Write))
                {
                    exec = 11;
                    StreamWriter s = new StreamWriter(file);
                    exec = 12;
                    s.Write(str);
                    exec = 13;
                    s.Close();
                    exec = 14;
                    file.Close();
                }
                exec = 15;
                return true;
            }
            catch (Exception ex)
            {
                // Errors are shown and then reported to the caller, which does not count the row.
                MessageBox.Show(ex.Message + "\n" + ex.StackTrace + "\n" + windowsUserHomeDirectory + "\n" + directory + "n", "Exception in AppendToFile: " + exec.ToString(), MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }
        /// <summary>
        /// cmd runs in m_exePath and changes only its own directory. Its exit resumes the sequence
        /// in CHANGE_TO_INSTALLATION_DIRECTORY. If cmd can't start, the run is marked completed and
        /// failed, and the worker is released.
        /// </summary>
        public void ChangeWorkingDirectoryToInstallation()
        {
            string command = "cmd.exe";
            string argument = "/C cd /d \"%~dp0\" ";
            try
            {
                ExecuteCommandlineObject(command, argument, m_exePath, false);
            }
            catch (Exception)
            {
                m_isInstallationCompleted = true;
                m_isInstallationFailed = true;
                this.m_installationCompletedSignalEvent.Set();
            }
        }

        /// <summary>
        /// Starts the process with no window. For the sequence it returns at once, and the process's
        /// exit hands exitCodeHandler its exit code and then calls RunInstallationSequence, both
        /// on the UI thread. isWaitForExit waits for the exit instead, with no such call. Throws when
        /// the process can't start.
        /// </summary>
        public void ExecuteCommandlineObject(string command, string argument, string workingDirectory, bool isWaitForExit, Action<int> exitCodeHandler = null)
        {
            Process process = new Process();
            process.StartInfo = new ProcessStartInfo(command, argument);
            process.StartInfo.WorkingDirectory = workingDirectory;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            // Every call logs its command line before the process starts.
            ProgressString += command + " " + argument + "\n";

            // This path attaches no Exited handler, so the sequence is not resumed.
            // RefreshIconCache uses it.
            if (isWaitForExit)
            {
                process.Start();
                process.WaitForExit();
                return;
            }

            // Events are turned on and the handler is attached before Start, so the exit can't be
            // missed. Exited is raised on a thread-pool thread, so the handler and
            // RunInstallationSequence are posted to the dispatcher. The handler runs first, so the
            // next state sees its flags; for example, m_isUninstalledNavigatePro is set before
            // UNINSTALLING_CURRENT_NAVIGATE_PRO reads it.
            process.EnableRaisingEvents = true;
            process.Exited += (sender, e) => Dispatcher.BeginInvoke(new Action(() =>
            {
                if (exitCodeHandler != null)
                {
                    exitCodeHandler(process.ExitCode);
                }
                RunInstallationSequence();
            }));
            process.Start();
        }

        public string GetCurrentWorkingDirectory()
        {
            return System.IO.Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// All five paths hang off m_workingdirectory, the Installation folder of the extracted
        /// release. For example, with m_installationFullPathSubDirectory X, the client's backup is
        /// X\Installation\Registry_Backup.reg.
        /// </summary>
        public void SetupReferencesToIntallationDirectory()
        {
            m_workingdirectory = m_installationFullPathSubDirectory + @"\Installation";
            m_vs2015SupportDirectory = m_workingdirectory + @"\VS2015Prerequesites";
            m_plantronicsDirectory = m_workingdirectory + @"\Plantronics";
            m_userPreferenceFile = m_workingdirectory + @"\Registry_Backup.reg";
            m_userPreferenceNavigate1File = m_workingdirectory + @"\Registry_Backup_Navigate_1.reg";
        }

        /// <summary>
        /// With Conditional("DEBUG"), every call, arguments included, is left out of builds without
        /// DEBUG. The boxes therefore appear only in debug builds, and their title shows
        /// m_debugExecSequenceNumber.
        /// </summary>
        [Conditional("DEBUG")]
        public void DebugShowWindowsMessagebox(string text)
        {
            MessageBox.Show(text, "Debug: " + m_debugExecSequenceNumber);
        }

        /// <summary>
        /// Copies the older product's preferences when NavigatePro has none yet.
        /// </summary>
        public void MigrateUserPrefOldNavigateToNavigatePro()
        {
            if (m_registryManager.IsNavigate_1_RegistryPathExist() && m_registryManager.IsNavigateProRegistryPathExist() == false)
            {
                m_registryManager.CopyUserPrefFromNavigate1ToNavigatePro();
            }
        }

        /// <summary>
        /// /y lets reg.exe overwrite an existing backup without asking. The key and the file are
        /// quoted, so paths with spaces pass as single arguments. No exit handler is given, so the
        /// exit only resumes the sequence.
        /// </summary>
        void ExportRegistry(string registryKey, string backupFile)
        {
            ExecuteCommandlineObject("reg.exe", "export \"" + registryKey + "\" \"" + backupFile + "\" /y", m_exePath, false);
        }

        /// <summary>
        /// The exit code goes to exitCodeHandler when one is given; either way, the exit resumes
        /// the sequence.
        /// </summary>
        void ImportRegistry(string backupFile, Action<int> exitCodeHandler = null)
        {
            ExecuteCommandlineObject("reg.exe", "import \"" + backupFile + "\"", m_exePath, false, exitCodeHandler);
        }

        public void SaveUsersProfileInNavigate_1()
        {
            ExportRegistry(@"HKCU\SOFTWARE\ValvaRen\Navigate", m_userPreferenceNavigate1File);
        }

        /// <summary>
        /// The export does not keep the line break at the end of UserPrefIfMac, so whether it has one
        /// is recorded for DoWork_CompletedInstallation.
        /// </summary>
        public void SaveUsersProfileInNavigatePro()
        {
            try
            {
                // A read that throws counts as no line break.
                m_prefIfMacValueHasNewLine = m_registryManager.ReadRegistry("UserPrefIfMac").EndsWith("\r\n");
            }
            catch (Exception)
            {
                m_prefIfMacValueHasNewLine = false;
            }
            ExportRegistry(@"HKCU\SOFTWARE\ValvaRen\NavigatePro", m_userPreferenceFile);
        }

        public void RestoreUsersProfileNavigate1()
        {
            ImportRegistry(m_userPreferenceNavigate1File);
        }

        public void RestoreUsersProfileNavigatePro()
        {
            ImportRegistry(m_userPreferenceFile, exitCode => m_restoreNewLine = (exitCode == 0));
        }

        /// <summary>
        /// Each call uninstalls the SDK component that the state names next, and moves the state on.
        /// </summary>
        public void UninstallAllPlantronicsSupport()
        {
            // In any other state this starts nothing, and so nothing resumes the sequence. For
            // example, from UNINSTALLING_PLANTRONICES_SpokesSDKRuntime it stores the Native
            // Runtime state and removes that component.
            switch (m_installationState)
            {
                case Enum_InstallationState.START_UNINSTALL_ALL_PLANTRONICS_SUPPORT:
                    m_installationState = Enum_InstallationState.UNINSTALLING_PLANTRONICES_SpokesSDKStartup;
                    UnInstallPlantroniceSupportSpokesSDKStartup();
                    break;
                case Enum_InstallationState.UNINSTALLING_PLANTRONICES_SpokesSDKStartup:
                    m_installationState = Enum_InstallationState.UNINSTALLING_PLANTRONICES_SpokesSDKRuntime;
                    UnInstallPlantroniceSupportSpokesSDKRuntime();
                    break;
                case Enum_InstallationState.UNINSTALLING_PLANTRONICES_SpokesSDKRuntime:
                    m_installationState = Enum_InstallationState.UNINSTALLING_PLANTRONICES_SpokesSDKNativeRuntime;
                    UnInstallPlantroniceSupportSpokesSDKNativeRuntime();
                    break;
            }
        }

        /// <summary>
        /// Runs msiexec quietly, without restarting Windows, for the sequence.
        /// </summary>
        void ExecuteMsiexec(string argument, Action<int> exitCodeHandler)
        {
            ExecuteCommandlineObject("msiexec.exe", argument + " /qn /norestart", m_exePath, false, exitCodeHandler);
        }

        /// <summary>
        /// msiexec /i of an SDK component's installer in m_plantronicsDirectory; installedHandler runs
        /// when it succeeds.
        /// </summary>
        void InstallPlantronicsComponent(string installerFileName, Action installedHandler)
        {
            // Only exit code 0 counts. Any other code leaves the component's status as detected.
            ExecuteMsiexec("/i \"" + m_plantronicsDirectory + "\\" + installerFileName + "\"", exitCode =>
            {
                if (exitCode == 0)
                {
                    installedHandler();
                }
            });
        }

        /// <summary>
        /// msiexec /x of a product code. Without a product code there is nothing to run, and the
        /// sequence carries on as after a command.
        /// </summary>
        void UnInstallProduct(string productCode, Action<int> exitCodeHandler = null)
        {
            // The post, rather than a direct call, lets the current loop return first.
            // exitCodeHandler is not called in this case, so any flag it would set keeps its
            // earlier value.
            if (productCode.Length == 0)
            {
                Dispatcher.BeginInvoke(new Action(RunInstallationSequence));
                return;
            }
            ExecuteMsiexec("/x " + productCode, exitCodeHandler);
        }

        public void InstallPlantroniceSupportSpokesSDKStartup()
        {
            // APPLICATION_NEW_VERSION_INSTALLED marks the component as put in by this run. The
            // add-mode checks then don't install it again, and the remove-mode checks leave it in
            // place.
            InstallPlantronicsComponent(m_plantronics_HUB_SDK_Startup_InstallerFileName, () => m_plantronics_HUB_SDK_Startup_InstallationStatus = InstallationState.APPLICATION_NEW_VERSION_INSTALLED);
        }

        public void InstallPlantroniceSupportSpokesSDKRuntime()
        {
            InstallPlantronicsComponent(m_plantronics_HUB_SDK_RUNTIME_InstallerFileName, () => m_plantronics_HUB_SDK_RUNTIME_InstallationStatus = InstallationState.APPLICATION_NEW_VERSION_INSTALLED);
        }

        public void InstallPlantroniceSupportSpokesSDKNativeRuntime()
        {
            InstallPlantronicsComponent(m_plantronics_HUB_SDK_NATIVE_RUNTIME_InstallerFileName, () => m_plantronics_HUB_SDK_NATIVE_RUNTIME_InstallationStatus = InstallationState.APPLICATION_NEW_VERSION_INSTALLED);
        }

        public void UnInstallPlantroniceSupportSpokesSDKStartup()
        {
            UnInstallProduct(m_plantronics_HUB_SDK_Startup_CurrentInstalledProductCode);
        }

        public void UnInstallPlantroniceSupportSpokesSDKRuntime()
        {
            UnInstallProduct(m_plantronics_HUB_SDK_RUNTIME_CurrentInstalledProductCode);
        }

        public void UnInstallPlantroniceSupportSpokesSDKNativeRuntime()
        {
            UnInstallProduct(m_plantronics_HUB_SDK_NATIVE_RUNTIME_CurrentInstalledProductCode);
        }

        /// <summary>
        /// Keeps the installed client's serial, unless -guid gives one, then uninstalls the client.
        /// </summary>
        public void UnInstallCurrentNavigatePro()
        {
            UninstallCurrentNavigatePro.Visibility = System.Windows.Visibility.Visible;
            UninstallCurrentNavigateProCircularProgressBar.Visibility = System.Windows.Visibility.Visible;
            m_installingstatus = "Uninstalling NavigatePro v" + m_navigateProCurrentInstalledVersion + " ...";
            StatusTextBox.Content = m_installingstatus;
            // A FileFormatException leaves an empty serial. With -guid, the serial is taken from
            // the option in InstallNewNavigatePro instead.
            if (m_dictionaryCommandLineArgument.ContainsKey("-guid") == false)
            {
                try
                {
                    m_registryManager.FetchGuidSerialFromXmlFile("GuidSerialNumber", ref m_guidSerial);
                }
                catch (FileFormatException)
                {
                    m_guidSerial = "";
                }
            }
            // The handler records whether msiexec exited with 0. The
            // UNINSTALLING_CURRENT_NAVIGATE_PRO case then reads that flag.
            UnInstallProduct(m_navigateProCurrentInstalledProductCode, exitCode => m_isUninstalledNavigatePro = (exitCode == 0));
        }

        /// <summary>
        /// Installs the chosen release's client from m_workingdirectory, then writes the serial into
        /// its install folder.
        /// </summary>
        public void InstallNewNavigatePro()
        {
            m_installingstatus = "Installing NavigatePro v" + m_navigateProVersion + " ...";
            StatusTextBox.Content = m_installingstatus;
            // Exit code 0 marks the client installed; any other code marks the run failed and
            // skips the serial. A -guid value replaces the kept serial, an empty serial writes
            // nothing, and the serial file goes to m_navigateProInstallPath.
            ExecuteMsiexec("/i \"" + m_workingdirectory + "\\" + m_navigateProInstallerFileName + "\"", exitCode =>
            {
                m_isInstalledNavigatePro = (exitCode == 0);
                if (m_isInstalledNavigatePro == false)
                {
                    m_isInstallationFailed = true;
                    return;
                }
                string guidSerial = "";
                if (m_dictionaryCommandLineArgument.TryGetValue("-guid", out guidSerial))
                {
                    m_guidSerial = guidSerial;
                }
                if (m_guidSerial.Length > 0)
                {
                    m_registryManager.SaveGuidSerialToXmlFile(m_guidSerial, m_navigateProInstallPath);
                }
            });
        }

        /// <summary>
        /// Deletes the downloaded zip unless it is kept, then carries the sequence on.
        /// </summary>
        public void Cleanup()
        {
            // With m_isKeepDownloadedInstallationFile set, the zip stays at m_downloadedLocation.
            // The posted call resumes the sequence in CLEANING_UP after the current loop returns.
            if (m_isKeepDownloadedInstallationFile == false)
            {
                File.Delete(m_downloadedLocation);
            }
            Dispatcher.BeginInvoke(new Action(RunInstallationSequence));
        }

        /// <summary>
        /// Starts m_navigateProExe without waiting for it. It is called on the UI thread in
        /// command-line runs and on a thread-pool thread in interactive ones.
        /// </summary>
        public void LaunchNavigatePro()
        {
            Process.Start(m_navigateProExe);
        }

        public void RefreshIconCache()
        {
            // Blocks until ie4uinit exits, and does not resume the sequence.
            ExecuteCommandlineObject("ie4uinit.exe", "-show", m_exePath, true);
        }

        /// <summary>
        /// The run, once the window has loaded: the release is chosen and Windows restarts deferred,
        /// the completion worker and the download start, then the zip is extracted, the installed
        /// applications detected and the sequence started.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // -userinfo turns on the CSV step after cleanup. -launch with "0" turns the launch off
            // and any other value turns it on; without the option, the field keeps its value.
            string userInfoFilename = "";
            if (m_dictionaryCommandLineArgument.TryGetValue("-userinfo", out userInfoFilename))
            {
                m_userInfoFilename = userInfoFilename;
                m_isInstallUserInfo = true;
            }
            string launchNavigatePro = "";
            if (m_dictionaryCommandLineArgument.TryGetValue("-launch", out launchNavigatePro))
            {
                m_isLaunchNavigateProOnCompleteInstallation = (launchNavigatePro != "0");
            }

            // The release is chosen first, because the download address, the zip path and the
            // extraction paths all come from it.
            bool isReleaseFound = SetupInstallationVersion();

            if (m_hasUxSettingForDeferRestart)
            {
                // Active hours are moved before the long work starts, and AllowWindowsRestart puts
                // them back in DoWork_CompletedInstallation.
                DeferWindowsRestart();
            }

            m_isInstallationCompleted = false;
            // The worker starts before any path that can signal completion, so each ending below
            // reaches DoWork_CompletedInstallation. It is created on the UI thread, so its
            // completed event runs there.
            BackgroundWorker installationWorker = new BackgroundWorker();
            installationWorker.DoWork += DoWork_WaitForInstallationComplete;
            installationWorker.RunWorkerCompleted += DoWork_CompletedInstallation;
            installationWorker.RunWorkerAsync();

            if (isReleaseFound == false)
            {
                // The run ends as a failed download does.
                m_downloadManager.m_isQuitRequested = true;
                m_installationCompletedSignalEvent.Set();
                return;
            }

            // Extraction waits for the download's signal on a thread-pool thread, so the UI stays
            // responsive. StartInstallationSequence is posted back to the dispatcher because its
            // states change WPF controls.
            m_downloadManager.DownloadNavigateProZip();

            Task.Run(() =>
            {
                m_downloadCompletedSignalEvent.WaitOne();
                try
                {
                    m_zipManager.ExtractNavigateProZip();
                    Dispatcher.BeginInvoke(new Action(StartInstallationSequence));
                }
                catch (Exception ex)
                {
                    // A zip that can't be extracted ends the run as a failed download does.
                    ProgressString += ex.Message + "\n";
                    m_downloadManager.m_isQuitRequested = true;
                    m_installationCompletedSignalEvent.Set();
                }
            });
        }

        /// <summary>
        /// Picks the release of the -version option, or the newest, from the four parallel lists.
        /// Returns false when the release is not in them.
        /// </summary>
        bool SetupInstallationVersion()
        {
            // Index 0 of the lists is never chosen: IndexOf gives -1 for an unknown version, and
            // both -1 and 0 are rejected. For example, a -version matching entry 3 picks entry 3
            // of m_listDownloadFileName, m_listDownloadedInstallationSubDirectory and
            // m_versionInternalVersionDetail.
            int index = 1;
            string version = "";
            if (m_dictionaryCommandLineArgument.TryGetValue("-version", out version))
            {
                index = m_versionToBeInstalled.IndexOf(version);
                if (index < 1)
                {
                    string versionError = "Version " + version + " is not a release of this installer";
                    ConsoleWriteError(versionError);
                    ProgressString += versionError + "\n";
                    return false;
                }
            }

            m_downloadFileName = m_listDownloadFileName[index];
            // The address and the local path are plain concatenations, so m_webSiteAddress and
            // m_downloadFolder must end with a separator. The chosen versions are also kept as the
            // previous versions that are written on success.
            m_downloadAddress = m_webSiteAddress + m_downloadFileName;
            m_downloadedLocation = m_downloadFolder + m_downloadFileName;
            m_installationSubDirectory = m_listDownloadedInstallationSubDirectory[index];
            m_installationFullPathSubDirectory = m_extractWhereTo + m_installationSubDirectory;
            SetupReferencesToIntallationDirectory();
            m_navigateProVersion = m_versionToBeInstalled[index];
            m_prevOffcialReleaseVersion = m_navigateProVersion;
            m_prevInternalReleaseVersion = m_versionInternalVersionDetail[index];
            return true;
        }

        /// <summary>
        /// True only when both values read without throwing.
        /// </summary>
        public bool HasUxSettingsDeferRestartRegisteryAttributes()
        {
            try
            {
                m_registryManager.ReadRegistrFromUxSetting("ActiveHoursStart", false);
                m_registryManager.ReadRegistrFromUxSetting("ActiveHoursEnd", false);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps the active hours and sets them around the current hour, so that Windows does not
        /// restart during the installation.
        /// </summary>
        void DeferWindowsRestart()
        {
            // Both kept values are parsed before anything is written. At hour 14, the start
            // becomes (14+23)%24 = 13 and the end (14+11)%24 = 1, wrapping past midnight; at hour
            // 0 they are 23 and 11.
            m_activeHoursStart = int.Parse(m_registryManager.ReadRegistrFromUxSetting("ActiveHoursStart", false));
            m_activeHoursEnd = int.Parse(m_registryManager.ReadRegistrFromUxSetting("ActiveHoursEnd", false));
            int hour = DateTime.Now.Hour;
            m_registryManager.WriteRegistryToUxSetting("ActiveHoursStart", (hour + 23) % 24, false);
            m_registryManager.WriteRegistryToUxSetting("ActiveHoursEnd", (hour + 11) % 24, false);
        }

        /// <summary>
        /// Writes the kept active hours back; does nothing while they are not kept.
        /// </summary>
        public void AllowWindowsRestart()
        {
            // -1 in either field means nothing was kept.
            if (m_activeHoursStart != -1 && m_activeHoursEnd != -1)
            {
                m_registryManager.WriteRegistryToUxSetting("ActiveHoursStart", m_activeHoursStart, false);
                m_registryManager.WriteRegistryToUxSetting("ActiveHoursEnd", m_activeHoursEnd, false);
            }
        }

        /// <summary>
        /// A null or empty installed version means not installed; otherwise the registry manager's
        /// comparison decides the status.
        /// </summary>
        InstallationState GetInstallationState(string installedVersion, string version)
        {
            if (string.IsNullOrEmpty(installedVersion))
            {
                return InstallationState.APPLICATION_NOT_INSTALLED;
            }
            return m_registryManager.CompareVersion(installedVersion, version);
        }

        /// <summary>
        /// Finds the installed client and SDK components in the Uninstall keys and compares each with
        /// the version this run installs.
        /// </summary>
        void ValidateInstalledApplications()
        {
            // Each GetVersion call also fills in a product code by ref. The uninstall steps pass
            // that code to msiexec /x, and UnInstallProduct skips the uninstall when the code is
            // empty.
            m_navigateProCurrentInstalledVersion = m_registryManager.GetVersion(m_navigateProDisplayName, false, m_navigateProCurrentInstalledProductCodeSearchStr, false, ref m_navigateProCurrentInstalledProductCode);
            m_navigateProInstallationStatus = GetInstallationState(m_navigateProCurrentInstalledVersion, m_navigateProVersion);

            m_plantronics_HUB_SDK_Startup_CurrentInstalledVersion = m_registryManager.GetVersion(m_plantronics_HUB_SDK_Startup_DisplayName, false, m_plantronics_HUB_SDK_Startup_CurrentInstalledProductCodeSearchStr, false, ref m_plantronics_HUB_SDK_Startup_CurrentInstalledProductCode);
            m_plantronics_HUB_SDK_Startup_InstallationStatus = GetInstallationState(m_plantronics_HUB_SDK_Startup_CurrentInstalledVersion, m_plantronicsSupportVersion);

            m_plantronics_HUB_SDK_RUNTIME_CurrentInstalledVersion = m_registryManager.GetVersion(m_plantronics_HUB_SDK_RUNTIME_DisplayName, false, m_plantronics_HUB_SDK_RUNTIME_CurrentInstalledProductCodeSearchStr, false, ref m_plantronics_HUB_SDK_RUNTIME_CurrentInstalledProductCode);
            m_plantronics_HUB_SDK_RUNTIME_InstallationStatus = GetInstallationState(m_plantronics_HUB_SDK_RUNTIME_CurrentInstalledVersion, m_plantronicsSupportVersion);

            m_plantronics_HUB_SDK_NATIVE_RUNTIME_CurrentInstalledVersion = m_registryManager.GetVersion(m_plantronics_HUB_SDK_NATIVE_RUNTIME_DisplayName, false, m_plantronics_HUB_SDK_NATIVE_RUNTIME_CurrentInstalledProductCodeSearchStr, false, ref m_plantronics_HUB_SDK_NATIVE_RUNTIME_CurrentInstalledProductCode);
            m_plantronics_HUB_SDK_NATIVE_RUNTIME_InstallationStatus = GetInstallationState(m_plantronics_HUB_SDK_NATIVE_RUNTIME_CurrentInstalledVersion, m_plantronicsSupportVersion);

            // The event is set once all four statuses are known and before the optional message
            // box, so a thread waiting on it is not held by the dialog.
            m_waitForValidateInstalledApplicationEvent.Set();

            if (m_isShowUninstalledComp)
            {
                string uninstalledComponents = "";
                if (m_navigateProInstallationStatus == InstallationState.APPLICATION_NOT_INSTALLED)
                {
                    uninstalledComponents += m_navigateProDisplayName + "\n";
                }
                if (m_plantronics_HUB_SDK_Startup_InstallationStatus == InstallationState.APPLICATION_NOT_INSTALLED)
                {
                    uninstalledComponents += m_plantronics_HUB_SDK_Startup_DisplayName + "\n";
                }
                if (m_plantronics_HUB_SDK_RUNTIME_InstallationStatus == InstallationState.APPLICATION_NOT_INSTALLED)
                {
                    uninstalledComponents += m_plantronics_HUB_SDK_RUNTIME_DisplayName + "\n";
                }
                if (m_plantronics_HUB_SDK_NATIVE_RUNTIME_InstallationStatus == InstallationState.APPLICATION_NOT_INSTALLED)
                {
                    uninstalledComponents += m_plantronics_HUB_SDK_NATIVE_RUNTIME_DisplayName + "\n";
                }
                if (uninstalledComponents.Length > 0)
                {
                    MessageBox.Show(uninstalledComponents, "Components not installed", MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
        }

        /// <summary>
        /// Headset setup runs only for a command-line install, which starts by uninstalling the SDK
        /// components; interactive and -auto runs start with the installation.
        /// </summary>
        void StartInstallationSequence()
        {
            ValidateInstalledApplications();
            if (m_installFromCommandline)
            {
                // In a command-line run exactly one of the two flags is true.
                m_addPlantronicsSupport = m_isPlantronicesHeadSupport;
                m_removePlantronicsSupport = !m_isPlantronicesHeadSupport;
                m_installationState = Enum_InstallationState.START_UNINSTALL_ALL_PLANTRONICS_SUPPORT;
            }
            else
            {
                m_installationState = Enum_InstallationState.START_INSTALLATION;
            }
            RunInstallationSequence();
        }

        /// <summary>
        /// Cancels the download while it runs; closes the installer once the run has completed.
        /// </summary>
        private void CancelInstallButton_Click(object sender, RoutedEventArgs e)
        {
            // In any other state the click does nothing, so this button does not cancel the run
            // once extraction or the sequence has begun.
            if (m_isInstallationCompleted)
            {
                Close();
            }
            else if (m_installationState == Enum_InstallationState.DOWNLOADING_INSTALLATION_FILE)
            {
                m_downloadManager.CancelDownload();
            }
        }


    }
}
