using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace TalviZo.Tests
{
    public class HelperTests : TempFolder
    {
        [Fact]
        public void WriteFilesWritesBytesAndTextSkipsMissingFoldersAndReportsOtherTypes()
        {
            var bytes = Path.Combine(Folder, "a.dll");
            var text = Path.Combine(Folder, "a.inf");
            var missing = Path.Combine(Folder, "missing", "b.dll");
            InstallHelpers.WriteFiles(new Dictionary<string, object>
            {
                { bytes, new byte[] { 1, 2 } }, { text, "text" }, { missing, new byte[] { 3 } }, { Path.Combine(Folder, "c.dat"), 42 }
            });

            Assert.Equal(new byte[] { 1, 2 }, File.ReadAllBytes(bytes));
            Assert.Equal("text", File.ReadAllText(text));
            Assert.False(File.Exists(missing));
            // The missing-folder entry must queue nothing ahead of it, so the report for the int
            // value comes first.
            Assert.EndsWith("Unable to Write File: c.dat", QuarevoLogger.MessageQueue.First());
        }

        [Fact]
        public void RunExeAndMsiFileRefuseAMissingFile()
        {
            var missing = Path.Combine(Folder, "setup.exe");
            // Both runners must refuse before starting any process when the file is absent.
            Assert.StartsWith("Unable to locate", Assert.Throws<Exception>(() => InstallHelpers.RunExeFile(missing)).Message);
            Assert.StartsWith("Unable to locate", Assert.Throws<Exception>(() => InstallHelpers.RunMsiFile(missing)).Message);
        }

        [Fact]
        public void RunWithReportingLogsAFailingStepAndReportsNoCompletion()
        {
            using (var form = new MainForm())
            {
                InstallHelpers.RunWithReporting(10, 20, new MainController(form), () => throw new Exception("broken"), "Step");

                // The status keeps the step name rather than a completion text because the action
                // threw.
                Assert.Equal("Step", form.Controls["statusLabel"].Text);
                // A failing step queues two error lines: the step name first, then the exception
                // message.
                Assert.EndsWith("[ERROR]\tError during Step", QuarevoLogger.MessageQueue.First());
                Assert.EndsWith("[ERROR]\tbroken", QuarevoLogger.MessageQueue.Last());
            }
        }

        [Fact]
        public void DeleteInstallationFilesRemovesTheListedFiles()
        {
            var file = Path.Combine(Folder, "setup.exe");
            File.WriteAllText(file, "");
            // A listed file that does not exist must not make the call throw.
            InstallHelpers.DeleteInstallationFiles(new Dictionary<string, object> { { file, "" }, { file + ".missing", "" } });
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void WriteLogAppendsTheQueuedLinesAndEmptiesTheQueue()
        {
            var log = Path.Combine(Folder, "TalviZo.log");
            File.WriteAllText(log, "earlier" + Environment.NewLine);
            QuarevoLogger.AddLog("[INFO]\tone");
            QuarevoLogger.AddLog("[INFO]\ttwo");
            QuarevoLogger.WriteLog(log);

            var lines = File.ReadAllLines(log);
            Assert.Equal("earlier", lines[0]);
            Assert.EndsWith("[INFO]\ttwo", lines[2]);
            // Three lines show the queue was appended after the existing line, one line per queued
            // entry.
            Assert.Equal(3, lines.Length);
            Assert.Empty(QuarevoLogger.MessageQueue);
        }
    }
}
