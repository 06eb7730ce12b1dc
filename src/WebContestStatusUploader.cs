using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace ZalleDor
{
    /// <summary>
    /// Sends the score to a web scoreboard: an HTTP POST of a form (station, contest, label1..4,
    /// value1..4, q20, q60, time) to Url every IntervalMinutes while Enabled.
    /// </summary>
    public static class WebContestStatusUploader
    {
        public static string LabelScore1 = "", LabelScore2 = "", LabelScore3 = "", LabelScore4 = "";
        public static string ValueScore1 = "", ValueScore2 = "", ValueScore3 = "", ValueScore4 = "";
        public static string Q20 = "", Q60 = "";

        public static bool Enabled;
        public static string Url = "http://127.0.0.1:8080/upload";
        // Empty: the station's own call.
        public static string Station = "";
        public static int IntervalMinutes = 5;
        /// <summary>When and how the last upload went, for the settings form.</summary>
        public static string LastResult = "No upload yet.";

        private static int minutesSinceUpload;
        private static volatile bool uploading;

        /// <summary>
        /// Checks the upload settings read at start and starts counting minutes afresh.
        /// </summary>
        public static void LoadPreferences()
        {
            IntervalMinutes = Math.Max(1, Math.Min(IntervalMinutes, 1440));
            Url = (Url ?? "").Trim();
            Station = (Station ?? "").Trim().ToUpperInvariant();
            minutesSinceUpload = 0;
            LastResult = Enabled ? "Uploads every " + IntervalMinutes + " minutes to " + Url + "; none yet." : "Uploads are off.";
        }

        /// <summary>
        /// Called once a minute; uploads when the chosen number of minutes has passed.
        /// </summary>
        public static void MinuteTick()
        {
            if (!Enabled)
            {
                minutesSinceUpload = 0;
                return;
            }
            if (++minutesSinceUpload < IntervalMinutes)
                return;
            minutesSinceUpload = 0;
            Upload();
        }

        /// <summary>
        /// Posts the score now, off the window's thread; LastResult tells how it went.
        /// </summary>
        public static void Upload()
        {
            // One upload at a time: a slow scoreboard does not pile requests up.
            if (uploading)
                return;
            uploading = true;
            Dictionary<string, string> form = new Dictionary<string, string>
            {
                { "station", Station.Length > 0 ? Station : Variables.userCall ?? "" },
                { "contest", "ARRL-SS-" + Variables.ModeForThisContest },
                { "label1", LabelScore1 }, { "value1", ValueScore1 }, { "label2", LabelScore2 }, { "value2", ValueScore2 },
                { "label3", LabelScore3 }, { "value3", ValueScore3 }, { "label4", LabelScore4 }, { "value4", ValueScore4 },
                { "q20", Q20 }, { "q60", Q60 }, { "time", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss") + "Z" },
            };
            string url = Url;
            Task.Run(() => Post(url, form));
        }

        private static async Task Post(string url, Dictionary<string, string> form)
        {
            string when = DateTime.UtcNow.ToString("HH:mm") + "Z ", result;
            try
            {
                // The scoreboard is reached directly, never through a proxy from the environment.
                using (HttpClient http = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(15) })
                using (HttpResponseMessage response = await http.PostAsync(url, new FormUrlEncodedContent(form)).ConfigureAwait(false))
                {
                    result = (response.IsSuccessStatusCode ? "OK: " : "Refused: ") + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception ex)
            {
                result = "Failed: " + (ex is TaskCanceledException ? "no answer in 15 seconds" : ex.GetBaseException().Message);
            }
            // Free for the next upload before telling, so that whoever sees the result may upload again.
            uploading = false;
            LastResult = when + result;
        }
    }
}
