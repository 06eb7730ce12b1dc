using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Xunit;

namespace System.Runtime.CompilerServices
{
    // net48 lacks the attribute; the compiler only needs one to exist.
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace ZalleDor.Tests
{
    public class CountryAndViewsTests
    {
        // Every test starts Form1 and so the logo; it closes after a moment.
        [ModuleInitializer]
        internal static void ShortLogo()
        {
            frmFENVIDEXLogo.DisplayMilliseconds = 200;
        }

        private static Form1 Start(string userCall = "W1AW")
        {
            Variables.userCall = userCall;
            Variables.BearingAsCompassPoint = false;
            MainWorker.ContestSecondsElapsed = 0;
            return Ui.StartForm();
        }

        private static void CallTab(Form1 form, string call)
        {
            Ui.Find<TextBox>(form, "txtEntryCall").Text = "";
            Ui.Type(form, "txtEntryCall", call);
            Ui.Leave(Ui.Find<TextBox>(form, "txtEntryCall"));
        }

        private static string Text(Form1 form, string name)
        {
            return Ui.Find<Control>(form, name).Text;
        }

        private static void Click(Control c)
        {
            typeof(Control).GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty });
            Ui.Pump();
        }

        private static void LogContact(Form1 form, string keys)
        {
            Ui.Type(form, "txtEntryCall", keys + "\r");
            Ui.WaitFor(() => !Ui.Field<System.ComponentModel.BackgroundWorker>(form, "backgroundWorker1").IsBusy && !form.accessingDatabase);
        }

        [Fact]
        public void StartShowsTheLogoAndPutsTheCountryFileInPlace()
        {
            string seen = null;
            Ui.Run(() =>
            {
                Ui.Answer(f => { seen = string.Join(" ", Ui.All(f).Select(c => c.Text)); return f is frmFENVIDEXLogo; });
                Start();
                Assert.Contains("Version " + Constants.ProgramVersion, seen);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is frmFENVIDEXLogo);
                Assert.True(File.Exists(Path.Combine(MainWorker.userPathShared, "cty.dat")));
            });
        }

        [Fact]
        public void CallTabFillsTheCountryBoxesBearingAndCanadianSection()
        {
            Ui.Run(() =>
            {
                Form1 form = Start();
                CallTab(form, "G4ABC");
                Assert.Equal(new[] { "England", "G4", "EU", "14", "27" }, new[] { "txtEntryCountryWorked", "txtEntryPrefix", "txtEntryContinent", "txtEntryCQZone", "txtEntryITUz" }.Select(n => Text(form, n)));
                Assert.Equal("Bearing: 44", Text(form, "lblFormBearing"));
                Assert.Equal("Miles: 4,221", Text(form, "lblFormMiles"));
                Assert.Equal("Continent: EU", Text(form, "lblFormContinent"));
                CallTab(form, "VE3XYZ");
                Assert.Equal("Canada", Text(form, "txtEntryCountryWorked"));
                Assert.Equal("4", Text(form, "txtEntryCQZone"));
                Assert.Equal("ON", Text(form, "txtEntrySection"));
            });
        }

        [Theory]
        [InlineData("KH6/W1AW", "Hawaii", "KH6")]
        [InlineData("W1AW/KH6", "Hawaii", "KH6")]
        [InlineData("W1AW/7", "United States", "W7")]
        [InlineData("KL7XX/P", "Alaska", "KL7")]
        [InlineData("2E0ABC", "England", "2E0")]
        [InlineData("GM3ABC", "Scotland", "GM3")]
        [InlineData("QQ1QQ", "", "")]
        public void TheLongestPrefixOfTheCallsOwnPartNamesTheEntity(string call, string country, string prefix)
        {
            Ui.Run(() =>
            {
                Form1 form = Start();
                CallTab(form, "DL1ABC");
                CallTab(form, call);
                Assert.Equal(country, Text(form, "txtEntryCountryWorked"));
                Assert.Equal(prefix, Text(form, "txtEntryPrefix"));
            });
        }

        [Fact]
        public void BearingShowsCompassPointsAndClickTurnsToTheLongPath()
        {
            Ui.Run(() =>
            {
                Form1 form = Start();
                Variables.BearingAsCompassPoint = true;
                CallTab(form, "JA1ABC");
                Label bearing = Ui.Find<Label>(form, "lblFormBearing");
                Assert.Equal("Bearing: NW", bearing.Text);
                Click(bearing);
                Assert.Equal("Bearing: SE LP", bearing.Text);
                Assert.Equal("Miles: 18,464 LP", Text(form, "lblFormMiles"));
                Click(bearing);
                Assert.Equal("Bearing: NW", bearing.Text);
                Assert.Equal("Miles: 6,410", Text(form, "lblFormMiles"));
                Variables.BearingAsCompassPoint = false;
            });
        }

        [Theory]
        [InlineData("11.2", "N")]
        [InlineData("11.3", "NNE")]
        [InlineData("348.8", "N")]
        [InlineData("202.5", "SSW")]
        [InlineData("270", "W")]
        public void CompassPointsCoverSixteenSectors(string degrees, string letters)
        {
            Ui.Run(() =>
            {
                Form1 form = Start();
                Variables.BearingAsCompassPoint = true;
                Ui.Find<Label>(form, "lblFormBearing").Text = "Bearing: " + degrees;
                Variables.BearingAsCompassPoint = false;
                Assert.Equal("Bearing: " + letters, Text(form, "lblFormBearing"));
            });
        }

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

        [Theory]
        [InlineData("cty.dat", "Country Files Updated")]
        [InlineData("missing.dat", "Download Failed")]
        [InlineData("junk.txt", "Download Failed")]
        public void DownloadCountryFilesReplacesTheFileOnlyWithACountryFile(string file, string title)
        {
            string folder = Path.Combine(Path.GetTempPath(), "cty-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "cty.dat"), "Testland:  14:  27:  EU:  50.00:  -10.00:  -1.0:  TT:\n    TT,TU;\n");
            File.WriteAllText(Path.Combine(folder, "junk.txt"), "<html>Not here</html>");
            TcpListener free = new TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            Process server = Process.Start(new ProcessStartInfo("python3", "-m http.server " + port + " --bind 127.0.0.1 --directory " + folder) { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
            try
            {
                for (int i = 0; i < 100 && !Listening(port); i++)
                    System.Threading.Thread.Sleep(50);
                string shown = null;
                Ui.Run(() =>
                {
                    Form1 form = Start();
                    string before = File.ReadAllText(CountryList.LocalFile);
                    CountryList.DownloadAddress = "http://127.0.0.1:" + port + "/" + file;
                    Ui.Answer(f => { shown = f.Text; return Ui.Click(f, "OK"); });
                    Ui.Menu(form, "mnuDownloadCountryFiles");
                    Assert.True(Ui.WaitFor(() => shown != null));
                    CallTab(form, "TT1X");
                    bool replaced = file == "cty.dat";
                    Assert.Equal(replaced, File.ReadAllText(CountryList.LocalFile).Contains("Testland"));
                    Assert.Equal(replaced ? "Testland" : "", Text(form, "txtEntryCountryWorked"));
                    Assert.Equal(replaced ? 1 : before.Split(';').Length - 1, CountryList.countryCounterUnique);
                });
                Assert.Equal(title, shown);
            }
            finally
            {
                server.Kill();
                CountryList.DownloadAddress = "http://127.0.0.1:1/cty.dat";
            }
        }
    
        [Fact]
        public void ViewMenuShowsStatisticsGraphMapPrivilegesCountriesAndGrayLine()
        {
            Ui.Run(() =>
            {
                Form1 form = Start();
                LogContact(form, "W1AW 12A 67 CT");
                LogContact(form, "VE7XYZ 5B 88");
                string statistics = null;
                Ui.Answer(f => { statistics = Ui.Find<TextBox>(f, "txtStatistics").Text; return Ui.Click(f, "Close"); });
                Ui.Menu(form, "statisticsToolStripMenuItem");
                Assert.True(statistics.Contains("Sections worked: 2 of 85"), statistics);
                Assert.Contains("Score: 4 x 2 = 8", statistics);
                foreach (string item in new[] { "graphToolStripMenuItem1", "mapToolStripMenuItem1", "frequencyPrivilegesToolStripMenuItem", "countryListToolStripMenuItem", "grayLineMapToolStripMenuItem" })
                    Ui.Menu(form, item);
                Form[] open = Application.OpenForms.Cast<Form>().ToArray();
                Assert.Equal(2, open.OfType<frmGraph>().Single().HourCounts.Values.Sum());
                frmSectionMap map = open.OfType<frmSectionMap>().Single();
                Assert.Equal(Variables.MultiplierColorWorked, Ui.Find<Label>(map, "lblMapBC").ForeColor);
                Assert.Equal(Variables.MultiplierColorRemaining, Ui.Find<Label>(map, "lblMapAK").ForeColor);
                ListView privileges = Ui.Find<ListView>(open.OfType<frmFrequencyPrivileges>().Single(), "lvPrivileges");
                Assert.Equal("20", privileges.SelectedItems[0].Text);
                ListView countries = Ui.Find<ListView>(open.OfType<frmCountryList>().Single(), "lvCountries");
                Assert.Equal(new[] { "Canada", "United States" }, countries.Items.Cast<ListViewItem>().Where(i => i.Checked).Select(i => i.Text));
                Assert.True(Ui.WaitFor(() => open.OfType<SolarTerminatorForm>().Single().DrawnAt > DateTime.UtcNow.AddMinutes(-1)));
            });
        }

        [Theory]
        [InlineData(0, 0, 12, true)]
        [InlineData(0, 180, 12, false)]
        [InlineData(40, -90, 6, false)]
        [InlineData(80, -90, 6, true)]
        public void GrayLineFollowsTheSunOnTheJuneSolstice(double latitude, double longitude, int hourUtc, bool day)
        {
            Assert.Equal(day, SolarTerminatorForm.SunElevation(latitude, longitude, new DateTime(2026, 6, 21, hourUtc, 0, 0, DateTimeKind.Utc)) > 0);
        }

        [Fact]
        public void HelpMenuShowsAboutShortcutsAndAcknowledgements()
        {
            Ui.Run(() =>
            {
                Form1 form = Start();
                string about = null;
                Ui.Answer(f => { about = Ui.Field<string>(f, "msgbox_text"); return Ui.Click(f, "OK"); });
                Ui.Menu(form, "aboutToolStripMenuItem");
                Assert.Contains("Version " + Constants.ProgramVersion, about);
                Ui.Menu(form, "shortcutListToolStripMenuItem");
                Ui.Menu(form, "thirdPartyAcknowledgementsToolStripMenuItem");
                Form[] open = Application.OpenForms.Cast<Form>().ToArray();
                Assert.Contains(Ui.Find<ListView>(open.Single(f => f.Name == "frmShortcutList"), "lvShortcuts").Items.Cast<ListViewItem>(), i => i.Text == "Enter");
                Assert.Contains("NAudio", Ui.Find<TextBox>(open.OfType<ThirdPartyAcknowledgementsForm>().Single(), "txtAcknowledgements").Text);
            });
        }

        [Theory]
        [InlineData("12:30", 45000)]
        [InlineData("1:02:03", 3723)]
        [InlineData("1:75", 600)]
        [InlineData("twelve", 600)]
        public void OperatingTimeLabelSetsTheOperatingTime(string answer, int seconds)
        {
            Ui.Run(() =>
            {
                Form1 form = Start();
                MainWorker.ContestSecondsElapsed = 600;
                bool refused = false;
                Ui.AnswerInput(answer);
                Ui.Answer(f => { refused = f.Text == "Invalid Operating Time"; return Ui.Click(f, "OK"); });
                Click(Ui.Find<Label>(form, "lblOperatingTime"));
                Ui.WaitFor(() => refused, seconds == 600 ? 3000 : 300);
                Assert.Equal(seconds, MainWorker.ContestSecondsElapsed);
                Assert.Equal(StringFunctions.FormatElapsedTime(TimeSpan.FromSeconds(seconds)), Text(form, "lblOperatingTime"));
                Assert.Equal(seconds == 600, refused);
            });
        }

        [Theory]
        [InlineData("W1AW", "secret", "could not be confirmed")]
        [InlineData("W1AW", "", "Please enter both")]
        public void RegistrationIsRefusedAndTheLimitStays(string call, string password, string reply)
        {
            Ui.Run(() =>
            {
                Form1 form = Start();
                Variables.userPasswordStatus = "";
                string status = null, result = null;
                Ui.Answer(f =>
                {
                    status = Ui.Find<Label>(f, "lblRegistrationStatus").Text;
                    Ui.Find<TextBox>(f, "txtRegistrationCall").Text = call;
                    Ui.Find<TextBox>(f, "txtRegistrationPassword").Text = password;
                    Ui.Click(f, "Register");
                    result = Ui.Find<Label>(f, "lblRegistrationResult").Text;
                    return Ui.Click(f, "Close");
                });
                Ui.Menu(form, "registerToolStripMenuItem");
                Assert.Contains("30 contacts", status);
                Assert.Contains(reply, result);
                Assert.NotEqual("3.3", Variables.userPasswordStatus);
                Assert.Contains("Unregistered", form.Text);
            });
        }
    }
}
