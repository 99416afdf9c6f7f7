// Stand-in for the host's environment settings (IEnvironVar): region from the user's culture, no demo mode, the user's music folder.
using System;
using System.Globalization;
using Kies.Interface.Framework;

namespace Kies.Host
{
    public class EnvironVar : IEnvironVar
    {
        public string Region
        {
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }
        }

        public bool IsDemoMode
        {
            get { return false; }
        }

        public string DefaultAudioFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic); }
        }
    }
}
