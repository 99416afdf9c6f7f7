/*
 * Looks up AMG metadata for a set of library rows and writes the chosen results to the media
 * database and, when IsUpdateFile is set, to the files' own tags. In interactive use,
 * InitMusicList builds one MusicFile per row. Selecting a file sends a track lookup, whose reply
 * chains into an album-tracks lookup, and those results become TrackAlbumInfo candidates the user
 * picks from before ConfirmCommand writes them. In auto mode, Start runs a background worker that
 * looks up each row in turn, takes the first album match and calls Update, then waits on the
 * shared AutoResetEvent, which Update or a lookup that found nothing signals. Success, fail and
 * ignore counters are shared by both paths and reported through MusicInfoUpdateCompleted or
 * MusicInfoUpdateAborted, while a separate background loop keeps IsLoading true as long as
 * ShowProgress is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

using AMG.Lasso;

using Kies.Locale.Resources;
using Kies.MVVM;
using Kies.Interface.Multimedia.Metadata;
using Kies.Interface.Framework;
using Kies.Interface.MainUI;
using Kies.Interface.Database;
using Kies.UI.Dialogs;
using Kies.Plugin.MusicManager;

namespace Kies.Plugin.Popup
{
    #region Entire DataSet

    /// <summary>
    /// View model behind the import dialog and the auto update; its success, fail and ignore
    /// counters start at zero only when the instance is constructed.
    /// </summary>
    public class ImportMusicInfoVM : ViewModelBase
    {
        /// <summary>
        /// Raised with total, success, fail and ignored counts, in that order: when the worker
        /// finishes or sees the cancel flag, and when ConfirmCommand finishes its loop.
        /// </summary>
        public event Action<int, int, int, int> MusicInfoUpdateCompleted;

        /// <summary>
        /// Raised from the task provider's Aborted handler with the same four counts as they stand
        /// at the moment of abort.
        /// </summary>
        public event Action<int, int, int, int> MusicInfoUpdateAborted;

        #region Private Field

        /// <summary>
        /// Sends the AMG lookups and raises the completion events handled below; created once in
        /// InitAMGHelper.
        /// </summary>
        private AMGCommunicator _amgHelper;
        /// <summary>
        /// Holds the tag data last read by SaveMetadata; each call assigns it through the out
        /// parameter before using it.
        /// </summary>
        private AudioMetadata _audioMetaData;
        private IMediaDB _mediaDB;
        private IPlugin _plugin;
        private ITaskProvider _taskProvider;
        /// <summary>
        /// Copy of the constructor's rows; the auto worker reads it by index and clears it when it
        /// ends.
        /// </summary>
        private IList _datas;
        /// <summary>
        /// Signalled when the auto worker may move on to the next file; ForeverProgress also waits
        /// on it for its 500 ms pause.
        /// </summary>
        private AutoResetEvent _updateResetEvent;
        /// <summary>
        /// File the auto worker is handling now; callbacks compare their request target with it
        /// before counting an ignore or releasing the worker.
        /// </summary>
        private MusicFile _currentMusicFile;
        /// <summary>
        /// Set by the Aborted handler; checked by the worker loop, Update and the dispatcher
        /// bodies.
        /// </summary>
        private bool _isCancel = false;
        /// <summary>
        /// 1-based position of the selected file, so index 1 is the first file and
        /// MusicFileList[index - 1] is the selected one.
        /// </summary>
        private int _currentMusicFileIndex = 1;
        /// <summary>
        /// Number of rows the worker has started, used for the progress text and percentage.
        /// </summary>
        private int _currentMusicIndex = 0;
        private int _totalMusicCount = 0;
        private int _successCount = 0;
        private int _failCount = 0;
        /// <summary>
        /// Files skipped: no selected track, the placeholder entry left selected, or an auto lookup
        /// that returned nothing.
        /// </summary>
        private int _ignoreCount = 0;
        #endregion

        #region Public Field

        private bool _isLoading;
        private ObservableCollection<MusicFile> _musicFileList;
        private MusicFile _selectedMusicFile;
        /// <summary>
        /// Music DB instance
        /// </summary>
        private IMusicDB MusicDB { get; set; }

        /// <summary>
        /// IAMGWrapper API Helper for intergrated TrackInfo and AlbumInfo
        /// </summary>
        private IAMGWrapHelper AMGWrapHelper { get; set; }
        #endregion

        #region Properties

        /// <summary>
        /// Automatically unsigned data sets in the background the update
        /// </summary>
        public bool IsAutoUpdate { get; set; }

        /// <summary>
        ///  Set to ID3 tag to update the actual file
        /// </summary>
        public bool IsUpdateFile { get; set; }

        /// <summary>
        /// Changing the index also notifies both button flags, because their getters are computed
        /// from it.
        /// </summary>
        public int CurrentMusicFileIndex
        {
            get { return _currentMusicFileIndex; }
            set
            {
                _currentMusicFileIndex = value;
                OnPropertyChanged("CurrentMusicFileIndex");
                OnPropertyChanged("IsEnableNextBtn");
                OnPropertyChanged("IsEnablePrevBtn");
            }
        }

        /// <summary>
        /// Reads the backing field directly, so it is valid only after MusicFileList has been
        /// created; InitMusicList raises its change notification after filling the list.
        /// </summary>
        public int TotalMusicFileCount
        {
            get { return _musicFileList.Count; }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }

        /// <summary>
        /// While true, the ForeverProgress loop keeps IsLoading set; lookup callbacks clear it to
        /// end the loop.
        /// </summary>
        private bool ShowProgress;
        private Thread InitMusicThread;

        /// <summary>
        /// Created lazily on first read, so InitMusicList can add to it without prior setup.
        /// </summary>
        public ObservableCollection<MusicFile> MusicFileList
        {
            get
            {
                if (_musicFileList == null)
                {
                    _musicFileList = new ObservableCollection<MusicFile>();
                }
                return _musicFileList;
            }
            set
            {
                _musicFileList = value;
                OnPropertyChanged("MusicFileList");
            }
        }

        public MusicFile SelectedMusicFile
        {
            get
            {
                return _selectedMusicFile;
            }
            set
            {
                _selectedMusicFile = value;
                // Choosing a file that has no candidates yet starts its lookup; RequestTrackInfo's
                // IsRequested flag stops a second request while the first reply is still pending.
                if (_selectedMusicFile.TrackList.Count == 0)
                    RequestTrackInfo();
                OnPropertyChanged("SelectedMusicFile");
            }
        }

        private bool _IsEnableNextBtn;

        public bool IsEnableNextBtn
        {
            get
            {
                // Computed from the 1-based index: with 3 files, index 3 gives false and index 2
                // gives true.
                if (MusicFileList.Count > CurrentMusicFileIndex)
                    return true;
                else
                    return false;
            }
            set
            {
                _IsEnableNextBtn = value;
                OnPropertyChanged("IsEnableNextBtn");
            }
        }

        private bool _IsEnablePrevBtn;

        public bool IsEnablePrevBtn
        {
            get
            {
                // Disabled on the first file, where the index is 1.
                if (CurrentMusicFileIndex <= 1)
                    return false;
                else
                    return true;
            }
            set
            {
                _IsEnablePrevBtn = value;
                OnPropertyChanged("IsEnablePrevBtn");
            }
        }
        #endregion
        #region Task
        
        /// <summary>
        /// Auto-update worker started by Start and aborted by the Aborted handler.
        /// </summary>
        private Thread updateThread;
        #endregion

        #region Constructor
        /// <summary>
        /// Expects the rows as DataRowView items; any other item type makes the cast in the foreach
        /// throw. With a null or empty list it returns before setting any field, leaving _datas and
        /// _amgHelper null.
        /// </summary>
        public ImportMusicInfoVM(IList datas, IPlugin plugin, IMediaDB mediaDB)
        {
            if (datas == null || datas.Count == 0) return;

            _mediaDB = mediaDB;

            // Copying means the worker's Clear at the end empties only this list and not the
            // caller's.
            _datas = new List<object>();
            foreach (DataRowView drv in datas)
            {
                _datas.Add(drv);
            }
            _plugin = plugin;

            MusicDB = plugin.PluginHost.MusicDB;
            AMGWrapHelper = plugin.PluginHost.MetadataManager.AMGWrapHelper;
            InitAMGHelper();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// 음악 리스트를 초기화합니다.
        /// </summary>
        private void InitMusicList(IList datas)
        {
            IsLoading = true;
            foreach (DataRowView drv in datas)
            {
                MusicFile musicFile = new MusicFile(drv);
                MusicFileList.Add(musicFile);
                _amgHelper.RequestTrackInfoAsync(new AMGRequestParam(musicFile,drv["TrackID"].ToString(),null,null,drv["FilePath"].ToString()));
            }
            OnPropertyChanged("TotalMusicFileCount");
            SelectedMusicFile = MusicFileList[0];
            IsLoading = false;
        }

        /// <summary>
        /// AMG 정보를 요청하는 Command를 초기화합니다.
        /// </summary>
        private void InitAMGHelper()
        {
            // The four completion events are wired here in the constructor, before InitMusicList
            // or Start can send a request.
            _amgHelper = new AMGCommunicator(_plugin.PluginHost);
            _amgHelper.RequestAlbumTracksInfoListCompleted += new Action<AMGRequestParam, IList<AlbumTracks>>(_amgHelper_RequestAlbumTracksInfoListCompleted);
            _amgHelper.RequestTrackInfoCompleted += new Action<AMGRequestParam, IAMGTrackInfo>(_amgHelper_RequestTrackInfoCompleted);
            _amgHelper.RequestArtworkImageCompleted += new Action<AMGRequestParam, byte[]>(_amgHelper_RequestArtworkImageCompleted);
            _amgHelper.RequestPerformerInfoCompleted += new Action<AMGRequestParam, IAMGPerformerInfo>(_amgHelper_RequestPerformerInfoCompleted);
        }
        
        private void _amgHelper_RequestPerformerInfoCompleted(AMGRequestParam amgRequestParam, IAMGPerformerInfo performer)
        {
        }

        /// <summary>
        /// Stores a downloaded cover on the candidate it was requested for; in auto mode this is
        /// also the step that writes the file.
        /// </summary>
        private void _amgHelper_RequestArtworkImageCompleted(AMGRequestParam amgRequestParam, byte[] albumArt)
        {
            // In auto mode a missing image still lets the file update without its cover.
            if (albumArt == null && !IsAutoUpdate)
            {
                return;
            }

            // The cover is set inside _plugin.Dispatcher.Invoke, which runs the body through the
            // plugin's dispatcher and waits for it, so the Update below also runs there.
            _plugin.Dispatcher.Invoke(new Action(() =>
            {
                // Artwork requests carry the TrackAlbumInfo as TargetItem, set where they are sent
                // in the album-tracks handler.
                TrackAlbumInfo trackAlbumInfo = amgRequestParam.TargetItem as TrackAlbumInfo;
                if (trackAlbumInfo != null)
                {
                    trackAlbumInfo.AlbumArt = albumArt;
                    // In auto mode the artwork is the last step for a file that has an image URI.
                    // Update is called here rather than from the album-tracks handler, so the
                    // cover is in place before the row is written. A reply for a file the worker
                    // has already left is not applied.
                    if (IsAutoUpdate && _currentMusicFile.SelectedTrack == trackAlbumInfo)
                    {
                        if (_isCancel) return;
                        Update(_currentMusicFile);
                    }
                }
            }));
        }

        /// <summary>
        /// First reply in the lookup chain: a found track leads to the album-tracks request for the
        /// same file.
        /// </summary>
        private void _amgHelper_RequestTrackInfoCompleted(AMGRequestParam amgRequestParam, IAMGTrackInfo track)
        {
            // A failed lookup stops the spinner. In auto mode the file counts as ignored and the
            // worker moves on.
            if (track == null)
            {
                ShowProgress = false;
                // Only a reply for the worker's current file releases it; a late reply for an
                // earlier file is dropped so it cannot release the wait meant for a later one.
                if (IsAutoUpdate && amgRequestParam.TargetItem == _currentMusicFile)
                {
                    _ignoreCount++;
                    _updateResetEvent.Set();
                }
                return;
            }

            // The MusicFile target and the file path carry over, so the album-tracks reply can
            // tell which file it belongs to.
            _amgHelper.RequestAlbumTracksInfoListAsync(new AMGRequestParam(amgRequestParam.TargetItem, track.Id, null, amgRequestParam.FilePath));

            if (track.Performers.Count == 0) return;

            // Only the first performer is looked up.
            _amgHelper.RequestPerformerInfoAsync(new AMGRequestParam(null, null, null, track.Performers[0].Id, amgRequestParam.FilePath));
        }

        /// <summary>
        /// Turns album matches into candidates. Interactive mode keeps every match for the user to
        /// choose from; auto mode takes the first match and moves on to the artwork or to writing.
        /// </summary>
        private void _amgHelper_RequestAlbumTracksInfoListCompleted(AMGRequestParam amgRequestParam, IList<AlbumTracks> albumTracksList)
        {
            // A failed album lookup is handled the same way as a failed track lookup.
            if (albumTracksList == null)
            {
                ShowProgress = false;
                if (IsAutoUpdate && amgRequestParam.TargetItem == _currentMusicFile)
                {
                    _ignoreCount++;
                    _updateResetEvent.Set();
                }
                return;
            }
            // The direct cast relies on every track-info request in this class using a MusicFile
            // as target, which carries into this reply.
            MusicFile musicFile = (MusicFile)amgRequestParam.TargetItem;
            _plugin.Dispatcher.Invoke(new Action(() =>
            {
                if (IsAutoUpdate == false)
                {
                    // Each match becomes a candidate and, if it has a cover URI, starts its own
                    // artwork request; those replies arrive later and fill AlbumArt.
                    foreach (AlbumTracks albumTracks in albumTracksList)
                    {
                        TrackAlbumInfo track = new TrackAlbumInfo(albumTracks);
                        musicFile.TrackList.Add(track);
                        if (!String.IsNullOrEmpty(track.ImageURI))
                        {
                            _amgHelper.RequestArtworkImageAsync(new AMGRequestParam(track, null, track.ImageURI, null));
                        }
                    }
                    // Example: two matches give three entries, the first checked and selected,
                    // followed by the unchecked placeholder that lets the user keep no match.
                    if (musicFile.TrackList.Count > 0)
                    {
                        musicFile.TrackList[0].IsChecked = true;
                        if (musicFile.TrackList.Count > 0)
                        {
                            musicFile.SelectedTrack = musicFile.TrackList[0];
                        }
                        // The placeholder has IsTrack false, so ConfirmCommand counts a file left
                        // on it as ignored.
                        musicFile.TrackList.Add(new TrackAlbumInfo(false));
                    }
                }
                else
                {
                    if (_isCancel || albumTracksList == null) return;
                    if (albumTracksList.Count > 0)
                    {
                        // Only the first match is used; further matches are not added.
                        TrackAlbumInfo track = new TrackAlbumInfo(albumTracksList[0]);
                        musicFile.TrackList.Add(track);
                        musicFile.SelectedTrack = track;
                        // With a cover URI, writing waits for the artwork reply, which calls
                        // Update; without one the file is written now.
                        if (!String.IsNullOrEmpty(track.ImageURI))
                        {
                            _amgHelper.RequestArtworkImageAsync(new AMGRequestParam(track, null, track.ImageURI, null));
                        }
                        else
                        {
                            Update(musicFile);
                        }
                    }
                    else if (musicFile == _currentMusicFile)
                    {
                        _ignoreCount++;
                        _updateResetEvent.Set();
                    }
                }
                // Clearing the flag ends the ForeverProgress loop on its next pass.
                ShowProgress = false;
            }));
        }

        private void Stop()
        {
            _taskProvider.Abort();
            _plugin.PluginHost.ProgressManager.DeRegisterTask(_taskProvider);
        }
        #endregion

        #region Move item

        /// <summary>
        /// On the last file the index stays put and the same file is selected again; selecting a
        /// file starts its lookup if it has no candidates.
        /// </summary>
        public void MoveNextItem()
        {
            if (MusicFileList.Count > CurrentMusicFileIndex)
                CurrentMusicFileIndex++;
            // The 1-based index maps to list position index - 1; with the index at 2 this selects
            // MusicFileList[1].
            SelectedMusicFile = MusicFileList[CurrentMusicFileIndex-1];
        }

        /// <summary>
        /// Mirrors MoveNextItem; on the first file the index stays at 1.
        /// </summary>
        public void MovePrevItem()
        {
            if (CurrentMusicFileIndex > 1)
                CurrentMusicFileIndex--;

            SelectedMusicFile = MusicFileList[CurrentMusicFileIndex-1];
        }
        #endregion
        #region private field

        /// <summary>
        /// Copies the selected candidate's fields into the file's DataRowView, then commits through
        /// _mediaDB.UpdateTable and returns its result. SelectedTrack must be set before the call.
        /// </summary>
        private bool UpdateDB(MusicFile musicFile)
        {
            musicFile.MusicData["Title"] = musicFile.SelectedTrack.TrackTitle;
            musicFile.MusicData["AlbumArt"] = musicFile.SelectedTrack.AlbumArt;
            musicFile.MusicData["Artist"] = musicFile.SelectedTrack.TrackArtist;
            musicFile.MusicData["AlbumArtist"] = musicFile.SelectedTrack.AlbumArtist;
            musicFile.MusicData["Album"] = musicFile.SelectedTrack.AlbumTitle;
            // TrackNo and DiscNo are written only when they parse as integers; an empty DiscNo, as
            // Initialize gives for a disc number of 0, leaves the column as it was.
            int trackNo = 0;
            if (Int32.TryParse(musicFile.SelectedTrack.TrackNo, out trackNo))
                musicFile.MusicData["TrackNo"] = trackNo;
            int discNo = 0;
            if (Int32.TryParse(musicFile.SelectedTrack.DiscNo, out discNo))
                musicFile.MusicData["DiscNo"] = discNo;
            musicFile.MusicData["Genre"] = _plugin.PluginHost.MetadataManager.GenreManager.ConvertAMGToQuavilorGenre(musicFile.SelectedTrack.Genre, "");
            musicFile.MusicData["AlbumID"] = musicFile.SelectedTrack.AlbumID;
            musicFile.MusicData["TrackID"] = musicFile.SelectedTrack.TrackID;
            // Only the parsed year is stored, as an integer; a date that does not parse leaves
            // DateReleased unchanged.
            if (!String.IsNullOrEmpty(musicFile.SelectedTrack.DateOfIssue))
            {
                DateTime release;
                if (DateTime.TryParse(musicFile.SelectedTrack.DateOfIssue,out release))
                    musicFile.MusicData["DateReleased"]=release.Year;
            }
            return _mediaDB.UpdateTable();
        }

        /// <summary>
        /// Writes the selected candidate into the file's own tags. Returns false when the file's
        /// metadata cannot be read, no candidate is selected, or any step throws; otherwise returns
        /// SetMetadata's result.
        /// </summary>
        private bool SaveMetadata(MusicFile musicFile)
        {
            if (musicFile == null) return false;
            // The current tags are read first, so fields not set below keep the values read from
            // the file.
            bool isEnableMetadata = _plugin.PluginHost.MetadataManager.GetAudioMetadata(musicFile.FilePath, out _audioMetaData);

            if (_audioMetaData == null || !isEnableMetadata) return false;
            
            if (musicFile.SelectedTrack == null) return false;

            try
            {
                _audioMetaData.Title = musicFile.SelectedTrack.TrackTitle;
                _audioMetaData.Album = musicFile.SelectedTrack.AlbumTitle;
                _audioMetaData.Artist = musicFile.SelectedTrack.TrackArtist;
                _audioMetaData.AlbumArtist = musicFile.SelectedTrack.AlbumArtist;
                _audioMetaData.Genre = _plugin.PluginHost.MetadataManager.GenreManager.ConvertAMGToQuavilorGenre(musicFile.SelectedTrack.Genre,"");
                // int.Parse throws on a TrackNo that is empty or not a number, and a null TrackNo
                // throws on ToString; the catch below logs either case and the method returns
                // false.
                _audioMetaData.TrackNo = int.Parse(musicFile.SelectedTrack.TrackNo.ToString());

                if (!String.IsNullOrEmpty(musicFile.SelectedTrack.DateOfIssue))
                {
                    DateTime release;
                    // Only the year goes into the file; DiscNo and the album art are not written
                    // to the tags here.
                    if (DateTime.TryParse(musicFile.SelectedTrack.DateOfIssue, out release))
                        _audioMetaData.Year = release.Year;
                }
                return _plugin.PluginHost.MetadataManager.SetMetadata(musicFile.FilePath, _audioMetaData);
            }
            catch (Exception e)
            {
                _plugin.PluginHost.KiesLogger.Log(e.ToString());
            }
            return false;
        }

        /// <summary>
        /// Final step for one auto-mode file: writes it, records the outcome in the progress title
        /// and counters, then signals the worker to go on.
        /// </summary>
        private void Update(MusicFile musicFile)
        {
            // After cancel nothing is written and the event is not set; the Aborted handler that
            // sets the flag also aborts the worker thread.
            if (_isCancel) return;
            bool isSuccess = UpdateMusicInfo(musicFile);
            if (isSuccess)
            {
                _taskProvider.Title = String.Format(Res.MSG_UpdateMusicInfo, musicFile.FileName);
                _successCount++;
            }
            else
            {
                _taskProvider.Title = String.Format(Res.MSG_FailUpdateMusicInfo, musicFile.FileName);
                _failCount++;
            }
            _updateResetEvent.Set();
        }

        /// <summary>
        /// With IsUpdateFile set, a failed tag write returns false before the database row is
        /// touched; otherwise only the database is updated.
        /// </summary>
        private bool UpdateMusicInfo(MusicFile musicFile)
        {
            if (IsUpdateFile)
            {
                bool success = SaveMetadata(musicFile);
                if (!success) return false;
            }
            return UpdateDB(musicFile);
        }
        #endregion
        #region Public Method
        /// <summary>
        /// Creates the progress-bar task for an auto run and registers it with its abort button
        /// shown; the Completed and Aborted handlers below both deregister it.
        /// </summary>
        private void InitTaskProvider()
        {
            _taskProvider = new TaskProvider();
            _taskProvider.Aborted+= new Action<ITaskProvider>(_taskProvider_Aborted);
            _taskProvider.Completed+= new Action<ITaskProvider>(_taskProvider_Completed);
            _taskProvider.IsShowAbortButton = true;
            _plugin.PluginHost.ProgressManager.RegisterTask(_taskProvider);
        }

        /// <summary>
        /// Sets the final title once the task finishes and removes it from the progress manager.
        /// </summary>
        private void _taskProvider_Completed(ITaskProvider obj)
        {
            _taskProvider.Title = Res.MSG_CompleteUpdateMusicInfo;
            _plugin.PluginHost.ProgressManager.DeRegisterTask(_taskProvider);
        }
        
        /// <summary>
        /// Sets the flag first so callbacks still queued on the dispatcher stop writing, then
        /// aborts the worker and reports the counts so far.
        /// </summary>
        private void _taskProvider_Aborted(ITaskProvider obj)
        {
            _isCancel = true;
            updateThread.Abort();

            MusicInfoUpdateAborted(_totalMusicCount, _successCount, _failCount, _ignoreCount);
            _taskProvider.Title = Res.MSG_CancelUpdateMusicInfo;
            _plugin.PluginHost.ProgressManager.DeRegisterTask(_taskProvider);
        }
        
        /// <summary>
        /// 음악 리스트를 초기화합니다.
        /// </summary>
        public void InitMusicList()
        {
            // Starts the spinner loop; the first lookup reply clears ShowProgress to stop it.
            ShowProgress = true;
            ProgressThread();
            foreach (DataRowView drv in _datas)
            {
                MusicFile musicFile = new MusicFile(drv);
                MusicFileList.Add(musicFile);
            }
            OnPropertyChanged("TotalMusicFileCount");
            SelectedMusicFile = MusicFileList[0];
        }

        /// <summary>
        /// Sends the track lookup for the selected file once; IsRequested stays true afterwards, so
        /// a file whose lookup failed is not asked again on later visits.
        /// </summary>
        private void RequestTrackInfo()
        {
            if (SelectedMusicFile.IsRequested)
                return;
            SelectedMusicFile.IsRequested = true;
            _amgHelper.RequestTrackInfoAsync(new AMGRequestParam(SelectedMusicFile, SelectedMusicFile.MusicData["TrackID"].ToString(), null, null, SelectedMusicFile.MusicData["FilePath"].ToString()));
            Console.WriteLine("Request : {0}", SelectedMusicFile.MusicData["FilePath"].ToString());
            ShowProgress = true;
            ProgressThread();
        }


        /// <summary>
        /// Spinner loop run on its own background thread: it sets IsLoading again every 500 ms
        /// until ShowProgress is cleared, then clears IsLoading.
        /// </summary>
        private void ForeverProgress()
        {
            while (ShowProgress)
            {
                IsLoading = true;
                // Created here when the loop runs before Start has made the event, so WaitOne has
                // something to wait on.
                if (_updateResetEvent == null)
                {
                    _updateResetEvent = new AutoResetEvent(false);
                }
                // The timed wait serves as the pause; it returns early if the event is set.
                _updateResetEvent.WaitOne(500);
            }
            IsLoading = false;
            ShowProgress = false;
        }


        /// <summary>
        /// Each call starts a new background thread, so an open spinner does not keep the process
        /// alive; the field keeps only the latest thread.
        /// </summary>
        private void ProgressThread()
        {
            InitMusicThread = null;
            InitMusicThread = new System.Threading.Thread(ForeverProgress);
            InitMusicThread.IsBackground = true;
            InitMusicThread.Start();
        }
        /// <summary>
        /// Start to update music info
        /// </summary>
        public void Start()
        {
            InitTaskProvider();
            _isCancel = false; 
            
            if (_updateResetEvent == null)
            {
                _updateResetEvent = new AutoResetEvent(false);
            }
            // A fresh unsignalled event for each run, so no leftover signal can release the first
            // wait early.
            _updateResetEvent = new AutoResetEvent(false);

            updateThread = new Thread(new ThreadStart(UpdateMusicInfoThread));
            updateThread.IsBackground = true;
            updateThread.Start();
        }

        /// <summary>
        /// Processes rows from last to first, one at a time: each iteration sends a lookup and
        /// blocks until the callbacks signal or 30 seconds pass, so a reply that never comes does
        /// not stall the run.
        /// </summary>
        private void UpdateMusicInfoThread()
        {
            _totalMusicCount = _datas.Count;
            for(int index = _totalMusicCount -1 ; index > -1; index--)
            {
                DataRowView drv = _datas[index] as DataRowView;
                // Cancel is checked between files; the loop then clears the rows and reports
                // through MusicInfoUpdateCompleted, not the Aborted event.
                if (_isCancel)
                {
                    _datas.Clear();
                    MusicInfoUpdateCompleted(_totalMusicCount, _successCount, _failCount, _ignoreCount);
                    return;
                }
                _currentMusicIndex++;
                MusicFile musicFile = new MusicFile(drv);
                // The callbacks compare their reply with this field, so a reply that comes after
                // the wait below timed out is not applied to a later file.
                _currentMusicFile = musicFile;
                _taskProvider.Title = String.Format(Res.MSG_ProcessUpdateMusicInf, musicFile.FileName, _currentMusicIndex, _totalMusicCount);
                // Example: at the third of 8 rows, Current is 300 / 8 = 37 after integer division.
                _taskProvider.Current = (_currentMusicIndex * 100) / _totalMusicCount;
                string trackID = drv["TrackID"].ToString();
                string albumID = drv["AlbumID"].ToString();
                string performerID = drv["PerformerID"].ToString();
                // The request carries the file as its target, so each callback can match its reply
                // with _currentMusicFile.
                _amgHelper.RequestTrackInfoAsync(new AMGRequestParam(musicFile, trackID, albumID, null, musicFile.FilePath));
                // Waits up to 30 seconds per file for Update, or for a lookup that found nothing,
                // to signal the event.
                _updateResetEvent.WaitOne(30000);
            }
            // Ends the progress task before the rows are cleared and the totals reported.
            _taskProvider.Complete();
            _datas.Clear();
            MusicInfoUpdateCompleted(_totalMusicCount, _successCount, _failCount, _ignoreCount);
        }
        #endregion
        #region Command

        private RelayCommand _ConfirmCommand;
        public ICommand ConfirmCommand
        {
            get
            {
                if (_ConfirmCommand == null)
                {
                    _ConfirmCommand = new RelayCommand(
                        (sender) => { ConfirmCommand_Execute(sender); },
                        (canexecute) => { return true; }
                    );
                }
                return _ConfirmCommand;
            }
        }

        /// <summary>
        /// Writes every file's chosen candidate in one pass on the calling thread, then closes the
        /// dialog; an exception stops the loop and is shown in a message box, and the files handled
        /// before it stay written.
        /// </summary>
        public void ConfirmCommand_Execute(object sender)
        {
            try
            {
                bool success = false;
                _totalMusicCount = MusicFileList.Count;
                foreach(MusicFile musicFile in MusicFileList)
                {
                    // Files with no selection, or left on the placeholder entry, count as ignored
                    // and are not written.
                    if (musicFile.SelectedTrack == null)
                    {
                        _ignoreCount++;
                    }
                    else if(!musicFile.SelectedTrack.IsTrack)
                    {
                        _ignoreCount++;
                    }
                    else
                    {
                        // A failed tag write counts as a failure and skips the database write for
                        // that file.
                        if (IsUpdateFile)
                        {
                            bool result = SaveMetadata(musicFile);
                            if (!result)
                            {
                                _failCount++;
                                continue;
                            }
                        }
                        success = UpdateDB(musicFile);
                        // The rich-info XML for the first album track and for the album is stored
                        // after the row update, whether or not UpdateDB succeeded.
                        if (musicFile.SelectedTrack.AlbumTracksInfo.Tracks.Count > 0)
                            MusicDB.AddRichInfoXMLInfo(musicFile.SelectedTrack.TrackID, AMGWrapHelper.ConvertTrackInfoToXml(musicFile.SelectedTrack.AlbumTracksInfo.Tracks[0].Track));
                        MusicDB.AddRichInfoXMLInfo(musicFile.SelectedTrack.AlbumID, AMGWrapHelper.ConvertAlbumInfoToXml(musicFile.SelectedTrack.AlbumTracksInfo.Album, true, false));

                        if (success) 
                            _successCount++;
                        else
                            _failCount++;
                    }
                }
                if (IsAutoUpdate == false)
                {
                    // Closes the dialog passed as the command parameter, setting DialogResult to
                    // true first.
                    ImportMusicInfo window = sender as ImportMusicInfo;
                    window.DialogResult = true;
                    window.Close();
                }
                MusicInfoUpdateCompleted(_totalMusicCount, _successCount, _failCount, _ignoreCount);
            }
            catch (Exception e)
            {
                KiesMessageBox.Show(e.Message);
            }
        }

        private RelayCommand _CancelCommand;
        public ICommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    _CancelCommand = new RelayCommand(
                        (sender) => { CancelCommand_Execute(sender); },
                        (canexecute) => { return true; }
                    );
                }
                return _CancelCommand;
            }
        }

        /// <summary>
        /// Aborts a running auto update if Start has created a task, and closes the dialog when the
        /// parameter is that window.
        /// </summary>
        public void CancelCommand_Execute(object sender)
        {
            if (_taskProvider != null)
                _taskProvider.Abort();
            ImportMusicInfo window = sender as ImportMusicInfo;
            if (window != null)
                window.Close();
        }
        private RelayCommand _MoveNextCommand;
        public ICommand MoveNextCommand
        {
            get
            {
                if (_MoveNextCommand == null)
                {
                    _MoveNextCommand = new RelayCommand(
                        (sender) => { MoveNextCommand_Execute(sender); },
                        (canexecute) => { return true; }
                    );
                }
                return _MoveNextCommand;
            }
        }

        public void MoveNextCommand_Execute(object sender)
        {
            MoveNextItem();
        }

        private RelayCommand _MovePrevCommand;
        public ICommand MovePrevCommand
        {
            get
            {
                if (_MovePrevCommand == null)
                {
                    _MovePrevCommand = new RelayCommand(
                        (sender) => { MovePrevCommand_Execute(sender); },
                        (canexecute) => { return true; }
                    );
                }
                return _MovePrevCommand;
            }
        }

        public void MovePrevCommand_Execute(object sender)
        {
            MovePrevItem();
        }

        #endregion
    }
    #endregion
    #region Binding DataSet

    /// <summary>
    /// One library row under review: wraps its DataRowView, takes FilePath and FileName from the
    /// FilePath column, and holds the candidate matches and the chosen one.
    /// </summary>
    public class MusicFile : ViewModelBase
    {
        #region Private field
        private string _filePath;
        private DataRowView _musicData;
        private TrackAlbumInfo _selectedTrack;
        private int _selectedIndex;
        private ObservableCollection<TrackAlbumInfo> _trackList;
        #endregion
        #region property
        public string FileName { get; set; }
        public string FilePath { get { return _filePath; } set { _filePath = value; } }
        public DataRowView MusicData { get { return _musicData; } set { _musicData = value; } }
        public TrackAlbumInfo SelectedTrack 
        { 
            get 
            {
                return _selectedTrack; 
            }
            set 
            {
                // Null is ignored, so a selection can be changed but not cleared.
                if (value == null)
                    return;
                _selectedTrack = value;
                Console.WriteLine("TrackID : {0},AlbumID:{1}",_selectedTrack.TrackID,SelectedTrack.AlbumID);
                // Keeps SelectedIndex in step for the bound list; IndexOf gives -1 for a candidate
                // that is not in TrackList.
                SelectedIndex = TrackList.IndexOf(value);
                OnPropertyChanged("SelectedTrack"); 
            }
        }
        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set { _selectedIndex = value;
            OnPropertyChanged("SelectedIndex");}
        }
        /// <summary>
        /// Set once the file's track lookup has been sent; see RequestTrackInfo.
        /// </summary>
        public bool IsRequested { get; set; }

        public ObservableCollection<TrackAlbumInfo> TrackList
        {
            get 
            {
                if (_trackList == null)
                {
                    _trackList = new ObservableCollection<TrackAlbumInfo> ();
                }
                return _trackList;
            }
            set 
            { 
                _trackList = value;
                OnPropertyChanged("TrackList");
            }
        }
        #endregion
        public MusicFile(DataRowView musicData)
        {
            MusicData = musicData;
            FilePath = musicData["FilePath"].ToString();
            // FileName is the last segment of the path, so a path ending in song.mp3 gives
            // song.mp3.
            FileName = new System.IO.FileInfo(FilePath).Name;
        }
    }
    #endregion

    /// <summary>
    /// One candidate match shown for a file: either a real album track built from an AlbumTracks
    /// result, or the placeholder entry meaning no match.
    /// </summary>
    public class TrackAlbumInfo : ViewModelBase
    {
        #region Private field

        private bool _isTrack;
        private bool _isChecked;
        private bool _isLoading;
        private byte[] _albumArt;
        private BitmapImage _image;
        private string _trackTitle;
        private string _albumTitle;
        private string _trackArtist;
        private string _albumArtist;
        private string _trackNo;
        private string _discNo;
        private string _dateOfIssue;
        private string _genre;

        #endregion

        #region Public Field

        public AlbumTracks AlbumTracksInfo { get; set; }
        /// <summary>
        /// True only for candidates built from AlbumTracks; the placeholder leaves it false.
        /// </summary>
        public bool IsTrack { get { return _isTrack; } set { _isTrack = value; } }
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }
        /// <summary>
        /// True while a cover image is still expected; cleared when Image is set or when the match
        /// has no image URI.
        /// </summary>
        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                _isLoading = value;
                OnPropertyChanged("IsLoading");
            }
        }
        public string ImageURI { get; set; }
        public byte[] AlbumArt
        {
            get { return _albumArt; }
            set
            {
                _albumArt = value;
                OnPropertyChanged("AlbumArt");
            }
        }
        public BitmapImage Image
        {
            get { return _image; }
            set
            {
                _image = value;
                IsLoading = false;
                OnPropertyChanged("Image");
            }
        }
        public string TrackTitle
        {
            get { return _trackTitle; }
            set
            {
                _trackTitle = value;
                OnPropertyChanged("TrackTitle");
            }
        }
        public string AlbumTitle
        {
            get { return _albumTitle; }
            set
            {
                _albumTitle = value;
                OnPropertyChanged("AlbumTitle");
            }
        }
        public string TrackArtist
        {
            get { return _trackArtist; }
            set
            {
                _trackArtist = value;
                OnPropertyChanged("TrackArtist");
            }
        }
        public string AlbumArtist
        {
            get { return _albumArtist; }
            set
            {
                _albumArtist = value;
                OnPropertyChanged("AlbumArtist");
            }
        }
        public string TrackNo
        {
            get { return _trackNo; }
            set
            {
                _trackNo = value;
                OnPropertyChanged("TrackNo");
            }
        }
        public string DiscNo
        {
            get { return _discNo; }
            set
            {
                _discNo = value;
                OnPropertyChanged("DiscNo");
            }
        }
        public string DateOfIssue
        {
            get { return _dateOfIssue; }
            set
            {
                _dateOfIssue = value;
                OnPropertyChanged("DateOfIssue");
            }
        }
        public string Genre
        {
            get { return _genre; }
            set
            {
                _genre = value;
                OnPropertyChanged("Genre");
            }
        }

        public string AlbumID { get; set; }

        public string TrackID { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Placeholder constructor: empty TrackNo and the localized not-assigned title, with
        /// IsTrack left false.
        /// </summary>
        public TrackAlbumInfo(bool isChecked)
        {
            TrackNo = string.Empty;
            IsChecked = isChecked;
            TrackTitle = Res.MNU_NotAssignedSearchResult;
        }

        public TrackAlbumInfo(AlbumTracks albumTracks)
        {
            IsTrack = true;
            Initialize(albumTracks);
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Takes title, numbers and track ID from the first track of the result, and the
        /// album-level fields from Album.
        /// </summary>
        private void Initialize(AlbumTracks albumTracks)
        {
            AlbumTracksInfo = albumTracks;
            IsLoading = true;
            int trackNumber = 0;
            if (albumTracks.Tracks.Count > 0)
            {
                TrackTitle = albumTracks.Tracks[0].Track.Name;
                TrackNo = albumTracks.Tracks[0].TrackNumber.ToString();
                // A disc number of 0 or below becomes an empty string.
                DiscNo = albumTracks.Tracks[0].DiscNumber > 0 ? albumTracks.Tracks[0].DiscNumber.ToString() : string.Empty;
                trackNumber = albumTracks.Tracks[0].TrackNumber;
                TrackID = albumTracks.Tracks[0].Track.Id;
            }
            // The track artist is read from disc 0 at position trackNumber - 1, only when that
            // position exists: a track number of 3 needs at least 3 tracks on disc 0 and reads
            // index 2. Otherwise TrackArtist stays null.
            if (albumTracks.Album.Discs.Count > 0 && albumTracks.Album.Discs[0].Tracks.Count > 0 && trackNumber > 0 && albumTracks.Album.Discs[0].Tracks.Count > trackNumber - 1)
            {
                if (albumTracks.Album.Discs[0].Tracks[trackNumber - 1].Performers.Count > 0)
                {
                    TrackArtist = albumTracks.Album.Discs[0].Tracks[trackNumber - 1].Performers[0].Name;
                }
            }
            AlbumTitle = albumTracks.Album.Title;
            AlbumArtist = albumTracks.Album.Artist.Name;
            DateOfIssue = albumTracks.Album.Date;
            Genre = albumTracks.Album.Genre.Description;
            // IsLoading stays true only when there is an image URI to fetch.
            if (!string.IsNullOrEmpty(albumTracks.Album.ImageUri))
            {
                ImageURI = albumTracks.Album.ImageUri;
            }
            else
            {
                IsLoading = false;
            }
            AlbumID = albumTracks.Album.Id;
        }
        #endregion
    }
}
