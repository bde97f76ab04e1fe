using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalviZo.Tests
{
    /// <summary>
    /// These tests change the working folder, PATH, static installer settings and the shared logger
    /// queue, so the assembly attribute above keeps them from running in parallel.
    /// </summary>
    public class InstallerTests : TempFolder
    {
        private static string LogFile => AppHelpers.ReturnLocalPath() + AppHelpers.ReturnAppName() + ".log";

        private static MainForm ClickOnShownForm(string buttonName)
        {
            // Removed so the assertions only see lines written by this click.
            File.Delete(LogFile);
            var form = new MainForm();
            // PerformClick does nothing unless the button can be selected, which needs the form to
            // be visible.
            form.Show();
            ((Button)form.Controls[buttonName]).PerformClick();
            return form;
        }

        [Fact]
        public void InstallRunsEveryStepAndWritesTheLog()
        {
            using (var form = ClickOnShownForm("installButton"))
            {
                Assert.Equal(100, ((ProgressBar)form.Controls["progressBar"]).Value);
                Assert.Equal("Removing Installation Files Complete", form.Controls["statusLabel"].Text);
                Assert.Contains(File.ReadAllLines(LogFile), l => l.EndsWith("[INFO]\tUninstall Unnecessary"));
                // An empty queue shows the controller wrote the log once the install returned.
                Assert.Empty(QuarevoLogger.MessageQueue);
            }
        }

        [Fact]
        public void InstallUnregistersTheOldUserZipTraceFilesBeforeMovingTheFolder()
        {
            // A regsvr32 that takes a moment, then notes each file it is asked to unregister and can still find.
            File.WriteAllText("regsvr32.exe", "#!/bin/sh\nsleep 0.5\n[ -e \"$3\" ] && echo \"$3\" >> unregistered\n");
            // It must be executable to be run from PATH.
            Process.Start("chmod", "+x regsvr32.exe").WaitForExit();
            var oldPath = Environment.GetEnvironmentVariable("PATH");
            var oldUserPath = InstallComponents.UserZiptracePath;
            var oldUserFiles = InstallComponents.UserZiptraceFiles;
            var userPath = Path.Combine(Folder, "ZipTrc");
            var ocx = Path.Combine(userPath, "Log4X.ocx");
            Directory.CreateDirectory(userPath);
            File.WriteAllText(ocx, "");
            try
            {
                // Put first on the PATH so this fake regsvr32 is used instead of any other.
                Environment.SetEnvironmentVariable("PATH", Folder + ":" + oldPath);
                InstallComponents.UserZiptracePath = userPath;
                InstallComponents.UserZiptraceFiles = new List<string> { ocx };
                ClickOnShownForm("installButton").Dispose();
            }
            finally
            {
                // Restored even if the click throws, since later tests read these values.
                Environment.SetEnvironmentVariable("PATH", oldPath);
                InstallComponents.UserZiptracePath = oldUserPath;
                InstallComponents.UserZiptraceFiles = oldUserFiles;
            }

            // The fake sleeps before checking for the file, so this passes only if the installer
            // waits for regsvr32 before moving the folder.
            Assert.Equal(new[] { ocx }, File.ReadAllLines("unregistered"));
            Assert.True(Directory.Exists(userPath + ".OLD"));
        }

        [Fact]
        public void EmergencyCertificateOverrideRunsItsStepAndWritesTheLog()
        {
            using (var form = ClickOnShownForm("emergencyButton"))
            {
                // Spelled exactly as the installer's status text; changing only one side breaks
                // this test.
                Assert.StartsWith("Emergency Rnager Remote Certificate Override", form.Controls["statusLabel"].Text);
                Assert.True(File.Exists(LogFile));
                Assert.True(Directory.Exists(InstallComponents.InstallPath));
            }
        }

        [Fact]
        public void RegistrySettingsWriteTheZipTraceInstallPath()
        {
            InstallRegistrySettings.SetRegistrySettings();
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Carreker\ZipTrc"))
                Assert.Equal(InstallComponents.ProgramsZiptracePath, key.GetValue("InstallPath"));
        }

        [Fact]
        public void UninstallAskedYesDeletesTheRangerFolder()
        {
            Directory.CreateDirectory(InstallComponents.RangerPath);
            // This timer ticks on the UI thread while the prompt blocks, and answers Yes after 300
            // ms.
            using (var answer = new Timer { Interval = 300 })
            {
                answer.Tick += (s, e) => Application.OpenForms.Cast<Form>().Last().DialogResult = DialogResult.Yes;
                answer.Start();
                QuarevoUninstaller.PromptUninstall();
            }

            Assert.False(Directory.Exists(InstallComponents.RangerPath));
            Assert.EndsWith("[INFO]\tDeleted " + InstallComponents.RangerPath, QuarevoLogger.MessageQueue.Last());
        }
    }
}
