// Stand-in for the host's file-format service (IFileFormatManager): tells a file's media type by its extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Kies.Interface.Framework;
using Kies.Interface.Multimedia;

namespace Kies.Host
{
    public class FileFormatManager : IFileFormatManager
    {
        private static readonly Dictionary<string, EMediaType> Types = new Dictionary<string, EMediaType>(StringComparer.OrdinalIgnoreCase)
        {
            { ".mp3", EMediaType.FILE_MP3 },
            { ".m4a", EMediaType.FILE_M4A },
            { ".wma", EMediaType.FILE_WMA },
            { ".wav", EMediaType.FILE_WAV },
            { ".aac", EMediaType.FILE_AUDIO },
            { ".ogg", EMediaType.FILE_AUDIO },
            { ".flac", EMediaType.FILE_AUDIO }
        };

        public EMediaType RetrieveFileMediaType(string filePath)
        {
            EMediaType type;
            return Types.TryGetValue(Path.GetExtension(filePath), out type) ? type : EMediaType.FILE_UKNOWN;
        }

        /// <summary>
        /// FILE_AUDIO stands for every audio extension, FILE_AUDIO_SUPPORTED for those with a type of their own.
        /// </summary>
        public static IEnumerable<string> GetExtensions(EMediaType mediaType)
        {
            return Types.Where(p => p.Value == mediaType
                || mediaType == EMediaType.FILE_AUDIO
                || (mediaType == EMediaType.FILE_AUDIO_SUPPORTED && p.Value != EMediaType.FILE_AUDIO)).Select(p => p.Key);
        }
    }
}
