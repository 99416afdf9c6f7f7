/*
 * Typed per-user settings of the music views, stored by ApplicationSettingsBase under each
 * property's own name, with one shared instance reached through Default. Each getter casts the
 * stored value to the property's type.
 */
using System.Collections;
using System.Configuration;

namespace Kies.Plugin.MusicManager.Properties
{
    internal sealed partial class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the instance so that reads and writes from several threads are
        /// serialized.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Stored as a plain number, and 0 when the user has never set it.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int MusicListViewType
        {
            get { return (int)this["MusicListViewType"]; }
            set { this["MusicListViewType"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public int MusicThumbnailType
        {
            get { return (int)this["MusicThumbnailType"]; }
            set { this["MusicThumbnailType"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MusicThumbnailSortKind
        {
            get { return (bool)this["MusicThumbnailSortKind"]; }
            set { this["MusicThumbnailSortKind"] = value; }
        }

        /// <summary>
        /// The album, artist and genre thumbnail sizes each default to 178.5, and each is read and
        /// written on its own.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("178.5")]
        public double MusicAlbumThumbnailSize
        {
            get { return (double)this["MusicAlbumThumbnailSize"]; }
            set { this["MusicAlbumThumbnailSize"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("178.5")]
        public double MusicAristThumbnailSize
        {
            get { return (double)this["MusicAristThumbnailSize"]; }
            set { this["MusicAristThumbnailSize"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("178.5")]
        public double MusicGanreThumbnailSize
        {
            get { return (double)this["MusicGanreThumbnailSize"]; }
            set { this["MusicGanreThumbnailSize"] = value; }
        }

        /// <summary>
        /// This is an empty string until a folder is first saved, so callers must allow for an
        /// empty start folder.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string MusicLastFileOpenDirectory
        {
            get { return (string)this["MusicLastFileOpenDirectory"]; }
            set { this["MusicLastFileOpenDirectory"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsRichInfoOpened
        {
            get { return (bool)this["IsRichInfoOpened"]; }
            set { this["IsRichInfoOpened"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MusicCreateAutoPlaylist
        {
            get { return (bool)this["MusicCreateAutoPlaylist"]; }
            set { this["MusicCreateAutoPlaylist"] = value; }
        }

        /// <summary>
        /// No default value is declared, so until something is saved this reads as null, and
        /// callers must check before use.
        /// </summary>
        [UserScopedSetting]
        public ArrayList MusicColumnHeader
        {
            get { return (ArrayList)this["MusicColumnHeader"]; }
            set { this["MusicColumnHeader"] = value; }
        }

        /// <summary>
        /// Likewise null until it is first saved.
        /// </summary>
        [UserScopedSetting]
        public ArrayList MusicColumnHeaderSize
        {
            get { return (ArrayList)this["MusicColumnHeaderSize"]; }
            set { this["MusicColumnHeaderSize"] = value; }
        }
    }
}
