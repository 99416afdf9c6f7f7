/*
 * Serves a playlist to the media player from rows that carry FilePath and AlbumArt columns. Source
 * is a live DataView, a copied DataView snapshot, or an array of DataRowView. Current and Image
 * look up the row at the base CurrentIndex, skip deleted or detached rows, and return its file
 * path or decoded album art. GetDataView and GetIndexOf convert between path, index and row by
 * scanning Source in order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Data;
using System.Windows.Media.Imaging;

using Kies.Interface.Multimedia.MediaPlay;
using Kies.MVVM;
using System.IO;
using Kies.Interface.Util;

namespace Kies.Plugin.MusicManager
{
    public class MusicPlaylistProvider : PlaylistProviderBase
    {
        readonly string FilePathColumn = "FilePath";
        readonly string imageColumn = "AlbumArt";

        public MusicPlaylistProvider(DataView dataView)
        {
            this.Source = dataView;
        }

        public MusicPlaylistProvider(DataView dataView, bool isCopy)
        {
            if (isCopy)
            {
                // With isCopy, ToTable copies the visible rows in their current order into a new
                // table. Later filtering, sorting or edits on the original view then do not change
                // this playlist.
                DataTable table = dataView.ToTable();
                this.Source = table.DefaultView;
            }
            else
            {
                this.Source = dataView;
            }
        }

        public MusicPlaylistProvider(IList list)
        {
            // Every element of the list must be a DataRowView; the rows are copied into a fixed
            // array, so later changes to the list are not reflected.
            var collect = new DataRowView[list.Count];
            list.CopyTo(collect, 0);
            this.Source = collect;
        }

        public DataRowView GetDataView(string path)
        {
            // Returns the first row whose FilePath text equals path exactly, with a case-sensitive
            // comparison, or null if no row matches.
            return this.Source.Cast<DataRowView>().FirstOrDefault(p => p[FilePathColumn].ToString().Equals(path));
        }

        public DataRowView GetDataView(int index)
        {
            try
            {
                // ElementAtOrDefault returns null for an index outside the range, such as -1 or
                // Count; the catch only logs other failures from enumerating Source.
                return this.Source.Cast<DataRowView>().ElementAtOrDefault(index);
            }
            catch (Exception e)
            {
                KiesLogger.Log(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// Returns the position of the first row whose FilePath matches item's FilePath, or -1 for
        /// a null item, a null Source or no match. Rows are compared by path, not by reference, so
        /// a row from a copied table still finds its counterpart.
        /// </summary>
        public int GetIndexOf(DataRowView item)
        {
            if (item == null || this.Source == null)
            {
                return -1;
            }

            int i = 0;
            foreach (DataRowView p in this.Source.Cast<DataRowView>())
            {
                if (p[FilePathColumn].ToString() == item[FilePathColumn].ToString())
                {
                    return i;
                }
                ++i;
            }
            return -1;
        }

        public override string Current
        {
            get
            {
                string file = null;

                DataRowView view = GetDataView(CurrentIndex);
                if (view != null)
                {
                    // A row removed from its table after the provider was built gives null rather
                    // than throwing on the column read.
                    if (view.Row.RowState == DataRowState.Deleted || view.Row.RowState == DataRowState.Detached)
                    {
                        return null;
                    }

                    file = view[FilePathColumn] as string;
                }

                return file;
            }
        }

        public override BitmapImage Image
        {
            get
            {
                BitmapImage returnImage = null;

                DataRowView view = GetDataView(CurrentIndex);
                if (view != null)
                {
                    if (view.Row.RowState == DataRowState.Deleted || view.Row.RowState == DataRowState.Detached)
                    {
                        return null;
                    }

                    // A row without album art bytes yields a null image.
                    byte[] image = view[imageColumn] as byte[];
                    if (image != null)
                    {
                        returnImage = ByteToBitmapImage(image);
                    }
                }

                return returnImage;
            }
        }

        BitmapImage ByteToBitmapImage(byte[] bytes)
        {
            BitmapImage bmp = null;
            try
            {
                // An empty byte array or bytes that fail to decode both give null, so the Image
                // getter never throws on bad album art.
                if (bytes.Length > 0)
                {
                    bmp = new BitmapImage();
                    MemoryStream stream = new MemoryStream(bytes);
                    stream.Write(bytes, 0, bytes.Length);
                    // The stream position goes back to 0 before decoding, because BitmapImage
                    // reads StreamSource from the current position.
                    stream.Position = 0;
                    bmp.BeginInit();
                    bmp.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
                    bmp.StreamSource = stream;
                    bmp.EndInit();
                }
            }
            catch
            {
                return null;
            }

            return bmp;
        }
    }
}
