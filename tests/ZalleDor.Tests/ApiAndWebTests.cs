/*
 * End-to-end tests of the log's API server, its API client and the web score uploader, each run
 * inside the Ui helpers' Run. WithApi turns the server on through its settings dialog and connects
 * over TCP. It then hands the body an ask function that sends one request and returns the first
 * reply that is not a pushed CHANGED line. WithStub starts a python3 script from the repository's
 * stubs folder on a free port and waits for its first output line. Afterwards it always kills the
 * script and turns off the upload and call-tab settings, which are static and would otherwise
 * carry into later tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;
using static ZalleDor.Tests.Ui;

namespace ZalleDor.Tests
{
    public class ApiAndWebTests
    {
        /// <summary>
        /// Port 0 asks the system for any unused loopback port; the listener is stopped at once so
        /// the caller can bind that number itself.
        /// </summary>
        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        // Runs the body with a stand-in from stubs/ (beside .git above the test binaries) on a free port.
        private static void WithStub(string file, Action<int> body, params string[] args)
        {
            // Walks up from the folder of the test binaries until one holds .git, whether as a
            // folder or as a file; that folder is the repository root where stubs/ is looked up.
            string dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            while (!Directory.Exists(dir + "/.git") && !File.Exists(dir + "/.git"))
                dir = Path.GetDirectoryName(dir);
            int port = FreePort();
            // Every argument, script path and port included, is wrapped in double quotes so a path
            // with spaces stays one argument; logger.py, port 5000 and one temp file give
            // "<root>/stubs/logger.py" "5000" "<temp file>".
            string line = string.Join(" ", new[] { dir + "/stubs/" + file, port.ToString() }.Concat(args).Select(a => "\"" + a + "\""));
            using (Process p = Process.Start(new ProcessStartInfo("python3", line) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                // The read blocks until the script prints its first line, so the body never
                // connects before the script is listening.
                p.StandardOutput.ReadLine(); // said once it listens
                N3FJPAPIClient.CloseClient();
                try { Run(() => body(port)); }
                finally
                {
                    p.Kill();
                    WebContestStatusUploader.Enabled = N3FJPAPIClient.CheckEntityOnCallTab = false;
                }
            }
        }

        // Reads a line while the window runs: the server answers on the window's thread.
        private static string Next(StreamReader r)
        {
            // WaitFor polls until the asynchronous read completes, failing the assertion instead
            // of hanging; Result is read only after completion, so it does not block.
            Task<string> line = r.ReadLineAsync();
            Assert.True(WaitFor(() => line.IsCompleted), "no line from the API server");
            return line.Result;
        }

        // Starts the log, turns its API server on through the settings form and connects to it.
        private static void WithApi(Action<Form1, Func<string, string>, StreamReader> body)
        {
            Run(() =>
            {
                Form1 form = StartForm();
                int port = FreePort();
                // The handler for the settings dialog is given before the menu item that opens it
                // is clicked; it ticks the server on, enters the chosen port and presses OK.
                Answer(f =>
                {
                    Find<CheckBox>(f, "chkServerEnabled").Checked = true;
                    Find<NumericUpDown>(f, "numPort").Value = port;
                    return Click(f, "OK");
                });
                Menu(form, "applicationProgramInterfaceAPIToolStripMenuItem");
                TcpClient client = new TcpClient("127.0.0.1", port);
                StreamReader r = new StreamReader(client.GetStream());
                // AutoFlush sends each request as soon as it is written, ending in a bare line
                // feed.
                StreamWriter w = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
                try
                {
                    // The reply to a request: pushed changes before it are passed over.
                    body(form, q =>
                    {
                        w.WriteLine(q);
                        string line;
                        // The empty loop body discards pushed CHANGED lines until a real reply
                        // arrives.
                        while ((line = Next(r)).StartsWith("CHANGED "))
                        {
                        }
                        return line;
                    }, r);
                }
                finally
                {
                    // Closing the socket and the server and clearing the flag in finally keeps a
                    // failed assertion from leaving the server on for the next test.
                    client.Close();
                    N3FJPTCP.Close();
                    Variables.N3FJPTCPEnabled = false;
                }
            });
        }

        [Fact]
        public void ApiServerSetsReadsAndLogsTheEntryAndPushesChanges()
        {
            WithApi((form, ask, r) =>
            {
                // Boxes are named here in several ways, short, in either case or by the full box
                // name; the GET reply below gives the full name txtEntryCheck.
                string[] entry = { "SET call W1AW", "SET txtEntrySerialNoR 12", "SET precedence A", "SET Check 67", "SET section CT" };
                foreach (string set in entry)
                    Assert.Equal("OK", ask(set));
                Assert.Equal("VALUE txtEntryCheck 67", ask("GET check"));
                Assert.Equal("LOGGED W1AW", ask("LOG"));
                // Sending the same entry again must make LOG refuse it as a duplicate, leaving
                // exactly one contact in the list.
                foreach (string set in entry)
                    ask(set);
                Assert.StartsWith("ERROR W1AW is a duplicate", ask("LOG"));
                Assert.Equal("CT", QSOList.QSOlist.Single().fldSection);
                // After a contact is logged, the call box reads back empty: the reply is the box
                // name followed by nothing.
                Assert.Equal("VALUE txtEntryCall ", ask("GET call"));
                RigInterface.strFrequency = "14.025";
                Assert.Equal("FREQ 14.025", ask("FREQ"));
                RigInterface.strFrequency = "";
                Assert.Equal("OK", ask("FREQ 7.030"));
                // A change made in the window is pushed as it happens.
                Find<TextBox>(form, "txtEntryCall").Text = "K5ZD";
                // Lines are read until the push for the new text arrives, skipping any other
                // pushes; if it never comes, Next fails once WaitFor gives up.
                while (Next(r) != "CHANGED txtEntryCall K5ZD")
                {
                }
            });
        }

        [Theory]
        [InlineData("SET call W1AW;LOG", "ERROR Please type a valid serial number")]
        [InlineData("SET lblBand 20", "ERROR no entry box")]
        [InlineData("FREQ 14,025", "ERROR the frequency")]
        [InlineData("TUNE 14025", "ERROR unknown request TUNE")]
        public void ApiServerRefusesWhatItCannotDo(string requests, string reply)
        {
            WithApi((form, ask, r) =>
            {
                // The semicolon-separated requests are sent in order and only the last reply is
                // checked; the first case sets a call and then logs with no serial number.
                // Assert.Empty shows none of them logged a contact.
                Assert.StartsWith(reply, requests.Split(';').Select(ask).ToList().Last());
                Assert.Empty(QSOList.QSOlist);
            });
        }

        [Fact]
        public void TransferSendsTheLogAndCallTabAsksWhetherTheCountryWasWorked()
        {
            string file = Path.GetTempFileName();
            // The file starts with one line; three are expected after the transfer, one more for
            // each of the two logged contacts.
            File.WriteAllText(file, "{\"fldCall\": \"VE3XX\", \"fldCountryWorked\": \"Canada\"}\n");
            WithStub("logger.py", port =>
            {
                N3FJPAPIClient.Port = port;
                N3FJPAPIClient.CheckEntityOnCallTab = true;
                Form1 form = StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                LogContact(form, "K5ZD 13A 70 STX");
                AnswerButton("OK");
                Menu(form, "transferViaAPIToolStripMenuItem");
                Assert.Equal(3, File.ReadAllLines(file).Length);

                Find<TextBox>(form, "txtEntryCountryWorked").Text = "Canada";
                Ui.Type(form, "txtEntryCall", "VE3ZZ ");
                // The check reports asynchronously, so the label is polled for the country taken
                // from the file together with its count there.
                Assert.True(WaitFor(() => Find<Label>(form, "lblDialogue").Text.Contains("Canada is worked before in the other log (contacts: 1)")));
            }, file);
        }

        [Fact]
        public void ApiClientSaysOnceAndQuicklyWhenTheOtherProgramIsNotRunning()
        {
            Run(() =>
            {
                N3FJPAPIClient.Port = FreePort();
                N3FJPAPIClient.CheckEntityOnCallTab = true;
                N3FJPAPIClient.CloseClient();
                Form1 form = StartForm();
                Label dialogue = Find<Label>(form, "lblDialogue");
                Stopwatch watch = Stopwatch.StartNew();
                List<string> said = new List<string>();
                // The loop's step clears the label after each check, so the second reading holds
                // only what the second call wrote.
                for (int i = 0; i < 2; i++, dialogue.Text = "")
                {
                    N3FJPAPIClient.CheckMasterFileForEntity("Canada", dialogue, "COUNTRYWORKED");
                    Pump();
                    said.Add(dialogue.Text);
                }
                N3FJPAPIClient.CheckEntityOnCallTab = false;
                LogContact(form, "W1AW 12A 67 CT");
                Answer(f =>
                {
                    // Reads the message form's private msgbox_text field by reflection to record
                    // what the transfer said before its OK is clicked.
                    said.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f));
                    return Click(f, "OK");
                });
                Menu(form, "transferViaAPIToolStripMenuItem");
                Assert.Contains("not answering", said[0]);
                // The second check must say nothing, and the whole run, including the failed
                // transfer, must finish within five seconds.
                Assert.Equal("", said[1]);
                Assert.Contains("not answering", said[2]);
                Assert.True(watch.ElapsedMilliseconds < 5000);
            });
        }

        [Fact]
        public void WebUploadSendsTheScoreEveryChosenMinutesAndOnUploadNow()
        {
            string uploads = Path.GetTempFileName();
            WithStub("web.py", port =>
            {
                Form1 form = StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                Answer(f =>
                {
                    Find<CheckBox>(f, "chkEnabled").Checked = true;
                    Find<TextBox>(f, "txtUrl").Text = "http://127.0.0.1:" + port + "/upload";
                    Find<TextBox>(f, "txtStation").Text = "K1ABC";
                    Find<NumericUpDown>(f, "numInterval").Value = 1;
                    return Click(f, "OK");
                });
                Menu(form, "webUploadContestStatusToolStripMenuItem");
                // Calls the main form's private minute-timer handler directly, so one minute
                // passes without waiting for the timer.
                typeof(Form1).GetMethod("tmrMinute_Tick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.True(WaitFor(() => WebContestStatusUploader.LastResult.Contains("OK")));
                // The uploads file is web.py's second extra argument; one upload of the station
                // and contest must already be in it.
                Assert.Contains("\"station\": \"K1ABC\", \"contest\": \"ARRL-SS-", File.ReadAllText(uploads));

                string shown = "";
                DateTime until = DateTime.Now.AddSeconds(10);
                Answer(f => Click(f, "Upload now"));
                // The second handler returns false until the label shows OK or ten seconds have
                // passed, then clicks OK; shown keeps the last text it read.
                Answer(f => ((shown = Find<Label>(f, "lblLastResult").Text).Contains("OK") || DateTime.Now > until) && Click(f, "OK"));
                Menu(form, "otherOnlineScoreSitesToolStripMenuItem");
                Assert.Contains("OK: 200", shown);
                // Two lines are expected, one from the minute tick and one from Upload now.
                Assert.Equal(2, File.ReadAllLines(uploads).Length);
            }, Path.GetTempFileName(), uploads);
        }

        /// <summary>
        /// Each character stands for one MinuteTick, 1 meaning an upload was tried. With a 3-minute
        /// interval "001001" has the upload come on every third tick, the first only after a full
        /// interval; with 1 minute it comes on every tick; switched off, none.
        /// </summary>
        [Theory]
        [InlineData(false, 1, "000")]
        [InlineData(true, 3, "001001")]
        [InlineData(true, 1, "11")]
        public void WebUploadKeepsToItsIntervalAndOnlyWhileOn(bool enabled, int minutes, string uploads)
        {
            Run(() =>
            {
                WebContestStatusUploader.Enabled = enabled;
                WebContestStatusUploader.IntervalMinutes = minutes;
                // Nothing listens on a fresh free port, so every tried upload ends in a result
                // containing Failed.
                WebContestStatusUploader.Url = "http://127.0.0.1:" + FreePort() + "/upload";
                WebContestStatusUploader.LoadPreferences();
                string made = "";
                foreach (char expected in uploads)
                {
                    WebContestStatusUploader.LastResult = "";
                    WebContestStatusUploader.MinuteTick();
                    // Each upload tells its result, here that nothing listens at the address.
                    made += WaitFor(() => WebContestStatusUploader.LastResult.Contains("Failed"), expected == '1' ? 5000 : 200) ? "1" : "0";
                }
                // The static setting is turned off before the assertion, so a failing assertion
                // cannot leave uploads on for later tests.
                WebContestStatusUploader.Enabled = false;
                Assert.Equal(uploads, made);
            });
        }
    }
}
