// Stand-in for the desktop media host (IPluginHost): builds each host service once, over one data folder, and hands it to the plug-in.
using System;
using System.IO;
using Kies.Interface.Database;
using Kies.Interface.Framework;
using Kies.Interface.MainUI;
using Kies.Interface.Multimedia.Metadata;

namespace Kies.Host
{
    public class PluginHost : IPluginHost
    {
        public PluginHost()
            : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "MusicHost"))
        {
        }

        public PluginHost(string dataFolder)
        {
            Directory.CreateDirectory(dataFolder);
            CatalogueFolder = Path.Combine(Path.GetDirectoryName(typeof(PluginHost).Assembly.Location), "Catalogue");

            KiesLogger = new KiesLogger(Path.Combine(dataFolder, "host.log"));
            CRMManager = new CRMManager(new KiesLogger(Path.Combine(dataFolder, "crm.log")));
            FileFormatManager = new FileFormatManager();
            MetadataManager = new MetadataManager(new AMGWrapHelper(CatalogueFolder));
            MusicDB = new MusicDB(Path.Combine(dataFolder, "library.xml"), MetadataManager);
            LyricsHelper = new LyricsHelper(Path.Combine(dataFolder, "lyrics.xml"), Path.Combine(CatalogueFolder, "lyrics"), MusicDB);
            Player = new Player(MetadataManager, FileFormatManager);
            EnvironVar = new EnvironVar();
            CommonDialog = new CommonDialog();
            CoreDBManager = new CoreDBManager();
            StoreManager = new StoreManager(KiesLogger);
            PluginTree = new PluginTree();
            MainMenu = new MainMenu();
            ProgressManager = new ProgressManager();
            DRMManager = new DRMManager();
        }

        public event Action<ActionResponse> BasicTestReported;

        public string CatalogueFolder { get; private set; }

        public LyricsHelper LyricsHelper { get; private set; }
        public Player Player { get; private set; }
        public MetadataManager MetadataManager { get; private set; }
        public KiesLogger KiesLogger { get; private set; }
        public CRMManager CRMManager { get; private set; }
        public EnvironVar EnvironVar { get; private set; }
        public FileFormatManager FileFormatManager { get; private set; }
        public CommonDialog CommonDialog { get; private set; }
        public CoreDBManager CoreDBManager { get; private set; }
        public StoreManager StoreManager { get; private set; }
        public PluginTree PluginTree { get; private set; }
        public MainMenu MainMenu { get; private set; }
        public ProgressManager ProgressManager { get; private set; }
        public DRMManager DRMManager { get; private set; }
        public MusicDB MusicDB { get; private set; }

        /// <summary>
        /// No device is ever connected to the stand-in host.
        /// </summary>
        public bool IsDeviceConnected
        {
            get { return false; }
        }

        public bool TransferToDevice(string[] filePaths)
        {
            KiesLogger.Log(string.Format("No device connected; {0} file(s) not transferred", filePaths.Length));
            return false;
        }

        public void ReportBasicTestResult(ActionResponse response)
        {
            KiesLogger.Log(string.Format("Basic test {0}: {1}", response.ActionID, response.Parameter.ErrorCode));
            if (BasicTestReported != null)
            {
                BasicTestReported(response);
            }
        }

        #region IPluginHost

        ILyricsHelper IPluginHost.LyricsHelper { get { return LyricsHelper; } }
        IPlayerControl IPluginHost.Player { get { return Player; } }
        IMetadataManager IPluginHost.MetadataManager { get { return MetadataManager; } }
        IKiesLogger IPluginHost.KiesLogger { get { return KiesLogger; } }
        ICRMManager IPluginHost.CRMManager { get { return CRMManager; } }
        IEnvironVar IPluginHost.EnvironVar { get { return EnvironVar; } }
        IFileFormatManager IPluginHost.FileFormatManager { get { return FileFormatManager; } }
        ICommonDialog IPluginHost.CommonDialog { get { return CommonDialog; } }
        ICoreDBManager IPluginHost.CoreDBManager { get { return CoreDBManager; } }
        IStoreManager IPluginHost.StoreManager { get { return StoreManager; } }
        IPluginTree IPluginHost.PluginTree { get { return PluginTree; } }
        IMainMenu IPluginHost.MainMenu { get { return MainMenu; } }
        IProgressManager IPluginHost.ProgressManager { get { return ProgressManager; } }
        IDRMManagerProvider IPluginHost.DRMManager { get { return DRMManager; } }
        IMusicDB IPluginHost.MusicDB { get { return MusicDB; } }

        #endregion
    }
}
