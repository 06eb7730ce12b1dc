using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    public class NetworkTests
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
        /// Sets the network settings for the body and puts them back after, stopping every link.
        /// </summary>
        private static void WithNetwork(bool tcpLogging, bool client, Action<int, List<NetworkBandAndChat>> body)
        {
            int port = FreePort();
            List<NetworkBandAndChat> links = new List<NetworkBandAndChat>();
            NetworkLogging.TCPNetworkLogging = tcpLogging;
            NetworkLogging.TCPNetworkClient = client;
            NetworkBandAndChat.ServerName = "127.0.0.1";
            NetworkBandAndChat.ServerPort = port;
            NetworkBandAndChat.thisClientName = "RUN";
            NetworkBandAndChat.ReconnectMilliseconds = 100;
            try
            {
                body(port, links);
            }
            finally
            {
                foreach (Form1 f in Application.OpenForms.OfType<Form1>())
                    links.Add(Ui.Field<NetworkBandAndChat>(f, "NBaC"));
                links.ForEach(l => l.StopService());
                NetworkLogging.TCPNetworkLogging = NetworkLogging.TCPNetworkClient = NetworkBandAndChat.NetworkFunctionsEnabled = false;
                NetworkBandAndChat.thisClientName = Dns.GetHostName();
                NetworkBandAndChat.ReconnectMilliseconds = 2000;
            }
        }

        private static NetworkBandAndChat Link(List<NetworkBandAndChat> links, bool server, int port, string name)
        {
            NetworkBandAndChat link = new NetworkBandAndChat();
            links.Add(link);
            link.Start(server, "127.0.0.1", port, name);
            return link;
        }

        private static string Ntwk(string kind, string data)
        {
            return "<BOR><NTWK><FROM>X</FROM><TRANSACTION>" + kind + "</TRANSACTION><XMLDATA>" + data + "</XMLDATA><EOR>";
        }

        private static VariablesQSORecord Qso(string call, string section, string station)
        {
            return new VariablesQSORecord { fldCall = call, fldSection = section, fldBand = "20", fldMode = "CW", fldStation = station, fldDateStr = "2026/11/07", fldTimeOnStr = "21:00", fldPoints = 2 };
        }

        private static bool Listed(Form1 form, string call)
        {
            return Ui.Find<ListView>(form, "listView1").Items.Cast<ListViewItem>().Any(i => i.SubItems[4].Text == call);
        }

        [Fact]
        public void NetworkSettingsAreSavedAndTheFormListsStationsAndChats()
        {
            Ui.Run(() => WithNetwork(false, false, (port, links) =>
            {
                Form1 form = Ui.StartForm();
                Ui.Menu(form, "mnuShowFormNetwork");
                Form net = Application.OpenForms.OfType<frmNetworkDisplay>().Single();
                Ui.Find<CheckBox>(net, "chkNetworkEnabled").Checked = true;
                Ui.Find<TextBox>(net, "txtStationName").Text = "RUN1";
                Ui.Find<RadioButton>(net, "radServer").Checked = true;
                Ui.Click(net, "Save");
                Assert.Contains("listening", Ui.Find<Label>(net, "lblStatus").Text);
                NetworkBandAndChat.thisClientName = "";
                NetworkBandAndChat.NetworkFunctionsEnabled = false;
                MainWorker.LoadSettings();
                Assert.Equal("RUN1", NetworkBandAndChat.thisClientName);
                Assert.True(NetworkBandAndChat.NetworkFunctionsEnabled);
                Assert.Equal(port, NetworkBandAndChat.ServerPort);

                string heard = null;
                NetworkBandAndChat mult = new NetworkBandAndChat();
                links.Add(mult);
                mult.NewMessage += (m, to, from) => heard = from + ": " + m;
                mult.SendBandAndMode("40", "PH");
                mult.Start(false, "127.0.0.1", port, "MULT2");
                ListView stations = Ui.Find<ListView>(net, "lvStations");
                Assert.True(Ui.WaitFor(() => stations.Items.Cast<ListViewItem>().Any(i => i.Text == "MULT2" && i.SubItems[1].Text == "40" && i.SubItems[2].Text == "PH")));
                Ui.Find<TextBox>(net, "txtChat").Text = "QRV on 40";
                Ui.Click(net, "Send");
                Assert.True(Ui.WaitFor(() => heard == "RUN1: QRV on 40"));
                mult.SendChat("need ND");
                Assert.True(Ui.WaitFor(() => Ui.Find<TextBox>(net, "txtChatLog").Text.Contains("MULT2: need ND")));
                Assert.Equal("need ND", Ui.Find<Label>(form, "lblDialogue").Text);
                // This station goes to 40, where MULT2 is.
                Ui.Menu(form, "mnuBand40");
                Assert.True(Ui.WaitFor(() => mult.Stations["RUN1"][0] == "40"));
                Assert.True(Ui.WaitFor(() => Ui.Find<Label>(form, "lblDialogue").Text == "Careful, MULT2 is also on 40!"));
            }));
        }

        [Fact]
        public void StationsShareBandsChatAndSpotsAndAClientReconnects()
        {
            Ui.Run(() => WithNetwork(false, false, (port, links) =>
            {
                Ui.StartForm();
                List<string> heard = new List<string>();
                NetworkBandAndChat run = Link(links, true, port, "RUN");
                run.SendBandAndMode("20", "CW");
                NetworkBandAndChat mult = new NetworkBandAndChat();
                links.Add(mult);
                run.NewBandOverlap += s => heard.Add("run overlap " + s);
                mult.NewBandOverlap += s => heard.Add("mult overlap " + s);
                mult.NewMessage += (m, to, from) => heard.Add(from + " says " + m);
                run.NewDXSpot += s => heard.Add("spot " + s);
                mult.SendBandAndMode("40", "CW");
                mult.Start(false, "127.0.0.1", port, "MULT");
                Assert.True(Ui.WaitFor(() => run.Stations.ContainsKey("MULT") && mult.Stations.ContainsKey("RUN") && heard.Count == 1));
                Assert.StartsWith("127.0.0.1 says Connected to 127.0.0.1", heard[0]);
                heard.Clear();

                mult.SendBandAndMode("20", "CW");
                run.SendChat("73");
                mult.SendDXSpot("K1AR 14025.0");
                Assert.True(Ui.WaitFor(() => heard.Count == 4));
                Assert.Equal(new[] { "mult overlap RUN", "run overlap MULT", "RUN says 73", "spot K1AR 14025.0" }, heard.OrderBy(h => h));

                run.StopService();
                Assert.True(Ui.WaitFor(() => !mult.ClientConnectionStatus()));
                run.Start(true, "127.0.0.1", port, "RUN");
                Assert.True(Ui.WaitFor(() => mult.ClientConnectionStatus() && run.Stations.ContainsKey("MULT")));
                mult.StopService();
                Assert.True(Ui.WaitFor(() => !run.Stations.ContainsKey("MULT")));
            }));
        }

        [Fact]
        public void TheServerLogsEveryStationsTransactionsAndPassesThemOn()
        {
            Ui.Run(() => WithNetwork(true, false, (port, links) =>
            {
                Form1 form = Ui.StartForm();
                List<string> got = new List<string>();
                NetworkBandAndChat mult = Link(links, false, port, "MULT");
                mult.NewNetworkTransaction += got.Add;
                Assert.True(Ui.WaitFor(mult.ClientConnectionStatus));

                Ui.Type(form, "txtEntryCall", "W1AW 12A 67 CT\r");
                Assert.True(Ui.WaitFor(() => got.Count == 1 && Listed(form, "W1AW")));
                Assert.True(Ui.Field<bool>(form, "TCPEntryVerified"));
                Assert.Equal(1, NetworkLogging.ParseStringRecord(NetworkBandAndChat.Tag(got[0], "XMLDATA")).fldPrimaryKey);

                VariablesQSORecord k2xx = Qso("K2XX", "ENY", "MULT");
                mult.SendFromClientToServer(Ntwk("ADD", NetworkLogging.CreateStringRecord(k2xx)));
                Assert.True(Ui.WaitFor(() => got.Count == 2 && Listed(form, "K2XX")));
                Assert.Equal(2, MainWorker.CheckQSOCount(MainWorker.userPathFile));
                Assert.Equal("8", Ui.Find<Label>(form, "lblQSOPoints").Text);
                k2xx.fldPrimaryKey = 2;
                k2xx.fldSection = "NLI";
                mult.SendFromClientToServer(Ntwk("EDIT", NetworkLogging.CreateStringRecord(k2xx)));
                mult.SendFromClientToServer(Ntwk("DELETE", "1"));
                Assert.True(Ui.WaitFor(() => got.Count == 4 && !Listed(form, "W1AW")));
                MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, "select * from tblcontacts");
                Assert.Equal("NLI", QSOListTemp.QSOlistTemp.Single().fldSection);
                Assert.Contains("<TRANSACTION>DELETE</TRANSACTION><XMLDATA>1<", got[3]);
            }));
        }

        [Fact]
        public void AClientSendsItsContactToTheServerAndCatchesUpWhenBehind()
        {
            Ui.Run(() => WithNetwork(true, true, (port, links) =>
            {
                Form1 form = Ui.StartForm();
                // No server yet: the contact is refused, not lost.
                string refused = null;
                Ui.Answer(f => { refused = f.Text; return Ui.Click(f, "OK"); });
                Ui.Type(form, "txtEntryCall", "W1AW 12A 67 CT\r");
                Assert.True(Ui.WaitFor(() => refused == "TCP Server Connection Lost"));

                List<string> got = new List<string>();
                NetworkBandAndChat run = Link(links, true, port, "SERVER");
                run.NewNetworkTransaction += got.Add;
                Assert.True(Ui.WaitFor(() => run.Stations.ContainsKey("RUN")));
                form.EscReset();
                Ui.Type(form, "txtEntryCall", "W1AW 12A 67 CT\r");
                Assert.True(Ui.WaitFor(() => got.Any(t => t.Contains("<TRANSACTION>ADD"))));
                Assert.False(Ui.Field<bool>(form, "TCPEntryVerified"));
                Assert.Empty(QSOList.QSOlist);

                VariablesQSORecord w1aw = NetworkLogging.ParseStringRecord(NetworkBandAndChat.Tag(got.Last(), "XMLDATA"));
                Assert.Equal("RUN", w1aw.fldStation);
                w1aw.fldPrimaryKey = 1;
                run.Broadcast(Ntwk("ADD", NetworkLogging.CreateStringRecord(w1aw)));
                Assert.True(Ui.WaitFor(() => Ui.Field<bool>(form, "TCPEntryVerified") && Listed(form, "W1AW")));

                VariablesQSORecord k2xx = Qso("K2XX", "ENY", "SERVER");
                k2xx.fldPrimaryKey = 2;
                run.Broadcast(Ntwk("CHECK", "<COUNT>2</COUNT><LAST>2</LAST>"));
                Assert.True(Ui.WaitFor(() => got.Any(t => t.Contains("<TRANSACTION>LOG"))));
                run.Broadcast(Ntwk("LOG", NetworkLogging.CreateStringLog(new[] { w1aw, k2xx })));
                Assert.True(Ui.WaitFor(() => Listed(form, "K2XX") && MainWorker.CCounter == 2));
            }));
        }

        [Fact]
        public void TwoStationsOnOneLogFileSeeEachOthersContacts()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.StartForm();
                // The other station writes to the same file through a connection of its own.
                MainWorker.AddRecord(Qso("K2XX", "ENY", "OTHER"), 0);
                Assert.True(Ui.WaitFor(() => Listed(form, "K2XX")));
                NetworkLogging.DeleteRecord(MainWorker.userPathFile, 1);
                MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, true);
                Assert.True(Ui.WaitFor(() => !Listed(form, "K2XX")));
            });
        }

        [Theory]
        [InlineData("one<EOR>two & </XMLDATA>")]
        [InlineData("ÄÖ 日本 \"q\" 'a'")]
        public void RecordsAndFramesCrossTheLinkWhole(string comment)
        {
            Ui.Run(() => WithNetwork(false, false, (port, links) =>
            {
                Ui.StartForm();
                List<string> got = new List<string>();
                NetworkBandAndChat run = Link(links, true, port, "RUN");
                run.NewNetworkTransaction += got.Add;
                run.NewMessage += (m, to, from) => got.Add(m);
                VariablesQSORecord qso = Qso("W1AW", "CT", "MULT");
                qso.fldComments = comment;
                using (TcpClient raw = new TcpClient("127.0.0.1", port))
                {
                    // Two frames in one write, one frame cut inside a character, one not meant for us.
                    byte[] bytes = Encoding.UTF8.GetBytes(Ntwk("ADD", NetworkLogging.CreateStringRecord(qso)) +
                        "<BOR><MSG><FROM>M</FROM><TO>ALL</TO><TEXT>" + comment.Replace("&", "&amp;").Replace("<", "&lt;") + "</TEXT><EOR>" +
                        "<BOR><MSG><FROM>M</FROM><TO>OTHER</TO><TEXT>no</TEXT><EOR><BOR><MSG><FROM>M</FROM><TO>RUN</TO><TEXT>dé</TEXT><EOR>");
                    int cut = bytes.Length - 13;
                    raw.GetStream().Write(bytes, 0, cut);
                    Ui.Pump(100);
                    raw.GetStream().Write(bytes, cut, bytes.Length - cut);
                    Assert.True(Ui.WaitFor(() => got.Count == 3));
                }
                VariablesQSORecord back = NetworkLogging.ParseStringRecord(NetworkBandAndChat.Tag(got[0], "XMLDATA"));
                Assert.Equal(comment, back.fldComments);
                Assert.Equal(2, back.fldPoints);
                Assert.Equal(new[] { comment, "dé" }, got.Skip(1));
            }));
        }
    }
}
