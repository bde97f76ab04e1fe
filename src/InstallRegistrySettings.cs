using Microsoft.Win32;

namespace TalviZo
{
    public static class InstallRegistrySettings
    {
        public static void SetRegistrySettings()
        {
            // CreateSubKey also opens an existing key, so a rerun overwrites InstallPath.
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Carreker\ZipTrc"))
            {
                key.SetValue("InstallPath", InstallComponents.ProgramsZiptracePath);
            }
        }
    }
}
