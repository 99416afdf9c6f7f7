using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using Kies.Host;
using Kies.Interface.Multimedia.Metadata;
using Xunit;

namespace Kies.Plugin.MusicManager.Tests
{
    /// <summary>
    /// One stand-in host per test class over a fresh temp folder, and library songs made from tiny silent MP3 files.
    /// </summary>
    public class HostFixture : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "MusicManagerTests", Guid.NewGuid().ToString("N"));

        public HostFixture()
        {
            Host = new PluginHost(_folder);
        }

        public PluginHost Host { get; private set; }

        /// <summary>
        /// Writes an MP3 of 40 silent MPEG-1 Layer III frames, tags it through the host and adds it to the library.
        /// </summary>
        public DataRowView AddSong(string name, string title, string artist)
        {
            string filePath = Path.Combine(_folder, name + ".mp3");
            byte[] frame = new byte[417];
            frame[0] = 0xFF;
            frame[1] = 0xFB;
            frame[2] = 0x90;
            frame[3] = 0x64;
            using (FileStream file = File.Create(filePath))
            {
                for (int i = 0; i < 40; i++)
                {
                    file.Write(frame, 0, frame.Length);
                }
            }
            Assert.True(Host.MetadataManager.SetMetadata(filePath, new AudioMetadata { Title = title, Artist = artist }));
            Assert.True(Host.MusicDB.AddItem(filePath));
            return Host.MusicDB.ContentsDataTable.DefaultView.Cast<DataRowView>().Single(row => (string)row["FilePath"] == filePath);
        }

        public void Dispose()
        {
            Host.MusicDB.UpdateTable();
            Directory.Delete(_folder, true);
        }
    }

    /// <summary>
    /// Catches one Completed event: the request it reports and the result.
    /// </summary>
    public class Completion<T>
    {
        private readonly ManualResetEvent _raised = new ManualResetEvent(false);

        public object Request { get; private set; }
        public T Result { get; private set; }

        public void Set(object request, T result)
        {
            Request = request;
            Result = result;
            _raised.Set();
        }

        public T Wait()
        {
            Assert.True(_raised.WaitOne(10000), "Completed was not raised");
            _raised.Reset();
            return Result;
        }
    }
}
