using System.Collections.Generic;

namespace TalviZo
{
    public static class UninstallComponents
    {
        public static List<string> SBTProcessesToKill = new List<string>
        {
            "Ranger", "RangerRemote"
        };

        public static List<string> ScannerFolders = new List<string>
        {
            AppHelpers.GetProgramFiles() + "Panini"
        };

        /// <summary>
        /// Read once at first use; later changes to RangerPath are not picked up.
        /// </summary>
        public static List<string> SBTFolders = new List<string>
        {
            InstallComponents.RangerPath
        };
    }
}
