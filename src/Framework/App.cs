namespace Framework
{
    /// <summary>
    /// Application info; AppVersion is the Version of the AppInfo it holds.
    /// </summary>
    public class App
    {
        private static App _instance;

        public static App Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new App();
                }

                return _instance;
            }
        }

        private AppInfo appInfo = new AppInfo();

        public string AppVersion => appInfo.Version;

        private App()
        {
        }
    }
}
