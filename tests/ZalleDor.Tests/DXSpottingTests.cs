/*
 * Tests of DX spotting: the cluster window, the spot list on the main form, spotting the last
 * contact, jumping to spots on entry, section lookup for spots, and the band map, large spots and
 * graph windows. Spots reach the form in three ways: a Python stub cluster started on a free port,
 * a line passed straight to Form1.ListSpotLine, or the private DXDataFromServer called by
 * reflection. The band, mode, spot list and telnet flags are static and shared by all tests. Start
 * therefore sets them before the form is created, and Dispose puts them back after every test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using static ZalleDor.Tests.Ui;

namespace ZalleDor.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test and calls Dispose after it, so the reset below runs
    /// after every test, whether it passed or failed.
    /// </summary>
    public class DXSpottingTests : IDisposable
    {
        // Each test leaves spotting off and disconnected, on 20 m CW, as the other tests expect it.
        public void Dispose()
        {
            Reset();
            // Closes the connection that the cluster tests open, so the next test does not start
            // with one.
            MainWorker.telnetWorker.CloseTelnet();
            // The spot list is static, so without this a test's spots would show up in the next
            // test; the section theory reads Spots[0] and needs the list to start empty.
            DXFiltering.Spots.Clear();
            // A chained assignment: each of the four flags is set to false, working right to left.
            DXFiltering.JumpToNextDXSpotOnEntry = Variables.SpotStationsOnEntry = TelnetWorker.Enabled = HistoryFile.HistoryLookupEnabled = false;
            // Start sets this to 1; it is put back here.
            TelnetWorker.DataSource = 0;
        }

        private static void Reset()
        {
            Variables.currentBand = "20";
            // Sets both the current mode and the contest mode to CW; the entry assertions such as
            // "... 20 CW ..." depend on this.
            Variables.currentMode = Variables.ModeForThisContest = "CW";
        }

        // Spotting on with spots from the network: the spot list shows and no cluster is dialled.
        private static Form1 Start()
        {
            // These are set before StartForm so the form is already in that state when it starts.
            TelnetWorker.Enabled = true;
            TelnetWorker.DataSource = 1;
            Reset();
            return StartForm();
        }

        // Runs the body with stubs/cluster.py on a free port, sending the lines of spots.
        private static void WithCluster(string spots, Action<int> body)
        {
            // BaseDirectory is the test output folder, where the search starts; GetTempFileName
            // creates an empty file, which is then filled with the spot lines.
            string dir = AppDomain.CurrentDomain.BaseDirectory, file = Path.GetTempFileName();
            // Walks up one parent at a time until a folder holding stubs/cluster.py is found;
            // TrimEnd drops the trailing slash so that GetDirectoryName returns the parent and not
            // the same folder.
            while (!File.Exists(Path.Combine(dir, "stubs", "cluster.py")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            File.WriteAllText(file, spots);
            // Port 0 lets the stub choose a free port; standard output is redirected so its first
            // line can be read back, and the stub is given the path of the spot file.
            Process p = Process.Start(new ProcessStartInfo("python3", Path.Combine(dir, "stubs", "cluster.py") + " --port 0 --interval 0.3 --spots " + file) { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                // ReadLine blocks until the stub prints its first line, and the second
                // space-separated word is taken as the port; a line whose second word is 40123
                // gives port 40123.
                int port = int.Parse(p.StandardOutput.ReadLine().Split(' ')[1]);
                // The body gets the port so it can point the client at this stub.
                Run(() => body(port));
            }
            finally
            {
                // The stub is killed even when the body throws, so no stub outlives its test, and
                // then the temporary spot file is deleted.
                p.Kill();
                File.Delete(file);
            }
        }

        /// <summary>
        /// Hides the Raise brought in by using static, so that every event raised in this class is
        /// followed by Pump.
        /// </summary>
        private static void Raise(Control c, string method, object args)
        {
            Ui.Raise(c, method, args);
            Pump();
        }

        /// <summary>
        /// The frequency is set before logging; an empty string logs a contact without a frequency,
        /// which SpotLastSaysWhyItCanNotSpot relies on.
        /// </summary>
        private static void Log(Form1 form, string frequency, string keys)
        {
            Find<TextBox>(form, "txtEntryFrequency").Text = frequency;
            LogContact(form, keys);
            Pump(200);
        }

        /// <summary>
        /// Builds a line in the form "DX de &lt;spotter&gt;:  &lt;kHz&gt;  &lt;call&gt;
        /// &lt;comment&gt;  2130Z" and gives it to the form directly, with no network; the kHz
        /// value stays as typed, for example 7035.5.
        /// </summary>
        private static void Spot(Form1 form, string kHz, string call, string comment)
        {
            form.ListSpotLine("DX de K1TTT:  " + kHz + "  " + call + "  " + comment + "  2130Z");
        }

        /// <summary>
        /// "Call Band" reads txtEntryCall and txtEntryBand and joins their texts with a space, so
        /// several boxes can be compared in one assertion.
        /// </summary>
        private static string Entry(Form1 form, string fields)
        {
            return string.Join(" ", fields.Split(' ').Select(f => Text(form, "txtEntry" + f)));
        }

        /// <summary>
        /// Takes the last open form of that type; Last throws if none is open.
        /// </summary>
        private static T Window<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().Last();
        }

        /// <summary>
        /// Joins one subitem column of every row with spaces, so the order of the rows is checked
        /// in one string; column 1 holds the call in the lists these tests read.
        /// </summary>
        private static string Column(ListView list, int column)
        {
            return string.Join(" ", list.Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text));
        }

        [Fact]
        public void SpottingFormConnectsListsSpotsSendsCommandsAndKeepsAlive()
        {
            // The stub sends this single spot line; the keep-alive count is set to 2 further down.
            WithCluster("DX de K1TTT:     14025.0  W1AW         SS 12 CT       2130Z\n", port =>
            {
                Form1 form = Start();
                Menu(form, "dXSpottingToolStripMenuItem");
                frmDXSpotting dx = Window<frmDXSpotting>();
                Find<TextBox>(dx, "txtPort").Text = port.ToString();
                Find<TextBox>(dx, "txtLoginCall").Text = "n0call";
                Find<TextBox>(dx, "txtKeepAlive").Text = "2";
                Click(dx, "Connect");
                Assert.True(WaitFor(() => form.lvDXSpot.Items.Count > 0) && form.lvDXSpot.Visible);
                // Skips the first subitem and compares the next eight; the spot's 14025.0 kHz
                // appears as 14.0250, in MHz with four decimals.
                Assert.Equal("W1AW|14.0250|SS 12 CT||CT, United States|W1|2130Z|NA", string.Join("|", form.lvDXSpot.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Skip(1).Take(8).Select(s => s.Text)));
                // The login call was typed in lower case, and the greeting shows it in capitals.
                Assert.Contains("Hello N0CALL", Text(dx, "txtClusterText"));
                Find<TextBox>(dx, "txtCommand").Text = "DX 7035.5 K6XX SS 85 SV";
                Click(dx, "Send");
                // A command typed into the window reaches the stub, and the spot it makes comes
                // back into the list.
                Assert.True(WaitFor(() => Column(form.lvDXSpot, 1).Contains("K6XX")));
                // Counts the stub's prompt lines: lines that hold both "de STUB-CLUSTER" and "Z
                // >".
                Func<int> prompts = () => Text(dx, "txtClusterText").Split('\n').Count(l => l.Contains("de STUB-CLUSTER") && l.Contains("Z >"));
                MainWorker.telnetWorker.IncrementKeepAliveCounter();
                Pump(500);
                // With keep-alive at 2, the first increment sends nothing, so after waiting no
                // prompt has appeared.
                Assert.Equal(0, prompts());
                MainWorker.telnetWorker.IncrementKeepAliveCounter();
                // The second increment reaches 2, and the stub answers with exactly one prompt.
                Assert.True(WaitFor(() => prompts() == 1));
                Click(dx, "Disconnect");
                Assert.False(MainWorker.telnetWorker.Connected);
            });
        }

        [Fact]
        public void NetworkSpotsShowWorkedWatchListAndLoTWStatus()
        {
            Run(() =>
            {
                // The LoTW file lists one of the four spotted calls and the watch list another;
                // the contact logged below makes a third call worked, and the fourth is in none of
                // them.
                File.WriteAllText(Path.Combine(MainWorker.userPathShared, "lotw-user-activity.csv"), "K6XX,2026-11-01,12:00:00\n");
                File.WriteAllText(Path.Combine(MainWorker.userPathSettings, "WatchList.txt"), "N5DX,Needs a card\n");
                Form1 form = Start();
                Log(form, "", "W1AW 12A 67 CT");
                foreach (string call in new[] { "W1AW", "K6XX", "N5DX", "K9CT" })
                    typeof(Form1).GetMethod("DXDataFromServer", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { "DX de K1TTT: 14025.0 " + call + " SS 2130Z" });
                Assert.True(WaitFor(() => form.lvDXSpot.Items.Count == 4));
                // The four rows come back in the reverse of the order they were sent, and column 4
                // holds the status: blank for the call in no list, then Watch, LoTW and Worked.
                Assert.Equal("K9CT:|N5DX:Watch|K6XX:LoTW|W1AW:Worked", string.Join("|", form.lvDXSpot.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text + ":" + i.SubItems[4].Text)));
            });
        }

        [Fact]
        public void EnterOnASpotFillsCallBandModeAndFrequency()
        {
            Run(() =>
            {
                Form1 form = Start();
                Spot(form, "7035.5", "K6XX", "SS 85 SV");
                form.lvDXSpot.Items[0].Selected = true;
                // Enter on the selected row, "\r", copies the spot to the entry: 7035.5 kHz
                // becomes 7.03550 with five decimals and band 40, and Variables.currentBand moves
                // to 40 as well.
                Raise(form.lvDXSpot, "OnKeyPress", new KeyPressEventArgs('\r'));
                Assert.Equal("K6XX 40 CW 7.03550", Entry(form, "Call Band Mode Frequency"));
                Assert.Equal("40 K6XX: SS 85 SV on 7.0355!", Variables.currentBand + " " + Text(form, "lblDialogue"));
            });
        }

        [Fact]
        public void NeededSpottedSectionIsMarkedShowsTheSpotAndTunesToIt()
        {
            Run(() =>
            {
                Form1 form = Start();
                Log(form, "", "W1AW 12A 67 CT");
                Spot(form, "14030.0", "K1ABC", "SS CT");
                Spot(form, "7035.5", "K6XX", "SS 85 SV");
                Label sv = Find<Label>(form, "lblSecSV");
                // CT is already worked through the logged contact, so a spot there keeps it
                // worked; SV is only spotted and gets the needed-spot colour; NTX is neither, so
                // it stays remaining.
                Assert.Equal(new[] { Variables.MultiplierColorWorked, Variables.MultiplierColorNeededSpot, Variables.MultiplierColorRemaining }, new[] { "CT", "SV", "NTX" }.Select(s => Find<Label>(form, "lblSec" + s).ForeColor));
                // Moving the mouse over the section label shows the spotted call, and a left click
                // fills the call, section and frequency from that spot.
                Raise(sv, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 1, 1, 0));
                Assert.Contains("Spotted: K6XX", Text(form, "lblPossibleDuplicates"));
                Raise(sv, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0));
                Assert.Equal("K6XX SV 7.03550", Entry(form, "Call Section Frequency"));
            });
        }

        [Fact]
        public void SpotLastAndSpotAndJumpOnEntry()
        {
            // An empty spot file makes the stub send no spots, so only the lines this test adds
            // reach the list.
            WithCluster("", port =>
            {
                Form1 form = Start();
                TelnetWorker.Port = port;
                TelnetWorker.LoginCall = "N0CALL";
                // The connection is opened directly from the static settings, and the window only
                // shows its text.
                MainWorker.telnetWorker.OpenTelnet();
                Menu(form, "dXSpottingToolStripMenuItem");
                Assert.True(WaitFor(() => Text(Window<frmDXSpotting>(), "txtClusterText").Contains("Hello")));
                Spot(form, "14030.0", "K9CT", "SS IL");
                Spot(form, "14010.0", "W7RN", "SS NV");
                Log(form, "14.02000", "W1AW 12A 67 CT");
                Find<Button>(form, "btnSpotLast").PerformClick();
                // Spot Last sends the last logged contact to the cluster, and it comes back at the
                // top of the list with the entry's 14.02000 shown as 14.0200.
                Assert.True(WaitFor(() => Column(form.lvDXSpot, 1).StartsWith("W1AW")));
                Assert.Equal("14.0200", form.lvDXSpot.Items[0].SubItems[2].Text);
                Menu(form, "spotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem");
                Menu(form, "jumpToNextSpotOnEntryDisableWhenRunningAFrequencyToolStripMenuItem");
                // With both options switched on through their menu items, logging spots the
                // contact and then jumps: from 14.020 the call box gets the 14030.0 spot's call.
                Log(form, "14.02000", "K6XX 5B 85 SV");
                Assert.True(WaitFor(() => Column(form.lvDXSpot, 1).StartsWith("K6XX")));
                Assert.Equal("K9CT", Entry(form, "Call"));
                // The keys begin with a space and no call, since the jump already put the spot's
                // call in the call box; after this contact at 14.030, the jump goes to the 14010.0
                // spot.
                Log(form, "14.03000", " 9A 12 IL");
                Assert.Equal("W7RN", Entry(form, "Call"));
            });
        }

        [Theory]
        [InlineData("VE3XYZ", "SS 12 ONE", "ONE")]
        [InlineData("VE7ABC", "cq test", "BC")]
        [InlineData("K6XX", "cq test", "SV")]
        [InlineData("W1AW", "cq CT?", "")]
        public void SpotSectionComesFromCommentElseHistoryElseCanadianCall(string call, string comment, string section)
        {
            Run(() =>
            {
                File.WriteAllText(Path.Combine(MainWorker.userPathSettings, "History.csv"), "K6XX,85,B,SV,Bob\nVE3XYZ,1,A,ONS,Al\n");
                HistoryFile.HistoryLookupEnabled = true;
                Spot(Start(), "14025.0", call, comment);
                Assert.Equal(section, DXFiltering.Spots[0].Section);
            });
        }

        [Theory]
        [InlineData("", "", "There is no contact")]
        [InlineData("W1AW 12A 67 CT", "", "without a frequency")]
        [InlineData("W1AW 12A 67 CT", "14.02000", "Not connected")]
        public void SpotLastSaysWhyItCanNotSpot(string contact, string frequency, string says)
        {
            Run(() =>
            {
                Form1 form = Start();
                // An empty contact logs nothing, which leaves the log with no contact at all.
                if (contact.Length > 0)
                    Log(form, frequency, contact);
                Find<Button>(form, "btnSpotLast").PerformClick();
                Assert.Contains(says, Text(form, "lblDialogue"));
            });
        }

        [Fact]
        public void BandMapLargeSpotsFormAndGraphShowTheSpots()
        {
            Run(() =>
            {
                Form1 form = Start();
                Spot(form, "14030.0", "K9CT", "SS IL");
                Spot(form, "7035.5", "K6XX", "SS SV");
                Spot(form, "14010.0", "W7RN", "SS NV");
                int clicked = 0;
                // Counts CompletedClicking so the test can check that one click raises it exactly
                // once; it is removed before the assertion so it does not stay on the static
                // event.
                SendingCompleteHandler count = () => clicked++;
                DXFiltering.CompletedClicking += count;
                Menu(form, "bandMapToolStripMenuItem");
                ListView map = Find<ListView>(Window<frmBandMap>(), "lvBandMap");
                // The band map lists only 20 m spots, from the lowest frequency up (14010.0 before
                // 14030.0); the 40 m spot is left out.
                Assert.Equal("W7RN K9CT", Column(map, 1));
                map.Items[1].Selected = true;
                Raise(map, "OnClick", EventArgs.Empty);
                DXFiltering.CompletedClicking -= count;
                Assert.Equal(1, clicked);
                Assert.Equal("K9CT 20 CW 14.03000", Entry(form, "Call Band Mode Frequency"));

                Menu(form, "largeDXSpotsFormToolStripMenuItem");
                ListView large = Find<ListView>(Window<frmBandMap>(), "lvBandMap");
                // The large form lists the spots of all bands, newest first, and a click there
                // also sets the band, to 40.
                Assert.Equal("W7RN K6XX K9CT", Column(large, 1));
                large.Items[1].Selected = true;
                Raise(large, "OnClick", EventArgs.Empty);
                Assert.Equal("K6XX 40", Entry(form, "Call Band"));

                Menu(form, "dXSpotsSummaryGraphToolStripMenuItem");
                // Field reads the graph's counts array; one 40 m spot and two 20 m spots give the
                // 1 and the 2.
                Assert.Equal(new[] { 0, 0, 1, 2, 0, 0, 0 }, Field<int[]>(Window<frmDXSpottingGraph2>(), "counts"));
            });
        }
    }
}
