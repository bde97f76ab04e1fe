/*
 * Installs a set of bundled components by writing embedded resources to disk, running their
 * installers silently, registering controls, setting registry values and cleaning up afterwards.
 * MainController starts either the full sequence or the certificate-only path. Each step runs
 * through InstallHelpers.RunWithReporting, which moves the progress display and logs a failed step
 * so the sequence can go on. InstallComponents holds the static target paths and resource maps
 * that the installer, the uninstaller and the helpers all read. QuarevoLogger gathers messages in
 * a shared static queue until WriteLog appends them to a file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;
using System.Windows.Forms;
using TalviZo.Properties;

namespace TalviZo
{
    /// <summary>
    /// Runs the install steps in a fixed order and reports progress through the MainController
    /// passed to the constructor.
    /// </summary>
    public class QuarevoInstaller
    {
        /// <summary>
        /// Used only to pass progress and status text to RunWithReporting. It is never checked for
        /// null, so a null controller makes every step fail on its first report.
        /// </summary>
        private MainController _controller;

        public QuarevoInstaller(MainController controller)
        {
            _controller = controller;
        }

        internal void FromController_StartInstall()
        {
            try
            {
                // RunWithReporting catches each step's exception and logs it, so a failed step
                // doesn't stop the later ones. For example, if Uninstall throws, the bar still
                // moves to 5 only when the next step reports, and unpacking goes ahead.
                InstallHelpers.RunWithReporting(0, 05, _controller, Uninstall, "Uninstall");
                InstallHelpers.RunWithReporting(05, 10, _controller, UnpackComponents, "Dropping Installation Files");
                InstallHelpers.RunWithReporting(10, 15, _controller, InstallAlternatiff, "Installing Alternatiff");
                InstallHelpers.RunWithReporting(15, 20, _controller, RegisterAlternatiff, "Registering Alternatiff");
                InstallHelpers.RunWithReporting(20, 30, _controller, ProgramFilesZiptraceInstall, "Installing Program Files Ziptrace Components");
                InstallHelpers.RunWithReporting(35, 40, _controller, InstallEZTiff, "Installing EZTiff");
                InstallHelpers.RunWithReporting(45, 50, _controller, RegisterEZTiff, "Registering EZTiff");
                InstallHelpers.RunWithReporting(50, 55, _controller, InstallDesktopLinks, "Installing Desktop Links");

                // Install Ranger (normal, secure)
                InstallHelpers.RunWithReporting(50, 75, _controller, InstallRanger, "Installing Ranger");
                // Runs after InstallRanger because InstallRanger's last step writes the
                // RangerIniFiles map.
                InstallHelpers.RunWithReporting(75, 90, _controller, InstallRangerRemoteSecure, "Installing Ranger Remote Secure");

                //Setting Ziptrace instances (Registry)
                InstallHelpers.RunWithReporting(90, 95, _controller, RegistrySettings, "Setting Registry Values");
                // The start and end values are the same, so the bar stays at 95 while the
                // certificate update runs and only the status text changes.
                InstallHelpers.RunWithReporting(95,95, _controller, AddFireFoxCerts, "Updating FireFox Certificate");

                // Delete files in program files/users
                InstallHelpers.RunWithReporting(95, 100, _controller, DeleteUnpackedFiles, "Removing Installation Files");
            }
            catch (Exception e)
            {
                // Only exceptions that escape RunWithReporting's own handler reach here.
                InstallHelpers.ReportError("[ERROR]\tUnidentified Error During Install", e.Message);
            }
        }

        /// <summary>
        /// Runs only the certificate replacement, as a single step that moves the bar from 50 to
        /// 100.
        /// </summary>
        internal void FromController_EmergencyCertificateOverride()
        {
            try
            {
                InstallHelpers.RunWithReporting(50, 100, _controller, EmergencyCertificateOverride, "Emergency Rnager Remote Certificate Override");
            }
            catch (Exception e)
            {
                InstallHelpers.ReportError("[ERROR]\tUnidentified Error During Install", e.Message);
            }
        }

        /// <summary>
        /// Replaces the remote service's certificate files and restarts it. The order matters: the
        /// processes and the service are stopped before the files are overwritten, and they are
        /// started again only after the add and remove scripts have run.
        /// </summary>
        internal void EmergencyCertificateOverride()
        {
            if (!Directory.Exists(InstallComponents.InstallPath))
                Directory.CreateDirectory(InstallComponents.InstallPath);
            // The certificates are written to InstallPath first, because the copy loop below reads
            // them from there by their dictionary keys.
            InstallHelpers.WriteFiles(InstallComponents.RangerCertificates);

            //Kill Ranger Remote Secure
            foreach (var p in Process.GetProcesses())
            {
                // This is a prefix match, so every process whose name begins with RangerRemote is
                // ended, not just the one named exactly so.
                if (p.ProcessName.StartsWith("RangerRemote"))
                {
                    p.Kill();
                    p.Close();
                }
            }

            //Stop Ranger Remote Secure Service
            var rrsService = new ServiceController();
            // ServiceController.Status throws InvalidOperationException if no service by this name
            // exists. The exception reaches RunWithReporting, which logs it, and the rest of the
            // override is skipped.
            rrsService.ServiceName = "RangerRemoteService";
            if (rrsService.Status == ServiceControllerStatus.Running)
            {
                rrsService.Stop();
                // If the service doesn't reach Stopped within 10 seconds, WaitForStatus throws a
                // timeout exception and the files below are never copied.
                var timeout = new TimeSpan(0, 0, 10);
                rrsService.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            }

            // Copy certificates to RR
            // Copy those .pem files to this location:  *C:\Program Files\Silver Bullet Technology\Ranger\Ranger Remote\Certificates*  overwriting the previous .pem files there.
            var rrsCertificateFolder = AppHelpers.GetProgramFiles() + @"Silver Bullet Technology\Ranger\Ranger Remote\Certificates\";
            // Each key is a full path under InstallPath. Only its file name is kept, and any file
            // of that name already in the certificate folder is overwritten.
            foreach (var f in InstallComponents.RangerCertificates.Keys)
                File.Copy(f, rrsCertificateFolder + Path.GetFileName(f), true);
            // A failed copy here is ignored on purpose, since AddFireFoxCerts tries the same copy
            // again.
            try
            {
                // Copy rootCA.pem to firfox folder
                File.Copy(rrsCertificateFolder + "rootCA.pem", rrsCertificateFolder + @"firefox_add-certs\cacert\rootCA.pem", true);
            }
            catch (Exception) { }

            // Add FireFox Certs
            AddFireFoxCerts();

            // Apply .cmd
            foreach (var c in InstallComponents.RangerCertificateAddRemove)
            {
                // Each entry is a path relative to the certificate folder. RunExeFile throws if a
                // script is missing, which ends the override before the service is restarted.
                InstallHelpers.RunExeFile(rrsCertificateFolder + c);
            }

            // Restart RR
            if (rrsService.Status == ServiceControllerStatus.Stopped)
            {
                // The service is given 5 seconds to reach Running. A timeout throws and skips the
                // process check below.
                rrsService.Start();
                var timeout = new TimeSpan(0, 0, 05);
                rrsService.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }

            // Check that RR is running
            bool isRangerRemoteNotRunning = true;
            // This is an exact name match, unlike the prefix match used when ending processes
            // above.
            foreach (var p in Process.GetProcesses())
            {
                if (p.ProcessName == "RangerRemote")
                {
                    isRangerRemoteNotRunning = false;
                    break;
                }
            }

            if (isRangerRemoteNotRunning)
            {
                try
                {
                    // A failed launch is only logged, so the step still reports as complete.
                    Process.Start(InstallComponents.RangerRemoteExe());
                }
                catch
                {
                    QuarevoLogger.AddLog("[ERROR]\tFailed to Start Ranger Remote");
                }
            }
        }

        /// <summary>
        /// Copies the browser certificate scripts into the certificate folder's subfolder and runs
        /// them with the service stopped. The service is then started again without checking its
        /// state first.
        /// </summary>
        private void AddFireFoxCerts()
        {
            // Copy FF script to folder
            Process p = null;
            string folderPath = AppHelpers.GetProgramFiles() + @"Silver Bullet Technology\Ranger\Ranger Remote\Certificates\";
            try
            {
                // The script is copied from the fixed unpack folder that RangerRemoteSecureFiles
                // writes to. If it isn't there, the copy fails quietly and the script run below
                // fails quietly too.
                File.Copy(@"C:\Quarevo\UPDATED-FF-remove-cert.cmd", folderPath + @"firefox_add-certs\UPDATED-FF-remove-cert.cmd", true);
            }
            catch (Exception) { }

            // Copy Root Cert to ff file folder
            try
            {
                File.Copy(folderPath + "rootCA.pem", folderPath + @"firefox_add-certs\cacert\rootCA.pem", true);
            }
            catch (Exception) { }

            // One 10-second timeout is shared by the stop wait and the final start wait.
            var rrsService = new ServiceController();
            var timeout = new TimeSpan(0, 0, 10);
            rrsService.ServiceName = "RangerRemoteService";
            if (rrsService.Status == ServiceControllerStatus.Running)
            {
                rrsService.Stop();
                rrsService.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            }



            // Run script to copy certs to ff folder.
            try
            {
                // RunExeFile passes /S, hides the window and sets no working directory.
                InstallHelpers.RunExeFile(folderPath + @"firefox_add-certs\UPDATED-FF-remove-cert.cmd");
            }
            catch (Exception) { }
            try
            {
                InstallHelpers.RunExeFile(folderPath + @"firefox_add-certs\add-certs.cmd");
            }
            catch (Exception) { }
            // The add script is run a second time, here with its folder as the working directory
            // and the runas verb, which needs UseShellExecute and can show an elevation prompt.
            // Its exit is awaited before the service is restarted.
            try
            {
                p = new Process();
                p.StartInfo.WorkingDirectory = folderPath + @"firefox_add-certs\";
                p.StartInfo.FileName = "add-certs.cmd";
                p.StartInfo.Verb = "runas";
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.CreateNoWindow = false;
                p.Start();
                p.WaitForExit();

            }
            catch (Exception) { }
            // This start is outside any try, so an exception here, such as one from a service that
            // is already running, goes back to the caller.
            rrsService.Start();
            rrsService.WaitForStatus(ServiceControllerStatus.Running, timeout);
        }


        /// <summary>
        /// This method, if necessary, removes Ranger installations from old versions.
        /// </summary>
        private void Uninstall()
        {
            // The same check decides whether the Ranger files are installed and deleted later, so
            // uninstalling and reinstalling go together.
            if (InstallComponents.NeedToInstallRangerFiles())
            {
                QuarevoUninstaller.PromptUninstall();
            }
            else
            {
                QuarevoLogger.AddLog("[INFO]\tUninstall Skipped");
            }
        }

        /// <summary>
        /// InstallPath is created first because WriteFiles skips, without logging, any file whose
        /// folder doesn't exist.
        /// </summary>
        private void UnpackComponents()
        {
            if (!Directory.Exists(InstallComponents.InstallPath))
                Directory.CreateDirectory(InstallComponents.InstallPath);
            InstallHelpers.WriteFiles(InstallComponents.AlternatiffInstallers);
            InstallHelpers.WriteFiles(InstallComponents.ProgramsZiptraceInstallers);
            InstallHelpers.WriteFiles(InstallComponents.DesktopLinkInstallers);
        }

        /// <summary>
        /// Runs every MSI in turn and then writes the component files over whatever the MSIs
        /// installed. A missing MSI throws and skips the file writes.
        /// </summary>
        private void InstallAlternatiff()
        {
            foreach (var fileName in InstallComponents.AlternatiffInstallers.Keys)
            {
                InstallHelpers.RunMsiFile(fileName);
            }

            InstallHelpers.WriteFiles(InstallComponents.AlternatiffFiles);
        }

        private void RegisterAlternatiff()
        {
            // AlternatiffOcxFile is the first key the dictionary enumerates. RegisterFile doesn't
            // wait for regsvr32 to finish.
            InstallHelpers.RegisterFile(InstallComponents.AlternatiffOcxFile());
        }

        /// <summary>
        /// Moves aside any per-user copy, removes the program-folder copy, runs the installers and
        /// then registers the new controls.
        /// </summary>
        private void ProgramFilesZiptraceInstall()
        {
            // The per-user controls are unregistered before their folder is renamed, while their
            // paths still resolve.
            if (Directory.Exists(InstallComponents.UserZiptracePath))
            {
                foreach (var fileName in InstallComponents.UserZiptraceFiles)
                {
                    InstallHelpers.DeRegisterFile(fileName);
                }

                // Directory.Move throws if a folder with the .OLD suffix already exists. That ends
                // the step before the program-folder install.
                Directory.Move(InstallComponents.UserZiptracePath, InstallComponents.UserZiptracePath + ".OLD");
            }

            // The program folder is deleted recursively so the installers start from an empty
            // folder.
            if (Directory.Exists(InstallComponents.ProgramsZiptracePath))
                Directory.Delete(InstallComponents.ProgramsZiptracePath, true);

            foreach (var programFileInstall in InstallComponents.ProgramsZiptraceInstallers.Keys)
            {
                InstallHelpers.RunExeFile(programFileInstall);
            }

            // These paths point into the folder that the installers above are expected to fill.
            // RegisterFile doesn't check that the file exists.
            foreach (var programFile in InstallComponents.ProgramsZiptraceFiles)
            {
                InstallHelpers.RegisterFile(programFile);
            }
        }

        private void InstallEZTiff()
        {
            InstallHelpers.WriteFiles(InstallComponents.EztiffFiles);
        }

        private void RegisterEZTiff()
        {
            InstallHelpers.RegisterFile(InstallComponents.EztiffOcxFile());
        }

        private void InstallDesktopLinks()
        {
            // Each installer was unpacked to InstallPath by UnpackComponents and is run with /S,
            // waiting for each one in turn.
            foreach (var desktopLinkInstaller in InstallComponents.DesktopLinkInstallers.Keys)
            {
                InstallHelpers.RunExeFile(desktopLinkInstaller);
            }
        }

        /// <summary>
        /// Writes the Ranger installers, runs the first and second keys of RangerFiles as
        /// executables, and then writes the ini files.
        /// </summary>
        private void InstallRanger()
        {
            if (InstallComponents.NeedToInstallRangerFiles())
            {
                InstallHelpers.WriteFiles(InstallComponents.RangerFiles);
                // RangerExeFile and RangerRemoteExeFile take the first and second keys in the
                // dictionary's enumeration order. If either file is missing, RunExeFile throws and
                // the ini files aren't written.
                InstallHelpers.RunExeFile(InstallComponents.RangerExeFile());

                InstallHelpers.RunExeFile(InstallComponents.RangerRemoteExeFile());
                // Runs after both installers, so the ini files are written into folders the
                // installers may have created.
                InstallHelpers.WriteFiles(InstallComponents.RangerIniFiles);
            }
            else
            {
                QuarevoLogger.AddLog("[INFO]\tRanger Install Skipped");
            }
        }

        private void RegistrySettings()
        {
            // Delegates to InstallRegistrySettings.SetRegistrySettings.
            InstallRegistrySettings.SetRegistrySettings();
        }

        /// <summary>
        /// Removes the unpacked installers from InstallPath. Each delete ignores missing or locked
        /// files, so this step can be run more than once.
        /// </summary>
        private void DeleteUnpackedFiles()
        {
            InstallHelpers.DeleteInstallationFiles(InstallComponents.AlternatiffInstallers);
            InstallHelpers.DeleteInstallationFiles(InstallComponents.ProgramsZiptraceInstallers);
            InstallHelpers.DeleteInstallationFiles(InstallComponents.DesktopLinkInstallers);
            // Uses the same condition as InstallRanger, so only the Ranger files that were written
            // are removed.
            if (InstallComponents.NeedToInstallRangerFiles())
            {
                InstallHelpers.DeleteInstallationFiles(InstallComponents.RangerFiles);
                InstallHelpers.DeleteInstallationFiles(InstallComponents.RangerRemoteSecureFiles);
            }

            // An old remote folder is removed recursively from both program-file roots, since
            // either one may exist.
            if (Directory.Exists(@"C:\Program Files (x86)\Carreker\Ranger Remote 2.2.2.1\"))
            {
                Directory.Delete(@"C:\Program Files (x86)\Carreker\Ranger Remote 2.2.2.1\", true);
            }
            if (Directory.Exists(@"C:\Program Files\Carreker\Ranger Remote 2.2.2.1\"))
            {
                Directory.Delete(@"C:\Program Files\Carreker\Ranger Remote 2.2.2.1\", true);
            }
        }

        /// <summary>
        /// Creates the remote folder, writes the secure installer and certificates to InstallPath,
        /// runs the installer and makes sure the remote process is running.
        /// </summary>
        private void InstallRangerRemoteSecure()
        {
            if (!Directory.Exists(InstallComponents.RangerRemoteDir()))
                Directory.CreateDirectory(InstallComponents.RangerRemoteDir());

            InstallHelpers.WriteFiles(InstallComponents.RangerRemoteSecureFiles);

            // The first enumerated key of RangerRemoteSecureFiles is run as the installer with
            // "/wss /S", and its exit is awaited.
            var si = new ProcessStartInfo
            {
                FileName = InstallComponents.RangerRemoteSecureFiles.Keys.ElementAt(0),
                Arguments = "/wss /S"
            };
            Process.Start(si).WaitForExit();


            //Start Ranger Remote
            bool isRangerRemoteNotRunning = true;
            // This matches the process name exactly, the same way EmergencyCertificateOverride
            // does.
            foreach (var p in Process.GetProcesses())
            {
                if (p.ProcessName == "RangerRemote")
                {
                    isRangerRemoteNotRunning = false;
                    break;
                }
            }

            if (isRangerRemoteNotRunning)
            {
                try
                {
                    Process.Start(InstallComponents.RangerRemoteExe());
                }
                catch
                {
                    QuarevoLogger.AddLog("[ERROR]\tFailed to Start Ranger Remote");
                }
            }

            //If the system doesn't already exist on the device we go through the installation process.
            if (!Directory.Exists(Path.GetDirectoryName(InstallComponents.RangerRemoteExe())))
                InstallRangerRemoteSecureMsi();
        }

        /// <summary>
        /// Writes the MSI map, installs each entry quietly and then deletes the files. With an
        /// empty map, it does nothing.
        /// </summary>
        private void InstallRangerRemoteSecureMsi()
        {
            InstallHelpers.WriteFiles(InstallComponents.RangerRemoteFilesMsi);
            foreach (var f in InstallComponents.RangerRemoteFilesMsi.Keys)
            {
                InstallHelpers.RunMsiFile(f);
            }
            InstallHelpers.DeleteInstallationFiles(InstallComponents.RangerRemoteFilesMsi);
        }
    }

    /// <summary>
    /// Small path and environment helpers shared by the installer and by the static path fields.
    /// </summary>
    public static class AppHelpers
    {
        public static string ReturnUserName() => Environment.UserName;
        public static string ReturnAppName() => Assembly.GetExecutingAssembly().GetName().Name;
        public static string ReturnLocalPath()
        {
            var localPath = "";
            // If Assembly.GetEntryAssembly() returns null, reading Location throws, and the app
            // domain's base directory is used instead.
            try { localPath = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + "\\"; }
            catch { localPath = AppDomain.CurrentDomain.BaseDirectory + "\\"; }
            return localPath;
        }
        /// <summary>
        /// Prefers the x86 folder whenever it exists. The static path fields in InstallComponents
        /// call this once, when the type is first used.
        /// </summary>
        public static string GetProgramFiles() => Directory.Exists(@"C:\Program Files (x86)") ? @"C:\Program Files (x86)\" : @"C:\Program Files\";
        public static string GetUserFolder() => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\";
    }

    /// <summary>
    /// Logs are kept in memory and written to disk only when WriteLog is called.
    /// </summary>
    public static class QuarevoLogger
    {
        /// <summary>
        /// A static queue shared by every caller. Entries stay in it until WriteLog removes them.
        /// </summary>
        public static Queue<string> MessageQueue = new Queue<string>();
        /// <summary>
        /// Each entry is a timestamp with microsecond digits, the current user name and the
        /// message, separated by tabs.
        /// </summary>
        public static void AddLog(string message) =>
            MessageQueue.Enqueue(
                DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss.ffffff") + "\t" +
                Environment.UserName + "\t" +
                message);

        /// <summary>
        /// Appends and removes queued messages in order, so calling it twice doesn't write anything
        /// twice. Every exception is swallowed, and messages not yet dequeued stay in the queue.
        /// </summary>
        public static void WriteLog(string fileName)
        {
            try
            {
                // Creates the file and disposes the handle at once so the append stream below can
                // open it.
                if (!File.Exists(fileName)) File.Create(fileName).Dispose();
                using (var stream = new FileStream(fileName, FileMode.Append, FileAccess.Write))
                using (var writer = new StreamWriter(stream))
                    while (MessageQueue.Count > 0) writer.WriteLine(MessageQueue.Dequeue());
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Removes an existing installation after asking the user, leaving a log entry for each
    /// outcome.
    /// </summary>
    public static class QuarevoUninstaller
    {
        public static void PromptUninstall()
        {
            // If the root folder isn't there, there is nothing to remove, so the user isn't asked.
            if (!Directory.Exists(InstallComponents.RangerPath))
            {
                QuarevoLogger.AddLog("[INFO]\tUninstall Unnecessary");
                return;
            }

            // Declining skips all three removal steps, and the install goes on over the existing
            // files.
            if (PromptUserYesNo("Would you like to uninstall existing Ranger files?", "Uninstall?"))
            {
                ForceUninstall();
            }
            else
            {
                QuarevoLogger.AddLog("[INFO]\tUninstall Declined");
            }
        }

        /// <summary>
        /// Shows a modal Yes/No box and returns true only for Yes. Closing the box any other way
        /// counts as No.
        /// </summary>
        public static bool PromptUserYesNo(string question, string title)
        {
            return MessageBox.Show(question,
                       title,
                       MessageBoxButtons.YesNo,
                       MessageBoxIcon.Question) == DialogResult.Yes;
        }

        /// <summary>
        /// Processes are ended first so their files aren't locked when the folders are deleted.
        /// </summary>
        private static void ForceUninstall()
        {
            KillSBTProcesses();
            RequestDeleteScannerDirectories();
            DeleteSBTDirectories();
        }

        private static void KillSBTProcesses()
        {
            foreach (var pName in UninstallComponents.SBTProcessesToKill)
            {
                // GetProcessesByName returns an empty array when nothing matches, so names that
                // aren't running are skipped.
                foreach (var process in Process.GetProcessesByName(pName))
                {
                    try
                    {
                        process.Kill();
                        QuarevoLogger.AddLog("[INFO]\tKilled process " + process.ProcessName);
                    }
                    catch
                    {
                        QuarevoLogger.AddLog("[ERROR]\tError while killing process " + process.ProcessName);
                    }
                }
            }
        }

        private static void RequestDeleteScannerDirectories()
        {
            foreach (var dir in UninstallComponents.ScannerFolders)
            {
                // The user is asked about each scanner folder that exists, and only confirmed
                // folders are deleted.
                if (Directory.Exists(dir) && PromptUserYesNo("Would you like to delete: " + dir + "?", "Delete Directory?"))
                {
                    try
                    {
                        Directory.Delete(dir, true);
                        QuarevoLogger.AddLog("[INFO]\tDeleted " + dir);
                    }
                    catch
                    {
                        QuarevoLogger.AddLog("[ERROR]\tUnable to delete " + dir);
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the scanner folders, these are deleted without asking. A failure is logged and
        /// the loop moves on.
        /// </summary>
        private static void DeleteSBTDirectories()
        {
            foreach (var dir in UninstallComponents.SBTFolders)
            {
                if (!Directory.Exists(dir)) continue;
                try
                {
                    Directory.Delete(dir, true);
                    QuarevoLogger.AddLog("[INFO]\tDeleted " + dir);
                }
                catch
                {
                    QuarevoLogger.AddLog("[ERROR]\tUnable to delete " + dir);
                }
            }
        }
    }

    /// <summary>
    /// Static paths and resource maps. In each map, the key is the target path and the value is a
    /// byte array or a string that WriteFiles writes.
    /// </summary>
    public static class InstallComponents
    {
        /// <summary>
        /// Static fields are set in the order they are written, so InstallPath must stay above
        /// every field that builds paths from it. Otherwise the concatenation sees null and gives a
        /// path without the folder.
        /// </summary>
        public static string InstallPath = @"C:\Quarevo\";
        public static string ProgramsZiptracePath = AppHelpers.GetProgramFiles() + @"Carreker\ZipTrc";
        public static string UserZiptracePath = AppHelpers.GetUserFolder() + @"AppData\Roaming\Carreker\ZipTrc";
        public static string RangerPath = AppHelpers.GetProgramFiles() + @"Silver Bullet Technology";

        /// <summary>
        /// The first and second keys are read by position through RangerExeFile and
        /// RangerRemoteExeFile.
        /// </summary>
        public static Dictionary<string, object> RangerFiles = new Dictionary<string, object>
        {
            {InstallPath + "Rangerinstall.exe", Resources.RangerForPanini_VisionAPI_4_9_6_6_2_5_5_6},
            {InstallPath + "RangerRemoteInstall.exe", Resources.RangerRemote_v2_2_3_0_Installer},
            {InstallPath + "setup.dat", Resources.setup}
        };

        /// <summary>
        /// EmergencyCertificateOverride writes these to InstallPath and then copies them into the
        /// service's certificate folder by file name.
        /// </summary>
        public static Dictionary<string, object> RangerCertificates = new Dictionary<string, object>
        {
            {InstallPath + "server.pem", Resources.server},
            {InstallPath + "rootCA.pem", Resources.rootCA},
        };

        /// <summary>
        /// Paths relative to the service's certificate folder, run in list order, so the remove
        /// scripts run before the add scripts.
        /// </summary>
        public static List<String> RangerCertificateAddRemove = new List<string>
        {
            "remove_ms_certs.cmd", "add_ms_certs.cmd", "firefox_add-certs\\remove-FF-certs.cmd", "firefox_add-certs\\add-certs.cmd"
        };

        /// <summary>
        /// Left empty, so InstallRangerRemoteSecureMsi writes, runs and deletes nothing.
        /// </summary>
        public static Dictionary<string, object> RangerRemoteFilesMsi = new Dictionary<string, object>
        {

        };

        /// <summary>
        /// The installer must stay the first entry, because InstallRangerRemoteSecure runs the
        /// first enumerated key.
        /// </summary>
        public static Dictionary<string, object> RangerRemoteSecureFiles = new Dictionary<string, object>
        {
            {InstallPath + "RangerRemoteInstall.exe", Resources.RangerRemote_v2_2_3_0_Installer},
            {InstallPath + "server.pem", Resources.server},
            {InstallPath + "rootCA.pem", Resources.rootCA},
            {InstallPath + "UPDATED-FF-remove-cert.cmd", Resources.UPDATED_FF_remove_cert},

        };

        /// <summary>
        /// With no entries, the last write in InstallRanger has no effect.
        /// </summary>
        public static Dictionary<string, object> RangerIniFiles = new Dictionary<string, object>
        {

        };

        public static Dictionary<string, object> AlternatiffInstallers = new Dictionary<string, object>
        {
            {InstallPath + "Alternatiff.msi", Resources.Alternatiff},
            {InstallPath + "Alternatiff_Setup_NSI.msi", Resources.Alternatiff_Setup_NSI},
        };

        /// <summary>
        /// These are written straight into the program-file folder, so each write happens only if
        /// an MSI has already created that folder.
        /// </summary>
        public static Dictionary<string, object> AlternatiffFiles = new Dictionary<string, object>
        {
            {AppHelpers.GetProgramFiles() + @"Carreker\Alternatiff\alttiff.ocx", Resources.alttiff1},
            {AppHelpers.GetProgramFiles() + @"Carreker\Alternatiff\alttiff.inf", Resources.alttiff},
            {AppHelpers.GetProgramFiles() + @"Carreker\Alternatiff\alttifflicense.dat", Resources.alttifflicense}
        };

        /// <summary>
        /// Paths inside the per-user folder, unregistered before that folder is renamed to .OLD.
        /// </summary>
        public static List<string> UserZiptraceFiles = new List<string>
        {
            UserZiptracePath + @"\Log4X.ocx",
            UserZiptracePath + @"\SetupLog4x.ocx",
        };

        public static Dictionary<string, object> ProgramsZiptraceInstallers = new Dictionary<string, object>
        {
            {InstallPath + "SetupZiptrc.old.exe", Resources.SetupZiptrc_old},
            {InstallPath + "SetupZiptrc.exe", Resources.SetupZiptrc}
        };

        public static List<string> ProgramsZiptraceFiles = new List<string>
        {
            ProgramsZiptracePath + @"\Log4X.ocx",
            ProgramsZiptracePath + @"\SetupLog4x.ocx",
        };

        public static Dictionary<string, object> EztiffFiles = new Dictionary<string, object>
        {
            {@"C:\Windows\Downloaded Program Files\EZTwainX.ocx", Resources.EZTwainX1},
            {@"C:\Windows\Downloaded Program Files\EZCurl.dll", Resources.EZCurl},
            {@"C:\Windows\Downloaded Program Files\EZDcx.dll", Resources.EZDcx},
            {@"C:\Windows\Downloaded Program Files\EZGif.dll", Resources.EZGif},
            {@"C:\Windows\Downloaded Program Files\EZJpeg.dll", Resources.EZJpeg},
            {@"C:\Windows\Downloaded Program Files\EZOcr.dll", Resources.EZOcr},
            {@"C:\Windows\Downloaded Program Files\EZPdf.dll", Resources.EZPdf},
            {@"C:\Windows\Downloaded Program Files\EZPng.dll", Resources.EZPng},
            {@"C:\Windows\Downloaded Program Files\EZSymbol.dll", Resources.EZSymbol},
            {@"C:\Windows\Downloaded Program Files\EZTiff.dll", Resources.EZTiff},
            {@"C:\Windows\Downloaded Program Files\EZTwainX.inf", Resources.EZTwainX},
        };

        public static Dictionary<string, object> DesktopLinkInstallers = new Dictionary<string, object>
        {
            {InstallPath + "Quarevo_SupportPortal.exe", Resources.Quarevo_SupportPortal}
        };

        /// <summary>
        /// True while RangerFiles has two or more entries. That is also the minimum RangerExeFile
        /// and RangerRemoteExeFile need, since they read the first and second keys.
        /// </summary>
        public static bool NeedToInstallRangerFiles()
        {
            return RangerFiles.Count > 1;
        }
        public static string RangerExeFile() => RangerFiles.Keys.ElementAt(0);
        public static string RangerRemoteExeFile() => RangerFiles.Keys.ElementAt(1);
        public static string RangerRemoteDir() => AppHelpers.GetProgramFiles() + @"Carreker\Ranger Remote 2.2.2.1\";
        public static string RangerRemoteExe() => AppHelpers.GetProgramFiles() + @"Silver Bullet Technology\Ranger\Ranger Remote\RangerRemote.exe";
        /// <summary>
        /// ElementAt reads the key at that position in enumeration order and throws if the map has
        /// fewer entries.
        /// </summary>
        public static string AlternatiffOcxFile() => AlternatiffFiles.Keys.ElementAt(0);
        public static string EztiffOcxFile() => EztiffFiles.Keys.ElementAt(0);
    }

    public static class InstallHelpers
    {
        /// <summary>
        /// Shows the status text and the start value, runs the action, then shows the text with "
        /// Complete" and the end value. An exception from any of these is logged and not rethrown.
        /// For example, (10, 15) shows 10 while the step runs and 15 once it is done, but stays at
        /// 10 if it fails.
        /// </summary>
        internal static void RunWithReporting(int currentProgress, int endProgress, MainController control, Action action, string methodAction)
        {
            try
            {
                // A null label is shown as empty text, but the completion text still gets "
                // Complete" appended.
                ReportProgress(control, methodAction ?? "", currentProgress);
                action();
                ReportProgress(control, methodAction + " Complete", endProgress);
            }
            catch (Exception ex)
            {
                ReportError("Error during " + methodAction, ex.Message);
            }
        }

        /// <summary>
        /// Writes two log entries, the context and then the exception text, both at the error
        /// level.
        /// </summary>
        internal static void ReportError(string error, string exceptionMessage)
        {
            QuarevoLogger.AddLog("[ERROR]\t" + error);
            QuarevoLogger.AddLog("[ERROR]\t" + exceptionMessage);
        }
        internal static void ReportProgress(MainController control, string message, int progress)
        {
            control.ToMain_ShowStatusText(message);
            control.ToMain_ShowProgress(progress);
        }

        /// <summary>
        /// Writes each map entry in turn and logs a failure per file, so one bad entry doesn't stop
        /// the others. If the target folder is missing, the file is skipped without a log entry.
        /// </summary>
        public static void WriteFiles(Dictionary<string, object> files)
        {
            foreach (var file in files)
            {
                try
                {

                    // Byte arrays are written as-is, and strings are written as text with the
                    // default encoding of File.WriteAllText.
                    if (file.Value is byte[])
                    {
                        if (Directory.Exists(Path.GetDirectoryName(file.Key)))
                            File.WriteAllBytes(file.Key, (byte[])file.Value);
                    }
                    else if (file.Value is string)
                    {
                        if (Directory.Exists(Path.GetDirectoryName(file.Key)))
                            File.WriteAllText(file.Key, (string)file.Value);
                    }
                    else
                    {
                        // Any other value type is reported through the catch below as an
                        // unwritable file.
                        throw new Exception("Invalid File Type Found: " + file.Key);
                    }
                }
                catch (Exception fileWriteEx)
                {
                    ReportError("Unable to Write File: " + Path.GetFileName(file.Key), fileWriteEx.Message);
                }

            }
        }

        /// <summary>
        /// Runs msiexec with the quoted path and /quiet and waits for it to exit. Its exit code
        /// isn't read.
        /// </summary>
        internal static void RunMsiFile(string fileName)
        {
            if (!File.Exists(fileName))
                throw new Exception("Unable to locate " + fileName);

            // The path is quoted so that spaces in it don't split the argument.
            var si = new ProcessStartInfo
            {
                FileName = "msiexec",
                Arguments = "/i \"" + fileName + "\" /quiet"
            };
            Process.Start(si).WaitForExit();
        }

        /// <summary>
        /// Throws before starting if the file is missing. This is how the install steps learn that
        /// an unpack failed.
        /// </summary>
        internal static void RunExeFile(string fileName)
        {
            if (!File.Exists(fileName))
                throw new Exception("Unable to locate " + fileName);

            // Every executable gets /S and a hidden window. The wait below blocks the install
            // thread until the process exits.
            var si = new ProcessStartInfo
            {
                FileName = fileName,
                Arguments = "/S",
                WindowStyle = ProcessWindowStyle.Hidden
            };
            Process.Start(si).WaitForExit();
        }

        /// <summary>
        /// Runs regsvr32 silently and returns at once, without waiting for registration to finish.
        /// </summary>
        internal static void RegisterFile(string fileName)
        {
            Process.Start("regsvr32.exe", $"/s \"{fileName}\"");
        }

        /// <summary>
        /// Unregisters silently and waits, so the file can be moved or deleted afterwards.
        /// </summary>
        internal static void DeRegisterFile(string fileName)
        {
            Process.Start("regsvr32.exe", $"/u /s \"{fileName}\"").WaitForExit();
        }

        /// <summary>
        /// Deletes only the keys of the map that exist on disk. Any failure is ignored, so files
        /// that are missing or in use are left in place without notice.
        /// </summary>
        internal static void DeleteInstallationFiles(Dictionary<string, object> files)
        {
            foreach (var fileName in files.Keys)
            {
                try
                {
                    if (File.Exists(fileName))
                        File.Delete(fileName);
                }
                catch { /* Attempted Garbage Cleanup*/ }
            }
        }


    }
}
