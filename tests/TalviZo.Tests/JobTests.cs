using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalviZo.Tests
{
    public class JobTests : TempFolder
    {
        private static string LogFile => AppHelpers.ReturnLocalPath() + AppHelpers.ReturnAppName() + ".log";

        private static MainForm ClickOnShownForm(string buttonName)
        {
            File.Delete(LogFile);
            var form = new MainForm();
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
                Assert.Empty(QuarevoLogger.MessageQueue);
            }
        }

        [Fact]
        public void EmergencyCertificateOverrideRunsItsStepAndWritesTheLog()
        {
            using (var form = ClickOnShownForm("emergencyButton"))
            {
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
