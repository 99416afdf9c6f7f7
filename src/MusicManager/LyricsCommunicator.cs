/*
 * Runs lyrics requests (add, remove, search and marking) off the caller's thread and reports each
 * outcome through a matching event. Each public Async method starts a new background STA thread
 * and hands it the request object. That thread's method casts the object back to LyricsParameter,
 * calls the lyrics helper taken from the plugin host at construction, and raises the completion
 * event on that same worker thread. A handler that updates UI must therefore marshal back to the
 * UI thread itself.
 */
using System;
using Kies.Interface.Multimedia.Metadata;
using System.Threading;
using Kies.Interface.Framework;

namespace Kies.Plugin.MusicManager
{
    public class LyricsCommunicator
    {
        /// <summary>
        /// All four events fire on the worker thread that ran the request, never on the thread that
        /// called the Async method.
        /// </summary>
        public event Action<LyricsParameter, bool> RequestAddLyricsCompleted;
        public event Action<LyricsParameter, bool> RequestRemoveLyricsCompleted;
        public event Action<LyricsParameter, string> RequestSearchLyricsCompleted;
        public event Action<LyricsParameter, bool> RequestMarkingLyricsCompleted;


        /// <summary>
        /// Captured once in the constructor; every worker method reaches the search and lyrics
        /// services through it.
        /// </summary>
        private ILyricsHelper LyricsHelper { get; set; }

        public LyricsCommunicator(IPluginHost pluginHost)
        {
            LyricsHelper = pluginHost.LyricsHelper;
        }

        public void RequestAddLyricsAsync(LyricsParameter request)
        {
            // A new thread per request, so several requests can run at once and their completion
            // events can arrive in any order.
            System.Threading.Thread thread = new System.Threading.Thread(RequestAddLyricsThread);
            // SetApartmentState must come before Start; calling it after the thread has started
            // throws.
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            // A background thread does not keep the process alive, so a request still running at
            // exit is simply abandoned.
            thread.IsBackground = true;
            thread.Start(request);
        }

        public void RequestRemoveLyricsAsync(LyricsParameter request)
        {
            System.Threading.Thread thread = new System.Threading.Thread(RequestRemoveLyricsThread);
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start(request);
        }

        public void RequestSearchLyricsAsync(LyricsParameter request)
        {
            System.Threading.Thread thread = new System.Threading.Thread(RequestSearchLyricsThread);
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start(request);
        }

        public void RequestMarkingLyricsAsync(LyricsParameter request)
        {
            System.Threading.Thread thread = new System.Threading.Thread(RequestMarkingLyricsThread);
            thread.SetApartmentState(System.Threading.ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start(request);
        }

        private void RequestMarkingLyricsThread(object request)
        {
            // A null request, or an object that is not a LyricsParameter, ends the thread without
            // raising RequestMarkingLyricsCompleted, so a caller waiting on that event hears
            // nothing.
            if (request == null)
            {
                return;
            }
            LyricsParameter lyricsParameter = request as LyricsParameter;
            if (lyricsParameter != null)
            {
                // Takes the MUID from LyricsInfo as well as the track details.
                int errorCode = LyricsHelper.LyricsSearch.Marking(lyricsParameter.Artist, lyricsParameter.Title,
                    lyricsParameter.LyricsInfo.MUID, lyricsParameter.FilePath, lyricsParameter.PlayLength, lyricsParameter.Bitrate);

                // The helper's integer code becomes a flag: 0 gives true, and any other code, such
                // as -1 or 3, gives false.
                RequestMarkingLyricsCompleted(lyricsParameter, errorCode == 0);
            }
        }

        private void RequestSearchLyricsThread(object request)
        {
            if (request == null)
            {
                return;
            }
            LyricsParameter lyricsParameter = request as LyricsParameter;
            if (lyricsParameter != null)
            {
                // Whatever string the search returns, including null or empty, goes to subscribers
                // unchanged; no success flag is derived here.
                string lyricsFileName = LyricsHelper.LyricsSearch.Search(lyricsParameter.Artist, lyricsParameter.Title, lyricsParameter.FilePath);
                RequestSearchLyricsCompleted(lyricsParameter, lyricsFileName);
            }
        }

        private void RequestAddLyricsThread(object request)
        {
            if (request == null)
            {
                return;
            }
            LyricsParameter lyricsParameter = request as LyricsParameter;
            if (lyricsParameter != null)
            {
                // The argument order here is file path, title, artist, which differs from the
                // artist-first order used by Search and Marking.
                bool isSuccess = LyricsHelper.Lyrics.InsertLyrics(lyricsParameter.FilePath, lyricsParameter.Title,
                    lyricsParameter.Artist, lyricsParameter.PlayLength, lyricsParameter.Bitrate);
                RequestAddLyricsCompleted(lyricsParameter, isSuccess);
            }
        }

        private void RequestRemoveLyricsThread(object request)
        {
            if (request == null)
            {
                return;
            }
            LyricsParameter lyricsParameter = request as LyricsParameter;
            if (lyricsParameter != null)
            {
                // Removal needs only the file path; the other fields of the request are still
                // passed to the event.
                bool isSuccess = LyricsHelper.Lyrics.DeleteLyrics(lyricsParameter.FilePath);
                RequestRemoveLyricsCompleted(lyricsParameter, isSuccess);
            }
        }
    }
}
