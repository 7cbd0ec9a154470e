/*
 * Decides in the window's constructor how the installer runs, before the XAML components are
 * built. It parses "-key value" options, can send Console output to log files or to a parent
 * console, and answers -help or -errorhelp and exits. Without administrator rights it starts an
 * elevated copy of itself and ends. Once elevated, it reads and seeds registry flags, sets the
 * extraction paths and creates the helper managers, all of which receive this window. The four
 * lists that follow describe the downloadable releases by shared index, and ProgressString feeds
 * data binding through INotifyPropertyChanged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.ComponentModel;
using System.IO.Compression;
using System.IO;
using System.ServiceProcess;
using System.Diagnostics;
using System.Management;
using Win32 = Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Principal;

using System.Windows.Automation;
using System.Windows.Automation.Peers;

using System.Windows.Forms;

namespace NavigateProInstallerExe
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        // get from command line argument -> executionArgArray
        bool m_isLaunchNavigateProOnCompleteInstallation = true;


        /// <summary>
        /// Keys keep their leading dash, for example "-output", and a key given without a value
        /// maps to "". GetCommandLineArguments fills it once at the start of the constructor, and
        /// every later option check reads from it.
        /// </summary>
        Dictionary<string, string> m_dictionaryCommandLineArgument = new Dictionary<string, string>();
        // get from command line argument -> executionArgArray

        bool m_isInstallationCompleted = true;

        /// <summary>
        /// This list, m_listDownloadedInstallationSubDirectory, m_versionToBeInstalled and
        /// m_versionInternalVersionDetail are parallel: the same index picks the zip, the extracted
        /// folder, the version string and the internal build label of one release. Any entry added,
        /// removed or moved here must be matched at the same position in all four lists, or a
        /// selection will pair one release's zip with another release's folder or version.
        /// </summary>
        List<string> m_listDownloadFileName = new List<string> { "Invalid" , 
            "NavigatePro.1.1.4.8.zip",
            "NavigatePro.1.1.4.7.zip",
            "NavigatePro.1.1.4.6.zip",
            "NavigatePro.1.1.4.5.zip",
            "NavigatePro.1.1.4.4.zip",
            "NavigatePro.1.1.4.3.zip",
            "NavigatePro.1.1.4.2.zip",
            "NavigatePro.1.1.4.1.zip",
            "NavigatePro.1.1.4.0.zip",
            "NavigatePro.1.1.3.85.zip",
"NavigatePro.1.1.3.84.zip",
"NavigatePro.1.1.3.83.zip",
"NavigatePro.1.1.3.82.zip",
"NavigatePro.1.1.3.81.zip",
"NavigatePro.1.1.3.80.zip",
"NavigatePro.1.1.3.79.zip",
"NavigatePro.1.1.3.78.zip",
"NavigatePro.1.1.3.77.zip",
"NavigatePro.1.1.3.76.zip",
"NavigatePro.1.1.3.75.zip",
"NavigatePro.1.1.3.74.zip",
"NavigatePro.1.1.3.73.zip",
"NavigatePro.1.1.3.72.zip",
"NavigatePro.1.1.3.71.zip",
"NavigatePro.1.1.3.70.zip",
"NavigatePro.1.1.3.69.zip",
"NavigatePro.1.1.3.68.zip",
"NavigatePro.1.1.3.67.zip",
"NavigatePro.1.1.3.66.zip",
"NavigatePro.1.1.3.65.zip",
"NavigatePro.1.1.3.64.zip",
"NavigatePro.1.1.3.63.zip",
"NavigatePro.1.1.3.62.zip",
"NavigatePro.1.1.3.61.zip",
"NavigatePro.1.1.3.60.zip",
"NavigatePro.1.1.3.59.zip",
"NavigatePro.1.1.3.58.zip",
"NavigatePro.1.1.3.57.zip",
"NavigatePro.1.1.3.56.zip",
"NavigatePro.1.1.3.55.zip",
"NavigatePro.1.1.3.54.zip",
"NavigatePro.1.1.3.53.zip",
"NavigatePro.1.1.3.52.zip",
"NavigatePro.1.1.3.51.zip",
"NavigatePro.1.1.3.50.zip",
"NavigatePro.1.1.3.49.zip",
"NavigatePro.1.1.3.48.zip",
"NavigatePro.1.1.3.47.zip",
"NavigatePro.1.1.3.46.zip",
"NavigatePro.1.1.3.45.zip",
"NavigatePro.1.1.3.44.zip",
"NavigatePro.1.1.3.43.zip",
"NavigatePro.1.1.3.42.zip",
"NavigatePro.1.1.3.41.zip",
"NavigatePro.1.1.3.40.zip",
"NavigatePro.1.1.3.39.zip",
"NavigatePro.1.1.3.38.zip",
"NavigatePro.1.1.3.37.zip",
"NavigatePro.1.1.3.36.zip",
"NavigatePro.1.1.3.35.zip",
"NavigatePro.1.1.3.34.zip",
"NavigatePro.1.1.3.33.zip",
"NavigatePro.1.1.3.32.zip",
"NavigatePro.1.1.3.31.zip",
"NavigatePro.1.1.3.30.zip",
"NavigatePro.1.1.3.29.zip",
"NavigatePro.1.1.3.28.zip",
"NavigatePro.1.1.3.27.zip",
"NavigatePro.1.1.3.26.zip",
"NavigatePro.1.1.3.25.zip",
"NavigatePro.1.1.3.24.zip",
"NavigatePro.1.1.3.23.zip",
"NavigatePro.1.1.3.22.zip",
"NavigatePro.1.1.3.21.zip",
"NavigatePro.1.1.3.20.zip",
"NavigatePro.1.1.3.19.zip",
"NavigatePro.1.1.3.18.zip",
"NavigatePro.1.1.3.17.zip",
"NavigatePro.1.1.3.16.zip",
"NavigatePro.1.1.3.15.zip",
"NavigatePro.1.1.3.14.zip",
"NavigatePro.1.1.3.13.zip",
"NavigatePro.1.1.3.12.zip",
"NavigatePro.1.1.3.11.zip",
"NavigatePro.1.1.3.10.zip",
"NavigatePro.1.1.3.9.zip",
"NavigatePro.1.1.3.8.zip",
"NavigatePro.1.1.3.7.zip",
"NavigatePro.1.1.3.6.zip",
"NavigatePro.1.1.3.5.zip",
"NavigatePro.1.1.3.4.zip",
"NavigatePro.1.1.3.3.zip",
"NavigatePro.1.1.3.2.zip",
"NavigatePro.1.1.3.1.zip",
"NavigatePro.1.1.3.0.zip",
"NavigatePro.1.1.2.26.zip",
"NavigatePro.1.1.2.25.zip",
"NavigatePro.1.1.2.24.zip",
"NavigatePro.1.1.2.23.zip",
"NavigatePro.1.1.2.22.zip",
"NavigatePro.1.1.2.21.zip",
"NavigatePro.1.1.2.20.zip",
"NavigatePro.1.1.2.19.zip",
"NavigatePro.1.1.2.18.zip",
"NavigatePro.1.1.2.17.zip",
"NavigatePro.1.1.2.16.zip",
"NavigatePro.1.1.2.15.zip",
"NavigatePro.1.1.2.14.zip",
"NavigatePro.1.1.2.13.zip",
"NavigatePro.1.1.2.12.zip",
"NavigatePro.1.1.2.11.zip",
"NavigatePro.1.1.2.10.zip",
"NavigatePro.1.1.2.9.zip",
"NavigatePro.1.1.2.8.zip",
"NavigatePro.1.1.2.7.zip",
"NavigatePro.1.1.1.133.zip",
"NavigatePro.1.1.2.6.zip",
"NavigatePro.1.1.1.132.zip",
"NavigatePro.1.1.2.5.zip",
"NavigatePro.1.1.2.4.zip",
"NavigatePro.1.1.2.3.zip",
"NavigatePro.1.1.1.131.zip",
"NavigatePro.1.1.2.2.zip",
"NavigatePro.1.1.2.1.zip",
"NavigatePro.1.1.1.130.zip",
"NavigatePro.1.1.1.129.zip",
"NavigatePro.1.1.1.128.zip",
"NavigatePro.1.2.1.128.zip",
"NavigatePro.1.1.1.127.zip",
"NavigatePro.1.1.1.126.zip",
"NavigatePro.1.1.1.125.zip",
"NavigatePro.1.1.1.124.zip",
"NavigatePro.1.1.1.123.zip",
"NavigatePro.1.1.1.122.zip",
"NavigatePro.1.1.1.121.zip",
"NavigatePro.1.1.1.120.zip",
"NavigatePro.1.1.1.119.zip",
"NavigatePro.1.1.1.118.zip",
"NavigatePro.1.1.1.117.zip",
"NavigatePro.1.1.1.116.zip",
"NavigatePro.1.1.1.115.zip",
"NavigatePro.1.1.1.114.zip",
"NavigatePro.1.1.1.113.zip",
"NavigatePro.1.1.1.112.zip",
"NavigatePro.1.1.1.111.zip",
"NavigatePro.1.1.1.110.zip",
"NavigatePro.1.1.1.109.zip",
"NavigatePro.1.1.1.108.zip",
"NavigatePro.1.1.1.107.zip",
"NavigatePro.1.1.1.106.zip",
"NavigatePro.1.1.1.105.zip",
"NavigatePro.1.1.1.104.zip",
"NavigatePro.1.1.1.103.zip",
"NavigatePro.1.1.1.102.zip",
"NavigatePro.1.1.1.101.zip",
"NavigatePro.1.1.1.100.zip",
"NavigatePro.1.1.1.99.zip",
"NavigatePro.1.1.1.98.zip",
"NavigatePro.1.1.1.97_Debug.zip",
"NavigatePro.1.1.1.97.zip",
"NavigatePro.1.1.1.96.zip",
"NavigatePro.1.1.1.95.zip",
"NavigatePro.1.1.1.94.zip",
"NavigatePro.1.1.1.93.zip",
"NavigatePro.1.1.1.92.zip",
"NavigatePro.1.1.1.91.zip",
"NavigatePro.1.1.1.90.zip",
"NavigatePro.1.1.1.89.zip",
"NavigatePro.1.1.1.88.zip",
"NavigatePro.1.1.1.87.zip",
"NavigatePro.1.1.1.86.zip",
"NavigatePro.1.1.1.85.zip",
"NavigatePro.1.1.1.84.zip",
"NavigatePro.1.1.1.83.zip",
"NavigatePro.1.1.1.82.zip",
"NavigatePro.1.1.1.81.zip",
"NavigatePro.1.1.1.80.zip",
"NavigatePro.1.1.1.79.zip",
"NavigatePro.1.1.1.78.zip",
"NavigatePro.1.1.1.77.zip",
"NavigatePro.1.1.1.76.zip",
"NavigatePro.1.1.1.75.zip",
"NavigatePro.1.1.1.74.zip",
"NavigatePro.1.1.1.73.zip",
"NavigatePro.1.1.1.72.zip",
"NavigatePro.1.1.2.71.zip",
"NavigatePro.1.1.1.71.zip" 
        };

        /// <summary>
        /// Holds the folder each zip extracts to, at the same index as its zip name; for example
        /// index 1 pairs "NavigatePro.1.1.4.8.zip" with "Navigate Pro v1-1-4-8".
        /// </summary>
        List<string> m_listDownloadedInstallationSubDirectory = new List<string> { "Invalid" , 
            "Navigate Pro v1-1-4-8",
"Navigate Pro v1-1-4-7",
"Navigate Pro v1-1-4-6",
"Navigate Pro v1-1-4-5",
"Navigate Pro v1-1-4-4",
"Navigate Pro v1-1-4-3",
"Navigate Pro v1-1-4-2",
"Navigate Pro v1-1-4-1",
"Navigate Pro v1-1-4-0",
"Navigate Pro v1-1-3-85",
"Navigate Pro v1-1-3-84",
"Navigate Pro v1-1-3-83",
"Navigate Pro v1-1-3-82",
"Navigate Pro v1-1-3-81",
"Navigate Pro v1-1-3-80",
"Navigate Pro v1-1-3-79",
"Navigate Pro v1-1-3-78",
"Navigate Pro v1-1-3-77",
"Navigate Pro v1-1-3-76",
"Navigate Pro v1-1-3-75",
"Navigate Pro v1-1-3-74",
"Navigate Pro v1-1-3-73",
"Navigate Pro v1-1-3-72",
"Navigate Pro v1-1-3-71",
"Navigate Pro v1-1-3-70",
"Navigate Pro v1-1-3-69",
"Navigate Pro v1-1-3-68",
"Navigate Pro v1-1-3-67",
"Navigate Pro v1-1-3-66",
"Navigate Pro v1-1-3-65",
"Navigate Pro v1-1-3-64",
"Navigate Pro v1-1-3-63",
"Navigate Pro v1-1-3-62",
"Navigate Pro v1-1-3-61",
"Navigate Pro v1-1-3-60",
"Navigate Pro v1-1-3-59",
"Navigate Pro v1-1-3-58",
"Navigate Pro v1-1-3-57",
"Navigate Pro v1-1-3-56",
"Navigate Pro v1-1-3-55",
"Navigate Pro v1-1-3-54",
"Navigate Pro v1-1-3-53",
"Navigate Pro v1-1-3-52",
"Navigate Pro v1-1-3-51",
"Navigate Pro v1-1-3-50",
"Navigate Pro v1-1-3-49",
"Navigate Pro v1-1-3-48",
"Navigate Pro v1-1-3-47",
"Navigate Pro v1-1-3-46",
"Navigate Pro v1-1-3-45",
"Navigate Pro v1-1-3-44",
"Navigate Pro v1-1-3-43",
"Navigate Pro v1-1-3-42",
"Navigate Pro v1-1-3-41",
"Navigate Pro v1-1-3-40",
"Navigate Pro v1-1-3-39",
"Navigate Pro v1-1-3-38",
"Navigate Pro v1-1-3-37",
"Navigate Pro v1-1-3-36",
"Navigate Pro v1-1-3-35",
"Navigate Pro v1-1-3-34",
"Navigate Pro v1-1-3-33",
"Navigate Pro v1-1-3-32",
"Navigate Pro v1-1-3-31",
"Navigate Pro v1-1-3-30",
"Navigate Pro v1-1-3-29",
"Navigate Pro v1-1-3-28",
"Navigate Pro v1-1-3-27",
"Navigate Pro v1-1-3-26",
"Navigate Pro v1-1-3-25",
"Navigate Pro v1-1-3-24",
"Navigate Pro v1-1-3-23",
"Navigate Pro v1-1-3-22",
"Navigate Pro v1-1-3-21",
"Navigate Pro v1-1-3-20",
"Navigate Pro v1-1-3-19",
"Navigate Pro v1-1-3-18",
"Navigate Pro v1-1-3-17",
"Navigate Pro v1-1-3-16",
"Navigate Pro v1-1-3-15",
"Navigate Pro v1-1-3-14",
"Navigate Pro v1-1-3-13",
"Navigate Pro v1-1-3-12",
"Navigate Pro v1-1-3-11",
"Navigate Pro v1-1-3-10",
"Navigate Pro v1-1-3-9",
"Navigate Pro v1-1-3-8",
"Navigate Pro v1-1-3-7",
"Navigate Pro v1-1-3-6",
"Navigate Pro v1-1-3-5",
"Navigate Pro v1-1-3-4",
"Navigate Pro v1-1-3-3",
"Navigate Pro v1-1-3-2",
"Navigate Pro v1-1-3-1",
"Navigate Pro v1-1-3-0",
"Navigate Pro v1-1-2-26",
"Navigate Pro v1-1-2-25",
"Navigate Pro v1-1-2-24",
"Navigate Pro v1-1-2-23",
"Navigate Pro v1-1-2-22",
"Navigate Pro v1-1-2-21",
"Navigate Pro v1-1-2-20",
"Navigate Pro v1-1-2-19",
"Navigate Pro v1-1-2-18",
"Navigate Pro v1-1-2-17",
"Navigate Pro v1-1-2-16",
"Navigate Pro v1-1-2-15",
"Navigate Pro v1-1-2-14",
"Navigate Pro v1-1-2-13",
"Navigate Pro v1-1-2-12",
"Navigate Pro v1-1-2-11",
"Navigate Pro v1-1-2-10",
"Navigate Pro v1-1-2-9",
"Navigate Pro v1-1-2-8",
"Navigate Pro v1-1-2-7",
"Navigate Pro v1-1-1-133",
"Navigate Pro v1-1-2-6",
"Navigate Pro v1-1-1-132",
"Navigate Pro v1-1-2-5",
"Navigate Pro v1-1-2-4",
"Navigate Pro v1-1-2-3",
"Navigate Pro v1-1-1-131",
"Navigate Pro v1-1-2-2",
"Navigate Pro v1-1-2-1",
"Navigate Pro v1-1-1-130",
"Navigate Pro v1-1-1-129",
"Navigate Pro v1-1-1-128",
"Navigate Pro v1-2-1-128",
"Navigate Pro v1-1-1-127",
"Navigate Pro v1-1-1-126",
"Navigate Pro v1-1-1-125",
"Navigate Pro v1-1-1-124",
"Navigate Pro v1-1-1-123",
"Navigate Pro v1-1-1-122",
"Navigate Pro v1-1-1-121",
"Navigate Pro v1-1-1-120",
"Navigate Pro v1-1-1-119",
"Navigate Pro v1-1-1-118",
"Navigate Pro v1-1-1-117",
"Navigate Pro v1-1-1-116",
"Navigate Pro v1-1-1-115",
"Navigate Pro v1-1-1-114",
"Navigate Pro v1-1-1-113",
"Navigate Pro v1-1-1-112",
"Navigate Pro v1-1-1-111",
"Navigate Pro v1-1-1-110",
"Navigate Pro v1-1-1-109",
"Navigate Pro v1-1-1-108",
"Navigate Pro v1-1-1-107",
"Navigate Pro v1-1-1-106",
"Navigate Pro v1-1-1-105",
"Navigate Pro v1-1-1-104",
"Navigate Pro v1-1-1-103",
"Navigate Pro v1-1-1-102",
"Navigate Pro v1-1-1-101",
"Navigate Pro v1-1-1-100",
"Navigate Pro v1-1-1-99",
"Navigate Pro v1-1-1-98",
"Navigate Pro v1-1-1-97_Debug",
"Navigate Pro v1-1-1-97",
"Navigate Pro v1-1-1-96",
"Navigate Pro v1-1-1-95",
"Navigate Pro v1-1-1-94",
"Navigate Pro v1-1-1-93",
"Navigate Pro v1-1-1-92",
"Navigate Pro v1-1-1-91",
"Navigate Pro v1-1-1-90",
"Navigate Pro v1-1-1-89",
"Navigate Pro v1-1-1-88",
"Navigate Pro v1-1-1-87",
"Navigate Pro v1-1-1-86",
"Navigate Pro v1-1-1-85",
"Navigate Pro v1-1-1-84",
"Navigate Pro v1-1-1-83",
"Navigate Pro v1-1-1-82",
"Navigate Pro v1-1-1-81",
"Navigate Pro v1-1-1-80",
"Navigate Pro v1-1-1-79",
"Navigate Pro v1-1-1-78",
"Navigate Pro v1-1-1-77",
"Navigate Pro v1-1-1-76",
"Navigate Pro v1-1-1-75",
"Navigate Pro v1-1-1-74",
"Navigate Pro v1-1-1-73",
"Navigate Pro v1-1-1-72",
"Navigate Pro v1-1-2-71",
"Navigate Pro v1-1-1-71"
    };

        List<string> m_versionToBeInstalled = new List<string> { "Invalid",
            "1.1.4.8",
"1.1.4.7",
"1.1.4.6",
"1.1.4.5",
"1.1.4.4",
"1.1.4.3",
"1.1.4.2",
"1.1.4.1",
"1.1.4.0",
"1.1.3.85",
"1.1.3.84",
"1.1.3.83",
"1.1.3.82",
"1.1.3.81",
"1.1.3.80",
"1.1.3.79",
"1.1.3.78",
"1.1.3.77",
"1.1.3.76",
"1.1.3.75",
"1.1.3.74",
"1.1.3.73",
"1.1.3.72",
"1.1.3.71",
"1.1.3.70",
"1.1.3.69",
"1.1.3.68",
"1.1.3.67",
"1.1.3.66",
"1.1.3.65",
"1.1.3.64",
"1.1.3.63",
"1.1.3.62",
"1.1.3.61",
"1.1.3.60",
"1.1.3.59",
"1.1.3.58",
"1.1.3.57",
"1.1.3.56",
"1.1.3.55",
"1.1.3.54",
"1.1.3.53",
"1.1.3.52",
"1.1.3.51",
"1.1.3.50",
"1.1.3.49",
"1.1.3.48",
"1.1.3.47",
"1.1.3.46",
"1.1.3.45",
"1.1.3.44",
"1.1.3.43",
"1.1.3.42",
"1.1.3.41",
"1.1.3.40",
"1.1.3.39",
"1.1.3.38",
"1.1.3.37",
"1.1.3.36",
"1.1.3.35",
"1.1.3.34",
"1.1.3.33",
"1.1.3.32",
"1.1.3.31",
"1.1.3.30",
"1.1.3.29",
"1.1.3.28",
"1.1.3.27",
"1.1.3.26",
"1.1.3.25",
"1.1.3.24",
"1.1.3.23",
"1.1.3.22",
"1.1.3.21",
"1.1.3.20",
"1.1.3.19",
"1.1.3.18",
"1.1.3.17",
"1.1.3.16",
"1.1.3.15",
"1.1.3.14",
"1.1.3.13",
"1.1.3.12",
"1.1.3.11",
"1.1.3.10",
"1.1.3.9",
"1.1.3.8",
"1.1.3.7",
"1.1.3.6",
"1.1.3.5",
"1.1.3.4",
"1.1.3.3",
"1.1.3.2",
"1.1.3.1",
"1.1.3.0",
"1.1.2.26",
"1.1.2.25",
"1.1.2.24",
"1.1.2.23",
"1.1.2.22",
"1.1.2.21",
"1.1.2.20",
"1.1.2.19",
"1.1.2.18",
"1.1.2.17",
"1.1.2.16",
"1.1.2.15",
"1.1.2.14",
"1.1.2.13",
"1.1.2.12",
"1.1.2.11",
"1.1.2.10",
"1.1.2.9",
"1.1.2.8",
"1.1.2.7",
"1.1.1.133",
"1.1.2.6",
"1.1.1.132",
"1.1.2.5",
"1.1.2.4",
"1.1.2.3",
"1.1.1.131",
"1.1.2.2",
"1.1.2.1",
"1.1.1.130",
"1.1.1.129",
"1.1.1.128",
"1.2.1.128",
"1.1.1.127",
"1.1.1.126",
"1.1.1.125",
"1.1.1.124",
"1.1.1.123",
"1.1.1.122",
"1.1.1.121",
"1.1.1.120",
"1.1.1.119",
"1.1.1.118",
"1.1.1.117",
"1.1.1.116",
"1.1.1.115",
"1.1.1.114",
"1.1.1.113",
"1.1.1.112",
"1.1.1.111",
"1.1.1.110",
"1.1.1.109",
"1.1.1.108",
"1.1.1.107",
"1.1.1.106",
"1.1.1.105",
"1.1.1.104",
"1.1.1.103",
"1.1.1.102",
"1.1.1.101",
"1.1.1.100",
"1.1.1.99",
"1.1.1.98",
"1.1.1.97",
"1.1.1.97",
"1.1.1.96",
"1.1.1.95",
"1.1.1.94",
"1.1.1.93",
"1.1.1.92",
"1.1.1.91",
"1.1.1.90",
"1.1.1.89",
"1.1.1.88",
"1.1.1.87",
"1.1.1.86",
"1.1.1.85",
"1.1.1.84",
"1.1.1.83",
"1.1.1.82",
"1.1.1.81",
"1.1.1.80",
"1.1.1.79",
"1.1.1.78",
"1.1.1.77",
"1.1.1.76",
"1.1.1.75",
"1.1.1.74",
"1.1.1.73",
"1.1.1.72",
"1.1.2.71",
"1.1.1.71"
        } ;

        /// <summary>
        /// Holds the build label for each release at the same index as the other three lists. Most
        /// entries share a label, so a label alone does not identify a release.
        /// </summary>
        List<string> m_versionInternalVersionDetail = new List<string> { "Invalid",
            "Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v888",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v47",
"Internal v46",
"Internal v46",
"Internal v46",
"Internal v46"
        } ;

        /// <summary>
        /// The address the release zips are downloaded from: the WebSiteAddress setting of App.config.
        /// </summary>
        static string m_webSiteAddress = System.Configuration.ConfigurationManager.AppSettings["WebSiteAddress"];
        // the program's own folder
        static string m_downloadFolder = AppDomain.CurrentDomain.BaseDirectory;
        // the newest release of m_listDownloadFileName
        static string m_downloadFileName = "NavigatePro.1.1.4.8.zip";

        /// <summary>
        /// These start from the field values as they stand when the object is created; the release
        /// choice sets them again.
        /// </summary>
        public string m_downloadAddress = m_webSiteAddress + m_downloadFileName;
        /// <summary>
        /// The static fields above are initialized before any instance field, so these initializers
        /// can read them. Nothing is inserted between the parts: a base directory of "C:\Tools\"
        /// gives "C:\Tools\NavigatePro.1.1.4.8.zip", and the WebSiteAddress setting needs its own
        /// trailing slash. If that setting is absent, the null concatenates as empty and
        /// m_downloadAddress is the bare file name.
        /// </summary>
        public string m_downloadedLocation = m_downloadFolder + m_downloadFileName;

        /// <summary>
        /// The constructor assigns this again from m_downloadFolder after it resets that folder to
        /// the base directory.
        /// </summary>
        public string m_extractWhereTo = m_downloadFolder;
        string m_installationSubDirectory = "Navigate Pro v1-0-0-30 (Internal v44)";
        /// <summary>
        /// The constructor replaces this value with m_extractWhereTo + m_installationSubDirectory,
        /// so only m_installationSubDirectory's starting value carries through to the full path.
        /// </summary>
        public string m_installationFullPathSubDirectory = "D:\\download_test\\Navigate Pro v1-0-0-30 (Internal v44)";

        public string m_navigateProInstallPath = @"C:\Program Files (x86)\SpliceCom\Navigate Pro";
        /// <summary>
        /// HandleNavigateProRunning finds running copies of the client by this file's name without
        /// its extension, "NavigateSFB_GUI". Field initializers run before the constructor body, so
        /// this value is already set when that check runs.
        /// </summary>
        string m_navigateProExe = @"C:\Program Files (x86)\SpliceCom\Navigate Pro\NavigateSFB_GUI.exe";
        string m_workingdirectory = @"D:\Navigate Pro Release\v27(Internal Build)\Navigate Pro (1-0-0-27)\Installation";
        string m_vs2015SupportDirectory = @"D:\Navigate Pro Release\v27(Internal Build)\Navigate Pro (1-0-0-27)\Installation\VS2015Prerequesites";
        string m_plantronicsDirectory = @"D:\Navigate Pro Release\v27(Internal Build)\Navigate Pro (1-0-0-27)\Installation\Plantronics";
        string m_userPreferenceFile = @"D:\Navigate Pro Release\v27(Internal Build)\Navigate Pro (1-0-0-27)\Installation\Registry_Backup.reg";

        int m_activeHoursStart = -1;
        int m_activeHoursEnd = -1;


        string m_filenameOpen = "";

        // for Admin setting configuration
        string m_userInfoFilename = "";
        public string m_guidSerial = "";

        bool m_isKeepDownloadedInstallationFile = true;

        // registry
        string m_prevOffcialReleaseVersion = "Unknown";
        /// <summary>
        /// These start as "Unknown", the same default the constructor passes when it reads the
        /// previous official and internal versions from the registry.
        /// </summary>
        string m_prevInternalReleaseVersion = "Unknown";

        string m_newInstallationVersion = "Unknowm";
        //registry 

        string m_plantronics_HUB_SDK_RUNTIME_CurrentInstalledVersion = "";
        string m_plantronics_HUB_SDK_Startup_CurrentInstalledVersion = "";
        string m_plantronics_HUB_SDK_NATIVE_RUNTIME_CurrentInstalledVersion = "";
        /// <summary>
        /// Hold the installed versions of the headset SDK components and hub software, empty until
        /// read from the machine.
        /// </summary>
        string m_plantronics_HUB_SOFTWARE_CurrentInstalledVersion = "";

        // We do not need to round because It is not back to the Cache folder             
        string m_plantronics_HUB_SDK_RUNTIME_CurrentInstalledProductCode = "";
        string m_plantronics_HUB_SDK_Startup_CurrentInstalledProductCode = "";
        string m_plantronics_HUB_SDK_NATIVE_RUNTIME_CurrentInstalledProductCode = "";
        /// <summary>
        /// Each ProductCode field pairs with the SearchStr field of the same component name below
        /// it.
        /// </summary>
        string m_plantronics_HUB_SOFTWARE_CurrentInstalledProductCode = "";

        // We do not need to round because It is not back to the Cache folder 

        string m_plantronics_HUB_SDK_RUNTIME_CurrentInstalledProductCodeSearchStr = "/X";
        string m_plantronics_HUB_SDK_Startup_CurrentInstalledProductCodeSearchStr = "/X";
        string m_plantronics_HUB_SDK_NATIVE_RUNTIME_CurrentInstalledProductCodeSearchStr = "/X";
        /// <summary>
        /// The hub software entry searches for a package-cache path, while the three SDK entries
        /// use "/X".
        /// </summary>
        string m_plantronics_HUB_SOFTWARE_CurrentInstalledProductCodeSearchStr = "\\Package Cache\\";

        string m_vs2015PrerequisitCurrentInstalledVersion = "";

        // We need this to round because when uninstalling this need to called back to the Cache folder 
        string m_vs2015PrerequisitCurrentInstalledProductCode = "";
        string m_vs2015PrerequisitCurrentInstalledProductCodeSearchStr = "\\Package Cache\\";

        string m_navigateProVersion = "1.0.1.30";

        string m_navigateProCurrentInstalledVersion = "";

        string m_navigateProCurrentInstalledProductCode = "";
        /// <summary>
        /// The client's entry searches for "/I", unlike the SDK components' "/X".
        /// </summary>
        string m_navigateProCurrentInstalledProductCodeSearchStr = "/I";

        string m_installingstatus = "";

        string m_errMessageInstallation = "";

        /// <summary>
        /// The constructor overwrites this starting value with
        /// HasUxSettingsDeferRestartRegisteryAttributes(), which reads the registry.
        /// </summary>
        bool m_hasUxSettingForDeferRestart = true;

        /// <summary>
        /// This is the base of GetLogFilePath. The log ends up under it, for example
        /// "C:\Users\&lt;user&gt;\AppData\Local\NavigateSfb\InstallerLogs\NavigateProInstaller.log".
        /// </summary>
        string m_userLocalDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);

        // -output file: the names of the log and error files
        const string m_outputLogFileName = "NavigateProInstaller.log";
        /// <summary>
        /// Both files are opened in append mode, so the constructor deletes them first on each
        /// -output file run.
        /// </summary>
        const string m_errorLogFileName = "NavigateProInstaller_Error.log";

        // Backup of the Navigate 1 preferences, beside m_userPreferenceFile
        string m_userPreferenceNavigate1File = "";

        // Display names in the Uninstall keys, and the installers in the release's Installation folder
        const string m_navigateProDisplayName = "Navigate Pro";
        /// <summary>
        /// The display names are how components are found among installed programs; the .msi names
        /// are the files in the extracted release.
        /// </summary>
        const string m_navigateProInstallerFileName = "Navigate Pro.msi";
        const string m_plantronics_HUB_SDK_Startup_DisplayName = "Plantronics Hub SDK Startup";
        const string m_plantronics_HUB_SDK_RUNTIME_DisplayName = "Plantronics Hub SDK Runtime";
        const string m_plantronics_HUB_SDK_NATIVE_RUNTIME_DisplayName = "Plantronics Hub SDK Native Runtime";
        const string m_plantronics_HUB_SDK_Startup_InstallerFileName = "SpokesSDKStartup.msi";
        const string m_plantronics_HUB_SDK_RUNTIME_InstallerFileName = "SpokesSDKRuntime.msi";
        /// <summary>
        /// Each display name above pairs with the .msi file of the same component.
        /// </summary>
        const string m_plantronics_HUB_SDK_NATIVE_RUNTIME_InstallerFileName = "SpokesSDKNativeRuntime.msi";
        // The SDK components' version that this installer brings
        const string m_plantronicsSupportVersion = "3.24.53524.36336";

        /// <summary>
        /// Each component's state stays APPLICATION_UNKNOWN_STATE until its installed version has
        /// been compared with the one being installed.
        /// </summary>
        InstallationState m_navigateProInstallationStatus = InstallationState.APPLICATION_UNKNOWN_STATE;
        InstallationState m_plantronics_HUB_SDK_Startup_InstallationStatus = InstallationState.APPLICATION_UNKNOWN_STATE;
        InstallationState m_plantronics_HUB_SDK_RUNTIME_InstallationStatus = InstallationState.APPLICATION_UNKNOWN_STATE;
        InstallationState m_plantronics_HUB_SDK_NATIVE_RUNTIME_InstallationStatus = InstallationState.APPLICATION_UNKNOWN_STATE;

        /// <summary>
        /// These managers are created near the end of the constructor and get this window in their
        /// constructors.
        /// </summary>
        internal RegistryManager m_registryManager;
        internal DownloadManager m_downloadManager;
        ZipManager m_zipManager;
        KeysMonitor m_keysMonitor;
        /// <summary>
        /// Set to this in the constructor, so the managers and callbacks holding the window reach
        /// the same instance.
        /// </summary>
        MainWindow m_mainWindow;

        /// <summary>
        /// Holds the current stage of the run; it starts at IDLE before any download or
        /// installation begins.
        /// </summary>
        public Enum_InstallationState m_installationState = Enum_InstallationState.IDLE;

        /// <summary>
        /// The constructor creates all four events unsignaled, so any thread waiting on one blocks
        /// until Set is called on it.
        /// </summary>
        public ManualResetEvent m_installationCompletedSignalEvent;
        public ManualResetEvent m_downloadCompletedSignalEvent;
        ManualResetEvent m_waitForValidateInstalledApplicationEvent;
        /// <summary>
        /// Unlike the other three, this event is created late in the constructor, after the
        /// registry values have been read.
        /// </summary>
        ManualResetEvent m_waitForNavigateProToQuitEvent;

        int m_debugExecSequenceNumber = 0;
        /// <summary>
        /// Filled in the constructor with the entry assembly's folder, which, unlike BaseDirectory,
        /// has no trailing separator.
        /// </summary>
        string m_exePath = "";

        // command line
        bool m_isFirstInstance = true;
        /// <summary>
        /// These flags are reset or set in the constructor from the parsed options before any of
        /// them is read.
        /// </summary>
        bool m_isAutoInstall = false;
        bool m_installFromCommandline = false;
        bool m_isOutputToLogFile = false;
        bool m_isOutputToConsole = false;
        bool m_isHelpEnteredCommandLineArg = false;
        /// <summary>
        /// Set by GetCommandLineArguments. When both are given, -help is handled first and the
        /// process exits, so -errorhelp is never shown.
        /// </summary>
        bool m_isErrorHelpEnteredCommandLineArg = false;
        // -1 attaches to the parent's console until -parentProcessId names the process to attach to
        int m_parentProcessHandle = -1;

        /// <summary>
        /// Set in the constructor from IsOS(OS_ANYSERVER).
        /// </summary>
        bool m_isServerPlatform = false;
        /// <summary>
        /// False only when the registry value NavigateProInstalling reads "1".
        /// </summary>
        bool m_wasPrevInstalledCompleted = true;
        /// <summary>
        /// Taken from PlantronicsHeadsetSupportEnable after any -plantronics option has been
        /// written to it. m_isPlantronicsInstalled starts from the same value.
        /// </summary>
        bool m_isPlantronicesHeadSupport = false;
        bool m_isPlantronicsInstalled = false;
        /// <summary>
        /// True unless the registry value UninstalledComponentShow reads "0".
        /// </summary>
        bool m_isShowUninstalledComp = false;
        bool m_addPlantronicsSupport = false;
        bool m_removePlantronicsSupport = false;
        bool m_isInstalledPlantronics = false;
        bool m_isUninstalledNavigatePro = false;
        bool m_isInstalledNavigatePro = false;
        bool m_isInstallationFailed = false;
        bool m_isInstallUserInfo = false;
        bool m_restoreNewLine = false;
        bool m_prefIfMacValueHasNewLine = false;

        /// <summary>
        /// Names each stage of a run, from the download through uninstalling and installing the
        /// components to launching the client.
        /// </summary>
        public enum Enum_InstallationState
        {
            IDLE,
            DOWNLOADING_INSTALLATION_FILE,
            DOWNLOADING_INSTALLATION_FILE_DONE,
            START_UNINSTALL_ALL_PLANTRONICS_SUPPORT,
            UNINSTALLING_PLANTRONICES_SpokesSDKStartup,
            UNINSTALLING_PLANTRONICES_SpokesSDKRuntime,
            UNINSTALLING_PLANTRONICES_SpokesSDKNativeRuntime,
            START_INSTALLATION,
            CHANGE_TO_INSTALLATION_DIRECTORY,
            SAVING_USER_PREFERENCE_NAVIGATE_1,
            SAVING_USER_PREFERENCE_NAVIGATE_PRO,
            UNINSTALLING_CURRENT_NAVIGATE_PRO,
            INSTALLING_PLANTRONICES_SpokesSDKStartup,
            INSTALLING_PLANTRONICES_SpokesSDKRuntime,
            INSTALLING_PLANTRONICES_SpokesSDKNativeRuntime,
            INSTALLING_NEW_NAVIGATE_PRO,
            RESTORING_USER_PREFEFERNCES_NAVIGATE_1,
            RESTORING_USER_PREFEFERNCES_NAVIGATE_PRO,
            CLEANING_UP,
            INSTALL_USER_LOGIN_INFORMATION,
            LAUNCH_NAVIGATE_PRO
        }

        /// <summary>
        /// Describes how a component found on the machine compares with the version this installer
        /// brings.
        /// </summary>
        public enum InstallationState
        {
            APPLICATION_UNKNOWN_STATE,
            APPLICATION_NOT_INSTALLED,
            APPLICATION_INSTALLED_IS_OLD_VERSION,
            APPLICATION_INSTALLED_IS_UP_TO_DATE_VERSION,
            APPLICATION_INSTALLED_IS_NEWER_VERSION,
            APPLICATION_NEW_VERSION_INSTALLED
        }

        // The values are the exit codes the installer ends with
        enum ErrorCode
        {
            /// <summary>
            /// Used when the user has no administrator rights or the elevated copy could not be
            /// started. 0, which has no member here, means success.
            /// </summary>
            NO_ADMIN_PRIVILEGE_TO_MAKE_CHANGE = 4,
            FAIL_IN_DOWNLOADING_INSTALLATION_FILE = 5,
            /// <summary>
            /// Also the exit code when the user declines to close the running client.
            /// </summary>
            INSTALLATION_FAILED = 6
        }

        /// <summary>
        /// The backing field of ProgressString; assigning it directly raises no change
        /// notification.
        /// </summary>
        string m_progressString = "";
        // The installation log, shown in the window
        public string ProgressString
        {
            get { return m_progressString; }
            // There is no equality check, so every assignment raises PropertyChanged, even one
            // that sets the same text again.
            set
            {
                m_progressString = value;
                // CallerMemberName fills in "ProgressString", the name a binding to this property
                // listens for.
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // With no subscribers, for example before binding is set up, the null check makes this
            // a no-op.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// IsOS is exported from shlwapi.dll only by ordinal 437, so the import names the entry
        /// point by number.
        /// </summary>
        [DllImport("shlwapi.dll", EntryPoint = "#437")]
        static extern bool IsOS(int os);
        const int OS_ANYSERVER = 29;

        /// <summary>
        /// Used to simulate an Enter key press after help text has been written to an attached
        /// console.
        /// </summary>
        [DllImport("user32.dll")]
        static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, int dwExtraInfo);
        const byte VK_RETURN = 0x0D;
        const byte KEYBOARD_HW_SCAN_CODE = 0x1C;

        /// <summary>
        /// A process id of -1 attaches to the parent's console. The call returns false when this
        /// process already has a console or the target has none.
        /// </summary>
        [DllImport("kernel32.dll")]
        static extern bool AttachConsole(int dwProcessId);


        /// <summary>
        /// The order of the steps matters. The options are parsed and help is handled before
        /// anything is elevated. Elevation happens before any local machine registry writes. The
        /// registry flags are read before the managers that use them are created, and
        /// InitializeComponent comes last, once all state is set.
        /// </summary>
        public MainWindow()
        {

            // Evaluated first, before any option or registry value is read.
            m_isServerPlatform = IsOS(OS_ANYSERVER);

            // 1. inform user Navigate Pro is running - killed ? or not
            HandleNavigateProRunning();

            // Must come before every TryGetValue below; it also sets the -help and -errorhelp
            // flags those checks test.
            bool isCommandLineEntered = GetCommandLineArguments(ref m_dictionaryCommandLineArgument);

            m_isAutoInstall = false;
            string testAuto = "";
            // Only the key's presence counts, so "-auto" and "-auto 1" behave the same.
            if (m_dictionaryCommandLineArgument.TryGetValue("-auto", out testAuto))
            {
                m_isAutoInstall = true;
            }

            // default inside Constructor
            m_isOutputToLogFile = false;
            m_isOutputToConsole = false;
            string testOutputTo = "";
            if (m_dictionaryCommandLineArgument.TryGetValue("-output", out testOutputTo))
            {
                // Any other -output value, or -output with no value, leaves both outputs off.
                if (testOutputTo == "file")
                {
                    m_isOutputToLogFile = true;
                    // Deleting first matters because the writers append. Without it, each run's
                    // lines would pile onto the last run's.
                    CleanupLogAndErrorFiles();
                    SetupConsoleOutputAndErrorFileLog();
                }
                else if (testOutputTo == "console")
                {
                    m_isOutputToConsole = true;
                    // all output to Console is through function AttachToParentConsole()
                    AttachToParentConsole(m_parentProcessHandle);
                }
            }

            // Need a user input to continue in console. Otherwise console disappear
            // Enter key simulate
            if (m_isHelpEnteredCommandLineArg)
            {
                // Passing false makes it attach to the console itself. When -output console
                // already attached, the second AttachConsole call just fails and is ignored.
                ShowHelpInConsole(false);
                ConsoleWriteOutput(@"Help shown success");
                // Flag 1 is the extended-key flag, so this sends a key-down only.
                keybd_event(VK_RETURN, KEYBOARD_HW_SCAN_CODE, 1, 0);
                // The process ends here, before the registry manager, events or window components
                // exist; the return below is never reached.
                Environment.Exit(0);
                return;
            }

            if (m_isErrorHelpEnteredCommandLineArg)
            {
                ShowErrorCodesToConsole(false);
                ConsoleWriteOutput(@"Error Codes shown success");
                keybd_event(VK_RETURN, KEYBOARD_HW_SCAN_CODE, 1, 0);
                Environment.Exit(0);
                return;
            }

            // Created here because the lines below read and write registry
            // values before the rest of the setup runs.
            m_registryManager = new RegistryManager(this);

            // Needs m_registryManager, which is why the manager is created just above.
            m_hasUxSettingForDeferRestart = HasUxSettingsDeferRestartRegisteryAttributes();

            // Both events start unsignaled and are signaled only when the download or installation
            // finishes.
            m_installationCompletedSignalEvent = new ManualResetEvent(false);
            m_downloadCompletedSignalEvent = new ManualResetEvent(false);

            m_waitForValidateInstalledApplicationEvent = new ManualResetEvent(false);

            string testSecondInstance = "";
            // Only the elevated copy started by ForceRunAsAdministrator carries -SecondInstance.
            // -parentProcessId names the console it should attach to.
            if (m_dictionaryCommandLineArgument.TryGetValue("-SecondInstance", out testSecondInstance))
            {
                m_isFirstInstance = false;

                string testParentProcessId = "";
                if (m_dictionaryCommandLineArgument.TryGetValue("-parentProcessId", out testParentProcessId))
                {
                    // A value that is not a number, including the "" of a bare -parentProcessId,
                    // makes Int32.Parse throw inside the constructor.
                    m_parentProcessHandle = Int32.Parse(testParentProcessId);
                }
            }
            else
            {
                m_isFirstInstance = true;
            }


            // The elevated copy always carries the -SecondInstance key, so one key is allowed
            // before the run counts as a command-line run. For example, "-SecondInstance 1" alone
            // gives a count of 1, not more than 1, so it is a window run. "-SecondInstance 1
            // -parentProcessId 42 -auto" gives 3, so it is a command-line run.
            int executionArgArrayCtr = m_isFirstInstance ? 0 : 1;

            if (m_dictionaryCommandLineArgument.Count > executionArgArrayCtr)
            {
                // 1st inst and -auto     doesnt call Plantronics setup
                // 2nd inst and -SecondInstance 1 doesnt call Plantronics setup

                // no -auto but installing from command line call Plantronics setup
                if (false == m_isAutoInstall)
                {
                    // This decides below that no KeysMonitor is created. With -auto the flag stays
                    // false even though options were given.
                    m_installFromCommandline = true;
                }
                AttachToParentConsole(m_parentProcessHandle);
            }

            if (m_isFirstInstance) // command line may or may not be entered
            {
                bool isCurrentUserAdmin = false;

                // When the first instance is already elevated, this block is skipped and that same
                // process carries on with the installation.
                if (false == HasAdministrativeRight())
                {
                    string newArguments = "-SecondInstance 1 ";

                    // The parent id is added only when the user gave options, so that the elevated
                    // copy can write to the console of the shell that started this instance. If
                    // the parent can't be found, only "-SecondInstance 1 " is passed.
                    if (isCommandLineEntered)
                    {
                        string newCommandlineFullArg = "";
                        Process parentProcess = GetParentProcess();
                        if (parentProcess != null)
                        {
                            newCommandlineFullArg = "-parentProcessId " + parentProcess.Id;
                        }

                        newArguments += newCommandlineFullArg;
                        isCurrentUserAdmin = ForceRunAsAdministrator(newArguments);
                    }
                    else
                    {
                        isCurrentUserAdmin = ForceRunAsAdministrator(newArguments);
                    }

                    // False means the elevation prompt was refused or the start failed. The error
                    // goes to Console.Error, which is the error log under -output file.
                    if (false == isCurrentUserAdmin)
                    {
                        // no administration right
                        ConsoleWriteError(ErrorCode.NO_ADMIN_PRIVILEGE_TO_MAKE_CHANGE.ToString()
                            + " - Not allowed to make changes");

                        Environment.Exit((int)ErrorCode.NO_ADMIN_PRIVILEGE_TO_MAKE_CHANGE);
                    }
                    else
                    {

                        // The elevated copy now carries on, so this unelevated instance ends with
                        // exit code 0. Environment.Exit ends the process even if Shutdown and
                        // Close leave work pending.
                        System.Windows.Application.Current.Shutdown();
                        Close();
                        Environment.Exit(0);
                    }
                }
            } // if m_isFirstInstance { }

            // then the installer has administration right

            // Set here, not in the unelevated first instance, which can't write the local machine's
            // registry.
            SetupMultipleInstances();

            MigrateUserPrefOldNavigateToNavigatePro();

            // read before m_downloadManager.DownloadNavigateProZip() 
            string tmpReg = m_registryManager.ReadAndCreateRegistryMemberIntType("NavigateProInstalling", 0);

            // Any value other than "1", including the 0 passed as the default, counts as a
            // completed previous run.
            m_wasPrevInstalledCompleted = (tmpReg == "1" ? false : true);


            string plantronicsSupport = "";
            // -plantronics 1|0 is written before the value is read below.
            if (m_dictionaryCommandLineArgument.TryGetValue("-plantronics", out plantronicsSupport))
            {
                // "0" writes 0; anything else writes 1, including the "" of a bare -plantronics.
                m_registryManager.WriteRegistry("PlantronicsHeadsetSupportEnable", plantronicsSupport == "0" ? 0 : 1);
            }

            tmpReg = m_registryManager.ReadAndCreateRegistryMemberIntType("PlantronicsHeadsetSupportEnable", 0);
            // Only "0" turns support off, so the default of 0 means no headset support unless the
            // option or an earlier run set it.
            m_isPlantronicesHeadSupport = (tmpReg == "0" ? false : true);
            m_isPlantronicsInstalled = m_isPlantronicesHeadSupport;

            tmpReg = m_registryManager.ReadAndCreateRegistryMemberStrType("NavigateProPreviousInstalledOfficialVersion", "Unknown");
            tmpReg = m_registryManager.ReadAndCreateRegistryMemberStrType("NavigateProPreviousInstalledInternalVersion", "Unknown");

            // All component popup only when user select settings
            tmpReg = m_registryManager.ReadAndCreateRegistryMemberIntType("UninstalledComponentShow", 0);
            // Only "0" hides them, which is also the default passed here.
            m_isShowUninstalledComp = (tmpReg == "0" ? false : true);

            m_mainWindow = this;

            m_waitForNavigateProToQuitEvent = new ManualResetEvent(false);

            // This comes from the entry assembly's location and has no trailing separator, unlike
            // m_downloadFolder.
            m_exePath = System.IO.Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

            // Download zip and extracted to this folder help identify version                        
            m_downloadFolder = AppDomain.CurrentDomain.BaseDirectory;

            // BaseDirectory ends with a separator, so the plain concatenation below forms a valid
            // path.
            m_extractWhereTo = m_downloadFolder;

            // For example, a base of "C:\Tools\" gives "C:\Tools\Navigate Pro v1-0-0-30 (Internal
            // v44)".
            m_installationFullPathSubDirectory = m_extractWhereTo + m_installationSubDirectory;

            SetupReferencesToIntallationDirectory();

            m_registryManager = new RegistryManager(this);

            // Created after the paths above are set, since both managers get this window and the
            // download and extraction fields live on it.
            m_downloadManager = new DownloadManager(this);
            m_zipManager = new ZipManager(this);

            // The keys monitor is created only for runs that show the window; command-line
            // installs without -auto get none.
            if (!m_installFromCommandline)
            {
                m_keysMonitor = new KeysMonitor(this);
            }

            // Runs last, so the XAML and its bindings see every field already initialized.
            InitializeComponent();
            
        }

        /// <summary>
        /// Fills the dictionary with the program's arguments: each "-key" with the word after it as its
        /// value, or "" when that word is another key. Returns true when the user gave any.
        /// </summary>
        bool GetCommandLineArguments(ref Dictionary<string, string> dictionaryCommandLineArgument)
        {
            // Environment.GetCommandLineArgs returns the exe path at index 0, so only indexes 1
            // and up are options.
            string[] executionArgArray = Environment.GetCommandLineArgs();
            // index 0 is the exe's name
            for (int i = 1; i < executionArgArray.Length; i++)
            {
                // A word that follows neither a key nor a key's value is skipped.
                if (executionArgArray[i].StartsWith("-"))
                {
                    // A value can't begin with "-", since such a word is taken as the next key.
                    // For example, "-output file -auto" gives {"-output": "file", "-auto": ""},
                    // and "-launch -auto" gives "-launch" the value "".
                    bool hasValue = (i + 1 < executionArgArray.Length) && !executionArgArray[i + 1].StartsWith("-");
                    // The indexer overwrites, so when a key is repeated its last value wins.
                    dictionaryCommandLineArgument[executionArgArray[i]] = hasValue ? executionArgArray[i + 1] : "";
                }
            }

            // Only the key's presence matters, whatever value follows.
            m_isHelpEnteredCommandLineArg = dictionaryCommandLineArgument.ContainsKey("-help");
            m_isErrorHelpEnteredCommandLineArg = dictionaryCommandLineArgument.ContainsKey("-errorhelp");

            // Returns true for any argument at all, even one that is not a key, because it counts
            // raw arguments rather than dictionary entries.
            return executionArgArray.Length > 1;
        }

        /// <summary>
        /// Writes the options to the console of the shell that started the installer, attaching to it
        /// first unless isConsoleAttached says it is attached already.
        /// </summary>
        void ShowHelpInConsole(bool isConsoleAttached)
        {
            if (!isConsoleAttached)
            {
                AttachToParentConsole(m_parentProcessHandle);
            }
            ConsoleWriteOutput("NavigateProInstallerExe.exe [options]");
            ConsoleWriteOutput("  -help                 shows these options");
            ConsoleWriteOutput("  -errorhelp            shows the exit codes");
            ConsoleWriteOutput("  -auto                 installs, then launches NavigatePro without asking");
            // GetLogFilePath("") yields the log folder itself, ending in a separator.
            ConsoleWriteOutput("  -output console|file  writes the output to this console, or to log files in "
                + GetLogFilePath(""));
            ConsoleWriteOutput("  -version <release>    installs that release, for example 1.1.4.8 (default: the newest)");
            ConsoleWriteOutput("  -plantronics 1|0      installs (1) or removes (0) the Plantronics headsets support");
            ConsoleWriteOutput("  -userinfo <csv file>  installs the Windows users' login information from the file");
            ConsoleWriteOutput("  -guid <serial>        the serial written for the installed NavigatePro");
            ConsoleWriteOutput("  -launch 0|1           launches NavigatePro when the installation completes (default: 1)");
        }

        void ShowErrorCodesToConsole(bool isConsoleAttached)
        {
            if (!isConsoleAttached)
            {
                AttachToParentConsole(m_parentProcessHandle);
            }
            ConsoleWriteOutput("Exit codes:");
            ConsoleWriteOutput("  0 - success");
            // Enum.GetValues lists the members in order of value, so the help shows 4, 5 and 6,
            // and any new member shows up without changing this method.
            foreach (ErrorCode errorCode in Enum.GetValues(typeof(ErrorCode)))
            {
                ConsoleWriteOutput("  " + (int)errorCode + " - " + errorCode.ToString());
            }
        }

        /// <summary>
        /// Attaches to the console of that process (-1 is the parent), so that Console output
        /// reaches it.
        /// </summary>
        void AttachToParentConsole(int processId)
        {
            // The Boolean result of AttachConsole is dropped, so a failed attach only means later
            // Console output reaches no console.
            AttachConsole(processId);
        }

        void ConsoleWriteOutput(string text)
        {
            Console.Out.WriteLine(text);
        }

        void ConsoleWriteError(string text)
        {
            Console.Error.WriteLine(text);
        }

        string GetLogFilePath(string fileName)
        {
            // m_userLocalDirectory has no trailing separator, so the literal starts with one. For
            // example, "...\AppData\Local" + "\NavigateSfb\InstallerLogs\" + "a.log".
            return m_userLocalDirectory + @"\NavigateSfb\InstallerLogs\" + fileName;
        }

        void CleanupLogAndErrorFiles()
        {
            // When the folder is missing there is nothing to delete. File.Delete does not throw
            // for a missing file in an existing folder.
            if (Directory.Exists(GetLogFilePath("")))
            {
                File.Delete(GetLogFilePath(m_outputLogFileName));
                File.Delete(GetLogFilePath(m_errorLogFileName));
            }
        }

        /// <summary>
        /// -output file: Console.Out and Console.Error are written to the log and error files, each
        /// line flushed as it is written.
        /// </summary>
        void SetupConsoleOutputAndErrorFileLog()
        {
            // CreateDirectory does nothing when the folder already exists, so this is safe to call
            // on every run.
            Directory.CreateDirectory(GetLogFilePath(""));
            // AutoFlush puts each line on disk at once, so nothing is lost when the process ends
            // through Environment.Exit.
            Console.SetOut(new StreamWriter(GetLogFilePath(m_outputLogFileName), true) { AutoFlush = true });
            Console.SetError(new StreamWriter(GetLogFilePath(m_errorLogFileName), true) { AutoFlush = true });
        }

        bool HasAdministrativeRight()
        {
            // Under User Account Control, an administrator's unelevated token reports false here
            // until the process runs elevated.
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// The process that started this one, or null when it can't be found.
        /// </summary>
        Process GetParentProcess()
        {
            try
            {
                // Looks up this process in WMI by its id to read ParentProcessId, which Process
                // does not expose.
                using (ManagementObject process = new ManagementObject("Win32_Process.Handle='" + Process.GetCurrentProcess().Id + "'"))
                {
                    process.Get();
                    // If the parent has already exited, GetProcessById throws and the catch
                    // returns null.
                    return Process.GetProcessById(Convert.ToInt32(process["ParentProcessId"]));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Starts this exe again, elevated, with newArguments followed by the user's own options.
        /// Returns false when elevation was refused or failed.
        /// </summary>
        bool ForceRunAsAdministrator(string newArguments)
        {
            IEnumerable<string> userArguments = Environment.GetCommandLineArgs().Skip(1).Select(arg => arg.Contains(" ") ? "\"" + arg + "\"" : arg);
            // For example, "-SecondInstance 1 -parentProcessId 42 -output console". The elevated
            // copy parses the user's options again from this line.
            ProcessStartInfo startInfo = new ProcessStartInfo(Assembly.GetEntryAssembly().Location, newArguments + " " + string.Join(" ", userArguments));
            startInfo.UseShellExecute = true;
            // The "runas" verb needs UseShellExecute and shows the elevation prompt. Cancelling it
            // makes Process.Start throw, which returns false.
            startInfo.Verb = "runas";
            try
            {
                Process.Start(startInfo);
                // True only means the copy was started, not that it has finished. The caller exits
                // right after.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// When the client runs, asks the user to close it: yes ends it and waits until it has
        /// exited, no ends the installer.
        /// </summary>
        void HandleNavigateProRunning()
        {
            Process[] navigateProProcesses = Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(m_navigateProExe));
            // No running copy means the installer continues without asking.
            if (navigateProProcesses.Length == 0)
            {
                return;
            }
            // Shown from the constructor before any window exists, so the box has no owner.
            if (System.Windows.MessageBox.Show("NavigatePro is running and has to be closed for the installation.\n\nClose NavigatePro now?",
                "NavigatePro is running", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                foreach (Process navigateProProcess in navigateProProcesses)
                {
                    navigateProProcess.Kill();
                    // Waiting for each killed process ensures none is still running when the
                    // installation touches its files.
                    navigateProProcess.WaitForExit();
                }
            }
            else
            {
                // Declining leaves the client running, and the installer exits with
                // INSTALLATION_FAILED, code 6.
                Environment.Exit((int)ErrorCode.INSTALLATION_FAILED);
            }
        }
    }
}
