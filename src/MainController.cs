namespace TalviZo
{
    public class MainController
    {
        private MainForm _form;
        private QuarevoInstaller _installer;

        public MainController(MainForm form)
        {
            _form = form;
            // The installer is handed this controller, whose ToMain methods reach the form.
            _installer = new QuarevoInstaller(this);
        }

        internal void FromMain_StartInstall()
        {
            _installer.FromController_StartInstall();
            // Written only after the step returns, so the whole run's queued lines are appended at
            // once.
            WriteLog();
        }

        internal void FromMain_EmergencyCertificateOverride()
        {
            _installer.FromController_EmergencyCertificateOverride();
            WriteLog();
        }

        internal void ToMain_ShowStatusText(string text) => _form.FromController_ShowStatusText(text);
        internal void ToMain_ShowProgress(int progress) => _form.FromController_ShowProgress(progress);

        private static void WriteLog() =>
            QuarevoLogger.WriteLog(AppHelpers.ReturnLocalPath() + AppHelpers.ReturnAppName() + ".log");
    }
}
