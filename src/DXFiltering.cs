using System.Collections.Generic;
using System.Linq;

namespace ZalleDor
{
    /// <summary>
    /// The spots heard so far, newest first, that the spot lists, band map and graph read.
    /// </summary>
    public static class DXFiltering
    {
        public static event SendingCompleteHandler CompletedClicking;
        public static bool JumpToNextDXSpotOnEntry;

        public static readonly List<DXSpot> Spots = new List<DXSpot>();
        // Counts the changes to Spots, so the windows that show them know when to redraw.
        public static int Version;
        private const int MaxSpots = 500;

        /// <summary>
        /// Puts a spot on top; an older spot of the same call on the same band goes, and so do
        /// spots older than an hour, whose stations have most likely moved on.
        /// </summary>
        public static void AddSpot(DXSpot spot)
        {
            lock (Spots)
            {
                Spots.RemoveAll(s => (s.Call == spot.Call && s.Band == spot.Band) || s.Received < spot.Received.AddHours(-1));
                Spots.Insert(0, spot);
                if (Spots.Count > MaxSpots)
                    Spots.RemoveRange(MaxSpots, Spots.Count - MaxSpots);
                Version++;
            }
        }

        /// <summary>
        /// The band map has filled the entry boxes: the main form finishes the entry.
        /// </summary>
        public static void RaiseCompletedClicking()
        {
            if (CompletedClicking != null)
                CompletedClicking();
        }

        public static List<DXSpot> SpotsOnBand(string band)
        {
            lock (Spots)
                return Spots.Where(s => s.Band == band).OrderBy(s => s.Frequency).ToList();
        }

        private static HashSet<string> worked = new HashSet<string>();
        private static int workedCount = -1;
        private static VariablesQSORecord workedLast;

        // Every spot and section asks, so the log's calls are gathered again only when its
        // size or its last record changes.
        public static bool Worked(string call)
        {
            lock (QSOList.QSOlist)
            {
                VariablesQSORecord last = QSOList.QSOlist.LastOrDefault();
                if (workedCount != QSOList.QSOlist.Count || workedLast != last)
                {
                    worked = new HashSet<string>(QSOList.QSOlist.Select(r => r.fldCall));
                    workedCount = QSOList.QSOlist.Count;
                    workedLast = last;
                }
                return worked.Contains(call);
            }
        }

        /// <summary>
        /// Worked (already in the log), Watch (on the watch list) and LoTW (a LoTW user), as many as apply.
        /// </summary>
        public static string Status(string call)
        {
            List<string> status = new List<string>();
            if (Worked(call))
                status.Add("Worked");
            if (WatchList.SearchWatchListBool(call))
                status.Add("Watch");
            if (LoTWUsers.CheckIfInList(call))
                status.Add("LoTW");
            return string.Join(" ", status);
        }

        /// <summary>
        /// The newest spot of a station not yet worked in the section, or null.
        /// </summary>
        public static DXSpot LastSpotForSection(string section)
        {
            lock (Spots)
                return Spots.FirstOrDefault(s => s.Section == section && !Worked(s.Call));
        }

        /// <summary>
        /// The first spot on the band above the frequency (MHz) of a station not yet worked,
        /// starting again at the bottom of the band when none is above; null when none is left.
        /// </summary>
        public static DXSpot NextSpot(string band, double afterMHz)
        {
            List<DXSpot> open = SpotsOnBand(band).Where(s => !Worked(s.Call)).ToList();
            return open.FirstOrDefault(s => s.Frequency > afterMHz + 0.00001) ?? open.FirstOrDefault();
        }
    }
}
