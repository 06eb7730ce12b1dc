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

namespace ZalleDor.Tests
{
    public class ApiAndWebTests
    {
        private static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// Starts a stand-in from stubs/ (found above the test binaries, beside .git); it prints a line once it listens.
        /// </summary>
        private static Process Stub(string file, params object[] args)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');
            while (!Directory.Exists(dir + "/.git") && !File.Exists(dir + "/.git"))
                dir = Path.GetDirectoryName(dir);
            Process p = Process.Start(new ProcessStartInfo("python3", string.Join(" ", new object[] { dir + "/stubs/" + file }.Concat(args).Select(a => "\"" + a + "\"")))
                { UseShellExecute = false, RedirectStandardOutput = true });
            p.StandardOutput.ReadLine();
            return p;
        }

        private static void LogContact(Form1 form, string keys)
        {
            Ui.Type(form, "txtEntryCall", keys + "\r");
            Ui.WaitFor(() => !Ui.Field<System.ComponentModel.BackgroundWorker>(form, "backgroundWorker1").IsBusy && !form.accessingDatabase);
        }

        // Reads one line while the window keeps running: the server answers on the window's thread.
        private static string Next(StreamReader r)
        {
            Task<string> line = r.ReadLineAsync();
            Assert.True(Ui.WaitFor(() => line.IsCompleted), "no line from the API server");
            return line.Result;
        }

        private static string Ask(StreamReader r, StreamWriter w, string request)
        {
            w.Write(request + "\n");
            w.Flush();
            string line;
            while ((line = Next(r)).StartsWith("CHANGED "))
            {
            }
            return line;
        }

        /// <summary>
        /// Turns the API server on through its settings form and connects to it.
        /// </summary>
        private static TcpClient StartApi(Form1 form)
        {
            int port = FreePort();
            Ui.Answer(f =>
            {
                Ui.Find<CheckBox>(f, "chkServerEnabled").Checked = true;
                Ui.Find<NumericUpDown>(f, "numPort").Value = port;
                return Ui.Click(f, "OK");
            });
            Ui.Menu(form, "applicationProgramInterfaceAPIToolStripMenuItem");
            return new TcpClient("127.0.0.1", port);
        }

        private static void StopApi()
        {
            N3FJPTCP.Close();
            Variables.N3FJPTCPEnabled = false;
            RigInterface.strFrequency = "";
        }

        [Fact]
        public void ApiServerSetsReadsAndLogsTheEntryAndPushesChanges()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.StartForm();
                try
                {
                    using (TcpClient client = StartApi(form))
                    {
                        StreamReader r = new StreamReader(client.GetStream());
                        StreamWriter w = new StreamWriter(client.GetStream());
                        foreach (string set in new[] { "SET call W1AW", "SET txtEntrySerialNoR 12", "SET precedence A", "SET Check 67", "SET section CT" })
                            Assert.Equal("OK", Ask(r, w, set));
                        Assert.Equal("W1AW", Ui.Find<TextBox>(form, "txtEntryCall").Text);
                        Assert.Equal("VALUE txtEntryCheck 67", Ask(r, w, "GET check"));
                        Assert.Equal("LOGGED W1AW", Ask(r, w, "LOG"));
                        Assert.Equal("CT", QSOList.QSOlist.Single().fldSection);
                        Assert.Equal("VALUE txtEntryCall ", Ask(r, w, "GET call"));
                        RigInterface.strFrequency = "14.025";
                        Assert.Equal("FREQ 14.025", Ask(r, w, "FREQ"));
                        Assert.Equal("OK", Ask(r, w, "FREQ 7.030"));
                        Assert.StartsWith("Listening", N3FJPTCP.State);
                        Assert.Single(N3FJPTCP.ClientNames());
                        // A change made in the window is pushed as it happens.
                        Ui.Find<TextBox>(form, "txtEntryCall").Text = "K5ZD";
                        while (Next(r) != "CHANGED txtEntryCall K5ZD")
                        {
                        }
                    }
                }
                finally
                {
                    StopApi();
                }
            });
        }

        [Theory]
        [InlineData("SET call W1AW;GET call;LOG", "ERROR Please type a valid serial number")]
        [InlineData("SET call W1AW;LOG", "ERROR Please type a valid serial number")]
        [InlineData("SET lblBand 20", "ERROR no entry box")]
        [InlineData("GET txtEntryNothing", "ERROR no control")]
        [InlineData("FREQ 14,025", "ERROR the frequency")]
        [InlineData("TUNE 14025", "ERROR unknown request TUNE")]
        public void ApiServerRefusesWhatItCannotDo(string requests, string reply)
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.StartForm();
                try
                {
                    using (TcpClient client = StartApi(form))
                    {
                        StreamReader r = new StreamReader(client.GetStream());
                        StreamWriter w = new StreamWriter(client.GetStream());
                        string last = requests.Split(';').Select(q => Ask(r, w, q)).Aggregate((a, b) => a + " / " + b);
                        Assert.StartsWith(reply, last.Split(new[] { " / " }, StringSplitOptions.None).Last());
                        Assert.Empty(QSOList.QSOlist);
                    }
                }
                finally
                {
                    StopApi();
                }
            });
        }

        [Fact]
        public void TransferSendsTheLogAndCallTabAsksWhetherTheCountryWasWorked()
        {
            int port = FreePort();
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "{\"fldCall\": \"VE3XX\", \"fldCountryWorked\": \"Canada\"}\n");
            using (Process logger = Stub("logger.py", port, file))
            {
                try
                {
                    Ui.Run(() =>
                    {
                        N3FJPAPIClient.Port = port;
                        N3FJPAPIClient.CheckEntityOnCallTab = true;
                        N3FJPAPIClient.CloseClient();
                        Form1 form = Ui.StartForm();
                        LogContact(form, "W1AW 12A 67 CT");
                        LogContact(form, "K5ZD 13A 70 STX");
                        Ui.AnswerButton("OK");
                        Ui.Menu(form, "transferViaAPIToolStripMenuItem");
                        Assert.Equal(3, File.ReadAllLines(file).Length);
                        Assert.Contains("\"fldCall\": \"K5ZD\"", File.ReadAllText(file));

                        Ui.Find<TextBox>(form, "txtEntryCountryWorked").Text = "Canada";
                        Ui.Type(form, "txtEntryCall", "VE3ZZ ");
                        Assert.Contains("Canada is worked before in the other log (1 contacts)", Ui.Find<Label>(form, "lblDialogue").Text);
                    });
                }
                finally
                {
                    logger.Kill();
                    N3FJPAPIClient.CheckEntityOnCallTab = false;
                    N3FJPAPIClient.CloseClient();
                }
            }
        }

        [Fact]
        public void ApiClientSaysOnceAndQuicklyWhenTheOtherProgramIsNotRunning()
        {
            Ui.Run(() =>
            {
                N3FJPAPIClient.Port = FreePort();
                N3FJPAPIClient.CheckEntityOnCallTab = true;
                N3FJPAPIClient.CloseClient();
                Form1 form = Ui.StartForm();
                Label dialogue = Ui.Find<Label>(form, "lblDialogue");
                Stopwatch watch = Stopwatch.StartNew();
                List<string> said = new List<string>();
                for (int i = 0; i < 2; i++)
                {
                    dialogue.Text = "";
                    N3FJPAPIClient.CheckMasterFileForEntity("Canada", dialogue, "COUNTRYWORKED");
                    said.Add(dialogue.Text);
                }
                LogContact(form, "W1AW 12A 67 CT");
                Ui.Answer(f =>
                {
                    said.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(f));
                    return Ui.Click(f, "OK");
                });
                Ui.Menu(form, "transferViaAPIToolStripMenuItem");
                N3FJPAPIClient.CheckEntityOnCallTab = false;
                Assert.Contains("not answering", said[0]);
                Assert.Equal("", said[1]);
                Assert.Contains("not answering", said[2]);
                Assert.True(watch.ElapsedMilliseconds < 5000);
            });
        }

        private static int Uploads(int port)
        {
            string json = new WebClient { Proxy = null }.DownloadString("http://127.0.0.1:" + port + "/uploads");
            return json.Split(new[] { "\"path\"" }, StringSplitOptions.None).Length - 1;
        }

        [Fact]
        public void WebUploadSendsTheScoreEveryChosenMinutesAndOnUploadNow()
        {
            int port = FreePort();
            string uploads = Path.GetTempFileName();
            using (Process web = Stub("web.py", port, Path.GetTempFileName(), uploads))
            {
                try
                {
                    Ui.Run(() =>
                    {
                        Form1 form = Ui.StartForm();
                        LogContact(form, "W1AW 12A 67 CT");
                        Ui.Answer(f =>
                        {
                            Ui.Find<CheckBox>(f, "chkEnabled").Checked = true;
                            Ui.Find<TextBox>(f, "txtUrl").Text = "http://127.0.0.1:" + port + "/upload";
                            Ui.Find<TextBox>(f, "txtStation").Text = "K1ABC";
                            Ui.Find<NumericUpDown>(f, "numInterval").Value = 2;
                            return Ui.Click(f, "OK");
                        });
                        Ui.Menu(form, "webUploadContestStatusToolStripMenuItem");
                        MethodInfo tick = typeof(Form1).GetMethod("tmrMinute_Tick", BindingFlags.Instance | BindingFlags.NonPublic);
                        tick.Invoke(form, new object[] { null, EventArgs.Empty });
                        Ui.Pump(300);
                        Assert.Equal(0, Uploads(port));
                        tick.Invoke(form, new object[] { null, EventArgs.Empty });
                        Assert.True(Ui.WaitFor(() => WebContestStatusUploader.LastResult.Contains("OK")));
                        Assert.Equal(1, Uploads(port));
                        string sent = File.ReadAllText(uploads);
                        Assert.Contains("\"station\": \"K1ABC\"", sent);
                        Assert.Contains("\"value4\": \"2\"", sent);

                        string shown = "";
                        DateTime until = DateTime.Now.AddSeconds(10);
                        Ui.Answer(f => Ui.Click(f, "Upload now"));
                        Ui.Answer(f => ((shown = Ui.Find<Label>(f, "lblLastResult").Text).Contains("OK") || DateTime.Now > until) && Ui.Click(f, "OK"));
                        Ui.Menu(form, "otherOnlineScoreSitesToolStripMenuItem");
                        Assert.Contains("OK: 200", shown);
                        Assert.Equal(2, Uploads(port));
                    });
                }
                finally
                {
                    web.Kill();
                    WebContestStatusUploader.Enabled = false;
                }
            }
        }

        [Theory]
        [InlineData(false, 1, new[] { 0, 0, 0, 0 })]
        [InlineData(true, 3, new[] { 0, 0, 1, 1, 1, 2 })]
        [InlineData(true, 1, new[] { 1, 2 })]
        public void WebUploadKeepsToItsIntervalAndOnlyWhileOn(bool enabled, int minutes, int[] after)
        {
            int port = FreePort();
            using (Process web = Stub("web.py", port, Path.GetTempFileName()))
            {
                try
                {
                    Ui.Run(() =>
                    {
                        WebContestStatusUploader.Enabled = enabled;
                        WebContestStatusUploader.IntervalMinutes = minutes;
                        WebContestStatusUploader.Url = "http://127.0.0.1:" + port + "/upload";
                        WebContestStatusUploader.LoadPreferences();
                        int before = 0;
                        foreach (int expected in after)
                        {
                            WebContestStatusUploader.LastResult = "";
                            WebContestStatusUploader.MinuteTick();
                            // An upload ends by telling its result; without one there is nothing to wait for.
                            Ui.WaitFor(() => WebContestStatusUploader.LastResult != "", expected > before ? 5000 : 200);
                            Assert.Equal(expected, Uploads(port));
                            before = expected;
                        }
                    });
                }
                finally
                {
                    web.Kill();
                    WebContestStatusUploader.Enabled = false;
                }
            }
        }
    }
}
