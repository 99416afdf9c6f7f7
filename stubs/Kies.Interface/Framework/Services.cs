// Stand-in for the host's service contracts handed out through IPluginHost (Kies.Interface.Framework); Kies.Host implements them.
using System.Windows.Input;
using Kies.Interface.Database;
using Kies.Interface.MainUI;
using Kies.Interface.Multimedia;
using Kies.Interface.Multimedia.DRM;
using Kies.Interface.Multimedia.Metadata;
using Kies.Interface.StoreService;

namespace Kies.Interface.Framework
{
    public interface IPluginHost
    {
        ILyricsHelper LyricsHelper { get; }
        IPlayerControl Player { get; }
        IMetadataManager MetadataManager { get; }
        IKiesLogger KiesLogger { get; }
        ICRMManager CRMManager { get; }
        IEnvironVar EnvironVar { get; }
        IFileFormatManager FileFormatManager { get; }
        ICommonDialog CommonDialog { get; }
        ICoreDBManager CoreDBManager { get; }
        IStoreManager StoreManager { get; }
        IPluginTree PluginTree { get; }
        IMainMenu MainMenu { get; }
        IProgressManager ProgressManager { get; }
        IDRMManagerProvider DRMManager { get; }
        IMusicDB MusicDB { get; }
        bool IsDeviceConnected { get; }

        bool TransferToDevice(string[] filePaths);
        void ReportBasicTestResult(ActionResponse response);
    }

    public interface IKiesLogger
    {
        void Log(string message);
    }

    public interface ICRMManager
    {
        void AddAction(CRM_Category category, PCMusicAction action);
        void AddAction(CRM_Category category, PCMusicAction action, bool isSucceeded);
        void AddAction(CRM_Category category, PCMusicAction action, string value, bool isSucceeded);
    }

    public interface IEnvironVar
    {
        string Region { get; }
        bool IsDemoMode { get; }
        string DefaultAudioFolder { get; }
    }

    public interface IFileFormatManager
    {
        EMediaType RetrieveFileMediaType(string filePath);
    }

    public interface ICommonDialog
    {
        IOpenFileDialog OpenFileDlg { get; }
    }

    public interface ICoreDBManager
    {
        string MakeArgumentForEqualStatement(string value);
    }

    public interface IStoreManager
    {
        bool IsStoreAvailable(StoreType storeType);
        void SendMessageToStorePlugin(StoreType storeType, object param);
    }

    public interface IPluginTree
    {
        IPlugin CurrentPlugin { get; }

        void GotoPlugin(IPlugin plugin);
        void SelectPlaylist(IPlugin plugin, string playlistName);
    }

    public interface IMainMenu
    {
        void SetMenuCommand(string menu, string subMenu, ICommand command);
        void UnSetMenuCommand(string menu, string subMenu);
    }

    public interface IProgressManager
    {
        void RegisterTask(ITaskProvider task);
        void DeRegisterTask(ITaskProvider task);
    }

    public interface IDRMManagerProvider
    {
        IDRMManager GetDRMManager();
    }
}
