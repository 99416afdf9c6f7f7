// Stand-in for the music-info service's answers (AMG.Lasso IAMGTrackInfo, IAMGPerformerInfo): tracks and performers read from the catalogue file.
using System.Collections.Generic;
using AMG.Lasso;

namespace Kies.Host
{
    public class AMGPerformerInfo : IAMGPerformerInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }

    public class AMGTrackInfo : IAMGTrackInfo
    {
        public AMGTrackInfo()
        {
            Performers = new List<IAMGPerformerInfo>();
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public IList<IAMGPerformerInfo> Performers { get; set; }
    }
}
