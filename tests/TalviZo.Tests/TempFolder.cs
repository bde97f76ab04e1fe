using System;
using System.IO;

namespace TalviZo.Tests
{
    // Each test works in a folder of its own: the installer's C:\ paths are relative here.
    public abstract class TempFolder
    {
        protected readonly string Folder;

        protected TempFolder()
        {
            Folder = Path.Combine(Path.GetTempPath(), "TalviZo.Tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
            // The logger queue is static; clearing it keeps one test's lines out of the next.
            QuarevoLogger.MessageQueue.Clear();
        }
    }
}
