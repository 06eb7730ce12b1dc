/*
 * Checks the country lookup that runs when the call box is left, the bearing and distance display,
 * downloading a new country file, the View and Help windows, the operating-time prompt and the
 * refusal of registration. Most tests start the form through Start, which fixes the own call and
 * numeric bearings first, then drive it with the shared Ui helpers. The download test serves files
 * from a temporary folder with python3's http.server on a free local port. It waits until the port
 * takes connections and kills the server in finally whatever the outcome.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Windows.Forms;
using Xunit;
using static ZalleDor.Tests.Ui;

namespace ZalleDor.Tests
{
    public class CountryAndViewsTests
    {
        /// <summary>
        /// Sets a fixed own call and degree bearings before starting the form, so bearings and
        /// distances in these tests are measured from one station and read as numbers.
        /// </summary>
        private static Form1 Start()
        {
            Variables.userCall = "W1AW";
            Variables.BearingAsCompassPoint = false;
            return StartForm();
        }

        /// <summary>
        /// Empties the call box, types the call and raises Leave, as tabbing out of the box does;
        /// this fills the country, zone, bearing and distance fields.
        /// </summary>
        private static void CallTab(Form1 form, string call)
        {
            Find<TextBox>(form, "txtEntryCall").Text = "";
            Ui.Type(form, "txtEntryCall", call);
            Leave(Find<TextBox>(form, "txtEntryCall"));
        }

        /// <summary>
        /// Raises a label's protected OnClick through Ui.Raise, then pumps. This method shares its
        /// name with Ui.Click and hides it inside this class, so calls meant for the helper write
        /// Ui.Click in full.
        /// </summary>
        private static void Click(Form form, string label)
        {
            Raise(Find<Label>(form, label), "OnClick", EventArgs.Empty);
            Pump();
        }

        /// <summary>
        /// Returns the one open form of type T; Single throws when there is none or more than one.
        /// </summary>
        private static T Open<T>()
        {
            return Application.OpenForms.OfType<T>().Single();
        }

        [Fact]
        public void StartShowsTheLogoAndPutsTheCountryFileInPlace()
        {
            string seen = null;
            Run(() =>
            {
                // The reply records every control text of the first dialog and accepts that dialog
                // only when it is the logo form.
                Answer(f => { seen = string.Join(" ", All(f).Select(c => c.Text)); return f is frmFENVIDEXLogo; });
                Start();
                Assert.Contains("Version " + Constants.ProgramVersion, seen);
                Assert.Empty(Application.OpenForms.OfType<frmFENVIDEXLogo>());
                // Start also leaves cty.dat in the shared folder.
                Assert.True(File.Exists(Path.Combine(MainWorker.userPathShared, "cty.dat")));
            });
        }

        [Fact]
        public void CallTabFillsTheCountryBoxesBearingAndCanadianSection()
        {
            Run(() =>
            {
                Form1 form = Start();
                CallTab(form, "G4ABC");
                // Miles are shown with a thousands separator, and the bearing is in whole degrees
                // because Start turned compass points off.
                Assert.Equal(new[] { "England", "G4", "EU", "14", "27", "Bearing: 44", "Miles: 4,221", "Continent: EU" },
                    new[] { "txtEntryCountryWorked", "txtEntryPrefix", "txtEntryContinent", "txtEntryCQZone", "txtEntryITUz", "lblFormBearing", "lblFormMiles", "lblFormContinent" }.Select(n => Text(form, n)));
                CallTab(form, "VE3XYZ");
                Assert.Equal(new[] { "Canada", "4", "ON" }, new[] { "txtEntryCountryWorked", "txtEntryCQZone", "txtEntrySection" }.Select(n => Text(form, n)));
                // The country box completes names from the country file.
                Find<TextBox>(form, "txtEntryCountryWorked").Text = "";
                Ui.Type(form, "txtEntryCountryWorked", "Ja");
                Assert.Equal("Japan", Text(form, "txtEntryCountryWorked"));
                // The logged contact's country goes with it.
                Find<Button>(form, "btnClear").PerformClick();
                // A contact is logged with only serial and class typed after the call tab. Tabbing
                // a new US call then empties the section, so the joined string has two spaces
                // before the count of 1.
                CallTab(form, "VE5SK");
                Ui.Type(form, "txtEntrySerialNoR", "5A 12");
                LogContact(form, "");
                CallTab(form, "W9NEW");
                Assert.Equal("United States  1", Text(form, "txtEntryCountryWorked") + " " + Text(form, "txtEntrySection") + " " + QSOList.QSOlist.Count);
            });
        }

        /// <summary>
        /// The prefix on either side of a slash decides the entity, and a lone digit after the
        /// slash moves a US call to that call area. GM3 wins over a shorter G prefix, and an
        /// unknown call leaves both boxes empty.
        /// </summary>
        [Theory]
        [InlineData("KH6/W1AW", "Hawaii", "KH6")]
        [InlineData("W1AW/KH6", "Hawaii", "KH6")]
        [InlineData("W1AW/7", "United States", "W7")]
        [InlineData("GM3ABC", "Scotland", "GM3")]
        [InlineData("QQ1QQ", "", "")]
        public void TheLongestPrefixOfTheCallsOwnPartNamesTheEntity(string call, string country, string prefix)
        {
            Run(() =>
            {
                Form1 form = Start();
                // A first lookup of another call fills the boxes, so the unknown call must clear
                // them rather than leave the old values.
                CallTab(form, "DL1ABC");
                CallTab(form, call);
                Assert.Equal(new[] { country, prefix }, new[] { Text(form, "txtEntryCountryWorked"), Text(form, "txtEntryPrefix") });
            });
        }

        [Fact]
        public void BearingShowsCompassPointsAndClickTurnsToTheLongPath()
        {
            Run(() =>
            {
                Form1 form = Start();
                // Compass points are turned on after Start and off again at the end, since the
                // setting is static.
                Variables.BearingAsCompassPoint = true;
                CallTab(form, "JA1ABC");
                Assert.Equal("Bearing: NW", Text(form, "lblFormBearing"));
                // A click switches to the long path: the bearing turns to the opposite point, and
                // the distance turns to the rest of the way round, 6,410 + 18,464 = 24,874 miles.
                // A second click goes back.
                Click(form, "lblFormBearing");
                Assert.Equal("Bearing: SE LP Miles: 18,464 LP", Text(form, "lblFormBearing") + " " + Text(form, "lblFormMiles"));
                Click(form, "lblFormBearing");
                Assert.Equal("Bearing: NW Miles: 6,410", Text(form, "lblFormBearing") + " " + Text(form, "lblFormMiles"));
                // The nearest of 16 points, each 22.5 degrees wide.
                foreach (string pair in new[] { "11.2 N", "11.3 NNE", "348.8 N", "202.5 SSW", "270 W" })
                {
                    // Writing a degree figure into the label makes it show the nearest point. The
                    // N sector ends at 11.25, so 11.2 is N and 11.3 is NNE; 348.8 is past 348.75
                    // and is N again; and 202.5 is the centre of SSW.
                    Find<Label>(form, "lblFormBearing").Text = "Bearing: " + pair.Split(' ')[0];
                    Assert.Equal("Bearing: " + pair.Split(' ')[1], Text(form, "lblFormBearing"));
                }
                Variables.BearingAsCompassPoint = false;
            });
        }

        [Theory]
        [InlineData("cty.dat", "Country Files Updated")]
        [InlineData("missing.dat", "Download Failed")]
        [InlineData("junk.txt", "Download Failed")]
        public void DownloadCountryFilesReplacesTheFileOnlyWithACountryFile(string file, string title)
        {
            // A fresh folder for each run holds a one-entity country file and an HTML file;
            // missing.dat is not in it, so that request fails.
            string folder = Path.Combine(Path.GetTempPath(), "cty-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "cty.dat"), "Testland:  14:  27:  EU:  50.00:  -10.00:  -1.0:  TT:\n    TT,TU;\n");
            File.WriteAllText(Path.Combine(folder, "junk.txt"), "<html>Not here</html>");
            int port = ApiAndWebTests.FreePort();
            // python3 must be on the path, and its output is redirected so it stays off the test
            // console.
            Process server = Process.Start(new ProcessStartInfo("python3", "-m http.server " + port + " --bind 127.0.0.1 --directory " + folder) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            try
            {
                // The server is up once it takes a connection.
                for (int i = 0; i < 100 && !Listening(port); i++)
                    System.Threading.Thread.Sleep(50);
                string shown = null;
                Run(() =>
                {
                    Form1 form = Start();
                    // The download address points at the local server, so each case fetches just
                    // the one named file.
                    CountryList.DownloadAddress = "http://127.0.0.1:" + port + "/" + file;
                    Answer(f => { shown = f.Text; return Ui.Click(f, "OK"); });
                    Menu(form, "mnuDownloadCountryFiles");
                    // The result dialog comes only after the download, so the test waits until the
                    // reply has read its title.
                    Assert.True(WaitFor(() => shown != null));
                    CallTab(form, "TT1X");
                    bool replaced = file == "cty.dat";
                    // Only a real country file replaces the local one. Then TT1X resolves to
                    // Testland and the unique count is 1, the one entity the file holds; otherwise
                    // the old file and its count stay.
                    Assert.Equal(replaced, File.ReadAllText(CountryList.LocalFile).Contains("Testland"));
                    Assert.Equal(replaced ? "Testland" : "", Text(form, "txtEntryCountryWorked"));
                    Assert.Equal(replaced ? 1 : 28, CountryList.countryCounterUnique);
                });
                Assert.Equal(title, shown);
            }
            finally
            {
                server.Kill();
            }
        }

        /// <summary>
        /// Reports whether something accepts a TCP connection on the local port, closing the
        /// connection at once.
        /// </summary>
        private static bool Listening(int port)
        {
            try
            {
                new TcpClient("127.0.0.1", port).Close();
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        /// <summary>
        /// Each View menu item opens its window. Only the statistics window is answered and closed;
        /// the rest stay open for Open to find.
        /// </summary>
        [Fact]
        public void ViewMenuShowsStatisticsGraphMapPrivilegesCountriesAndGrayLine()
        {
            Run(() =>
            {
                Form1 form = Start();
                LogContact(form, "W1AW 12A 67 CT");
                LogContact(form, "VE7XYZ 5B 88");
                string statistics = null;
                Answer(f => { statistics = Text(f, "txtStatistics"); return Ui.Click(f, "Close"); });
                foreach (string item in new[] { "statisticsToolStripMenuItem", "graphToolStripMenuItem1", "mapToolStripMenuItem1", "frequencyPrivilegesToolStripMenuItem", "countryListToolStripMenuItem", "grayLineMapToolStripMenuItem" })
                    Menu(form, item);
                Assert.Contains("Sections worked: 2 of 85", statistics);
                Assert.Contains("Score: 4 x 2 = 8", statistics);
                Assert.Equal(2, Open<frmGraph>().HourCounts.Values.Sum());
                // The VE7 contact was logged without a section and still marks BC worked on the
                // map.
                Assert.Equal(Variables.MultiplierColorWorked, Find<Label>(Open<frmSectionMap>(), "lblMapBC").ForeColor);
                Assert.Equal(Variables.MultiplierColorRemaining, Find<Label>(Open<frmSectionMap>(), "lblMapAK").ForeColor);
                // The privileges list selects the current band's row, and the country list checks
                // each country worked.
                Assert.Equal("20", Find<ListView>(Open<frmFrequencyPrivileges>(), "lvPrivileges").SelectedItems[0].Text);
                Assert.Equal(new[] { "Canada", "United States" }, Find<ListView>(Open<frmCountryList>(), "lvCountries").CheckedItems.Cast<ListViewItem>().Select(i => i.Text));
                // The gray-line window draws after it opens, so the test waits for a draw within
                // the last minute.
                Assert.True(WaitFor(() => Open<SolarTerminatorForm>().DrawnAt > DateTime.UtcNow.AddMinutes(-1)));
            });
        }

        /// <summary>
        /// At 12 UTC the sun is near overhead at 0, 0. At 90 degrees west, 06 UTC is about local
        /// midnight, so 40 north is dark, while at 80 north the June sun does not set.
        /// </summary>
        [Theory]
        [InlineData(0, 0, 12, true)]
        [InlineData(40, -90, 6, false)]
        [InlineData(80, -90, 6, true)]
        public void GrayLineFollowsTheSunOnTheJuneSolstice(double latitude, double longitude, int hourUtc, bool day)
        {
            Assert.Equal(day, SolarTerminatorForm.SunElevation(latitude, longitude, new DateTime(2026, 6, 21, hourUtc, 0, 0, DateTimeKind.Utc)) > 0);
        }

        [Fact]
        public void HelpMenuShowsAboutShortcutsAndAcknowledgements()
        {
            Run(() =>
            {
                Form1 form = Start();
                string about = null;
                // Mono's message box keeps its text in this field.
                Answer(f => { about = Field<string>(f, "msgbox_text"); return Ui.Click(f, "OK"); });
                foreach (string item in new[] { "aboutToolStripMenuItem", "shortcutListToolStripMenuItem", "thirdPartyAcknowledgementsToolStripMenuItem" })
                    Menu(form, item);
                Assert.Contains("Version " + Constants.ProgramVersion, about);
                // The shortcut form is looked up by name in OpenForms, whose indexer gives null if
                // no form of that name is open.
                Assert.Contains(Find<ListView>(Application.OpenForms["frmShortcutList"], "lvShortcuts").Items.Cast<ListViewItem>(), i => i.Text == "Enter");
                Assert.Contains("NAudio", Text(Open<ThirdPartyAcknowledgementsForm>(), "txtAcknowledgements"));
            });
        }

        /// <summary>
        /// 12:30 is read as hours and minutes, 12 x 3600 + 30 x 60 = 45000, and 1:02:03 gives 3723.
        /// 1:75 and twelve are refused, and the time stays at 600.
        /// </summary>
        [Theory]
        [InlineData("12:30", 45000)]
        [InlineData("1:02:03", 3723)]
        [InlineData("1:75", 600)]
        [InlineData("twelve", 600)]
        public void OperatingTimeLabelSetsTheOperatingTime(string answer, int seconds)
        {
            Run(() =>
            {
                Form1 form = Start();
                MainWorker.ContestSecondsElapsed = 600;
                bool refused = false;
                AnswerInput(answer);
                Answer(f => { refused = f.Text == "Invalid Operating Time"; return Ui.Click(f, "OK"); });
                Click(form, "lblOperatingTime");
                // A refusal is awaited for up to 3000 ms when one is expected and only 300 ms
                // otherwise; the outcome is checked on the next line, not from WaitFor.
                WaitFor(() => refused, seconds == 600 ? 3000 : 300);
                Assert.Equal(seconds == 600, refused);
                Assert.Equal(seconds, MainWorker.ContestSecondsElapsed);
                Assert.Equal(StringFunctions.FormatElapsedTime(TimeSpan.FromSeconds(seconds)), Text(form, "lblOperatingTime"));
            });
        }

        [Theory]
        [InlineData("secret", "could not be confirmed")]
        [InlineData("", "Please enter both")]
        public void RegistrationIsRefusedAndTheLimitStays(string password, string reply)
        {
            Run(() =>
            {
                Form1 form = Start();
                Variables.userPasswordStatus = "";
                string status = null, result = null;
                // The reply reads the status, enters a call and the password, presses Register,
                // reads the result and closes the form.
                Answer(f =>
                {
                    status = Text(f, "lblRegistrationStatus");
                    Find<TextBox>(f, "txtRegistrationCall").Text = "W1AW";
                    Find<TextBox>(f, "txtRegistrationPassword").Text = password;
                    Ui.Click(f, "Register");
                    result = Text(f, "lblRegistrationResult");
                    return Ui.Click(f, "Close");
                });
                Menu(form, "registerToolStripMenuItem");
                Assert.Contains("30 contacts", status);
                Assert.Contains(reply, result);
                // After a refusal the status is not the registered value, and the title still says
                // Unregistered.
                Assert.NotEqual("3.3", Variables.userPasswordStatus);
                Assert.Contains("Unregistered", form.Text);
            });
        }
    }
}
