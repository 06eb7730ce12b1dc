/*
 * Drives the program's station network over loopback TCP: band, mode and chat sharing between
 * Form1 and extra NetworkBandAndChat links in this process, reconnecting after the server
 * restarts, the logging transactions a server records and passes on, a client catching up on
 * contacts, and frames that arrive cut or joined. Every test runs its body through WithNetwork,
 * which sets the static network settings for a fresh port, runs the body on the Ui thread, and
 * then stops every link and puts the statics back. Link records each extra station in the shared
 * links list, so cleanup still reaches it when an assertion throws. Each wait pumps the UI
 * thread's messages while it polls the condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;
using static ZalleDor.Tests.Ui;

namespace ZalleDor.Tests
{
    public class NetworkTests
    {
        /// <summary>
        /// Tests run one after another (parallelization is off for the assembly), so one static
        /// list serves every test; WithNetwork empties it after each body.
        /// </summary>
        private static readonly List<NetworkBandAndChat> links = new List<NetworkBandAndChat>();

        // The body runs with the network settings on a free 127.0.0.1 port; after it every link stops.
        private static void WithNetwork(bool tcpLogging, bool client, Action<int> body)
        {
            int port = ApiAndWebTests.FreePort();
            NetworkLogging.TCPNetworkLogging = tcpLogging;
            NetworkLogging.TCPNetworkClient = client;
            NetworkBandAndChat.ServerName = "127.0.0.1";
            NetworkBandAndChat.ServerPort = port;
            NetworkBandAndChat.thisClientName = "RUN";
            // A short reconnect interval lets the client in the restart test reconnect well within
            // WaitFor's five seconds; the finally sets it back to 2000.
            NetworkBandAndChat.ReconnectMilliseconds = 100;
            Run(() =>
            {
                try
                {
                    body(port);
                }
                finally
                {
                    // The body runs inside Ui.Run, so this finally comes before Run disposes the
                    // open forms; each Form1's own link in its NBaC field is gathered here while
                    // the form still exists, so it is stopped too.
                    links.AddRange(Application.OpenForms.OfType<Form1>().Select(f => Field<NetworkBandAndChat>(f, "NBaC")));
                    links.ForEach(l => l.StopService());
                    links.Clear();
                    // The chained assignment turns logging, client mode and the network functions
                    // off together.
                    NetworkLogging.TCPNetworkLogging = NetworkLogging.TCPNetworkClient = NetworkBandAndChat.NetworkFunctionsEnabled = false;
                    NetworkBandAndChat.thisClientName = Dns.GetHostName();
                    NetworkBandAndChat.ReconnectMilliseconds = 2000;
                }
            });
        }

        // Another station in this process.
        private static NetworkBandAndChat Link(bool server, int port, string name)
        {
            NetworkBandAndChat link = new NetworkBandAndChat();
            // The link joins the list before Start, so it is stopped in cleanup even if Start
            // throws.
            links.Add(link);
            link.Start(server, "127.0.0.1", port, name);
            return link;
        }

        // The band the link knows station to be on, or null.
        private static string Band(NetworkBandAndChat link, string station)
        {
            // Locking the dictionary itself keeps the ContainsKey check and the read together.
            lock (link.Stations)
                return link.Stations.ContainsKey(station) ? link.Stations[station][0] : null;
        }

        private static void Wait(Func<bool> condition)
        {
            // WaitFor gives up after its default five seconds, and the assertion then fails the
            // test.
            Assert.True(WaitFor(condition));
        }

        private static string Ntwk(string kind, string data)
        {
            // The data goes in exactly as given, so callers pass either a string already built by
            // CreateStringRecord or a short literal such as the key for DELETE or the CHECK
            // counts.
            return "<BOR><NTWK><FROM>X</FROM><TRANSACTION>" + kind + "</TRANSACTION><XMLDATA>" + data + "</XMLDATA><EOR>";
        }

        private static string Ntwk(string kind, VariablesQSORecord qso)
        {
            return Ntwk(kind, NetworkLogging.CreateStringRecord(qso));
        }

        private static VariablesQSORecord Record(string transaction)
        {
            // Tag takes the XMLDATA part of a received transaction, and ParseStringRecord turns it
            // back into a record so its fields can be compared.
            return NetworkLogging.ParseStringRecord(NetworkBandAndChat.Tag(transaction, "XMLDATA"));
        }

        private static VariablesQSORecord Qso(string call, string section, string station, int key = 0)
        {
            // Every record is 20 m CW; key 0 is used for ADD, while EDIT passes the key of the row
            // it targets.
            return new VariablesQSORecord { fldPrimaryKey = key, fldCall = call, fldSection = section, fldBand = "20", fldMode = "CW", fldStation = station, fldDateStr = "2026/11/07", fldTimeOnStr = "21:00" };
        }

        private static bool Listed(Form1 form, string call)
        {
            // Matches the fifth sub-item, index 4, which these tests use as the call column of the
            // log list.
            return Find<ListView>(form, "listView1").Items.Cast<ListViewItem>().Any(i => i.SubItems[4].Text == call);
        }

        [Fact]
        public void NetworkSettingsAreSavedAndTheFormListsStationsAndChats()
        {
            WithNetwork(false, false, port =>
            {
                Form1 form = StartForm();
                Menu(form, "mnuShowFormNetwork");
                Form net = Application.OpenForms.OfType<frmNetworkDisplay>().Single();
                // Enabling the network and saving makes the form's own station listen, as the
                // status label checked next shows.
                Find<CheckBox>(net, "chkNetworkEnabled").Checked = true;
                Find<TextBox>(net, "txtStationName").Text = "RUN1";
                Click(net, "Save");
                Assert.Contains("listening", Find<Label>(net, "lblStatus").Text);
                // Clearing the name and reloading shows that both the station name and the port
                // were saved; with a port of 50000 the expected text would be "RUN1 50000".
                NetworkBandAndChat.thisClientName = "";
                MainWorker.LoadSettings();
                Assert.Equal("RUN1 " + port, NetworkBandAndChat.thisClientName + " " + NetworkBandAndChat.ServerPort);

                string heard = null;
                // A client link that connects to the form's listener.
                NetworkBandAndChat mult = Link(false, port, "MULT2");
                mult.NewMessage += (m, to, from) => heard = from + ": " + m;
                Wait(mult.ClientConnectionStatus);
                mult.SendBandAndMode("40", "PH");
                // In the stations list, sub-item 1 holds the band and sub-item 2 the mode.
                Wait(() => Find<ListView>(net, "lvStations").Items.Cast<ListViewItem>().Any(i => i.Text == "MULT2" && i.SubItems[1].Text == "40" && i.SubItems[2].Text == "PH"));
                net.Controls.Find("txtChat", true)[0].Text = "QRV on 40";
                Click(net, "Send");
                Wait(() => heard == "RUN1: QRV on 40");
                mult.SendChat("need ND");
                Wait(() => Find<TextBox>(net, "txtChatLog").Text.Contains("MULT2: need ND"));
                // A chat from another station is also shown on the main form's dialogue label.
                Assert.Equal("need ND", Find<Label>(form, "lblDialogue").Text);
                // Moving the form to 40 m reaches MULT2; because MULT2 already reported 40, the
                // main form then warns of the overlap.
                Menu(form, "mnuBand40");
                Wait(() => Band(mult, "RUN1") == "40");
                Wait(() => Find<Label>(form, "lblDialogue").Text == "Careful, MULT2 is also on 40!");
            });
        }

        [Fact]
        public void StationsShareBandsAndSpotsAndAClientReconnects()
        {
            WithNetwork(false, false, port =>
            {
                StartForm();
                List<string> heard = new List<string>();
                // Two links in this process: run listens and mult connects to it.
                NetworkBandAndChat run = Link(true, port, "RUN"), mult = Link(false, port, "MULT");
                run.SendBandAndMode("20", "CW");
                // The handlers are attached before mult reports the shared band and sends the
                // spot, so both events are caught.
                mult.NewBandOverlap += heard.Add;
                run.NewDXSpot += heard.Add;
                // Each side must have seen the other before the shared band is reported.
                Wait(() => Band(mult, "RUN") != null && Band(run, "MULT") != null);
                mult.SendBandAndMode("20", "CW");
                mult.SendDXSpot("K1AR 14025.0");
                Wait(() => heard.Contains("RUN") && heard.Contains("K1AR 14025.0"));

                // Stopping the server must show up on the client as a lost connection before the
                // server is restarted on the same port.
                run.StopService();
                Wait(() => !mult.ClientConnectionStatus());
                run.Start(true, "127.0.0.1", port, "RUN");
                // After reconnecting, the client's band reaches the server again.
                Wait(() => mult.ClientConnectionStatus() && Band(run, "MULT") == "20");
                mult.StopService();
                // Stopping the client removes it from the server's station table.
                Wait(() => Band(run, "MULT") == null);
            });
        }

        [Fact]
        public void TheServerLogsEveryStationsTransactionsAndPassesThemOn()
        {
            // Logging is on and client mode is off, so the form is the server and mult is a client
            // that receives what the server passes on.
            WithNetwork(true, false, port =>
            {
                Form1 form = StartForm();
                List<string> got = new List<string>();
                NetworkBandAndChat mult = Link(false, port, "MULT");
                mult.NewNetworkTransaction += got.Add;
                Wait(mult.ClientConnectionStatus);

                // The trailing carriage return enters the contact.
                Ui.Type(form, "txtEntryCall", "W1AW 12A 67 CT\r");
                // The server's own contact is both passed to the client and listed locally.
                Wait(() => got.Count == 1 && Listed(form, "W1AW"));
                Assert.True(Field<bool>(form, "TCPEntryVerified"));
                // The first contact stored gets primary key 1.
                Assert.Equal(1, Record(got[0]).fldPrimaryKey);

                VariablesQSORecord k2xx = Qso("K2XX", "ENY", "MULT");
                // The comments hold the frame and tag delimiters, an ampersand and non-ASCII text;
                // the next checks need them to come back unchanged through the server.
                k2xx.fldComments = "a<EOR>b & </XMLDATA> ÄÖ 日本";
                mult.SendFromClientToServer(Ntwk("ADD", k2xx));
                Wait(() => got.Count == 2 && Listed(form, "K2XX"));
                Assert.Equal(k2xx.fldComments, Record(got[1]).fldComments);
                // Two contacts are now in the database and the points label reads 8.
                Assert.Equal("2 8", MainWorker.CheckQSOCount(MainWorker.userPathFile) + " " + Find<Label>(form, "lblQSOPoints").Text);
                // Traced: W1AW has key 1 and K2XX key 2, so the EDIT changes K2XX's section to NLI
                // and DELETE "1" removes W1AW; with both passed on, the client has heard four
                // transactions.
                mult.SendFromClientToServer(Ntwk("EDIT", Qso("K2XX", "NLI", "MULT", 2)));
                mult.SendFromClientToServer(Ntwk("DELETE", "1"));
                Wait(() => got.Count == 4 && !Listed(form, "W1AW"));
                // Re-reading the table shows one row left, with the edited section.
                MainWorker.RetrieveTempRecordsQuery(MainWorker.userPathFile, "select * from tblcontacts");
                Assert.Equal("NLI", QSOListTemp.QSOlistTemp.Single().fldSection);
            });
        }

        [Fact]
        public void AClientSendsItsContactToTheServerAndCatchesUpWhenBehind()
        {
            // Logging and client mode are both on, so the form is a client named RUN connecting to
            // the SERVER link.
            WithNetwork(true, true, port =>
            {
                Form1 form = StartForm();
                List<string> got = new List<string>();
                NetworkBandAndChat run = Link(true, port, "SERVER");
                run.NewNetworkTransaction += got.Add;
                Wait(() => Band(run, "RUN") != null);
                // On a client, entering a contact only sends an ADD to the server: it is neither
                // verified nor in the local list until the server answers.
                Ui.Type(form, "txtEntryCall", "W1AW 12A 67 CT\r");
                Wait(() => got.Any(t => t.Contains("<TRANSACTION>ADD")));
                Assert.False(Field<bool>(form, "TCPEntryVerified"));
                Assert.Empty(QSOList.QSOlist);

                // The sent record keeps the form's station name; the server sends it back with key
                // 1, and the form then logs it and marks it verified.
                VariablesQSORecord w1aw = Record(got.Last());
                Assert.Equal("RUN", w1aw.fldStation);
                w1aw.fldPrimaryKey = 1;
                run.Broadcast(Ntwk("ADD", w1aw));
                Wait(() => Field<bool>(form, "TCPEntryVerified") && Listed(form, "W1AW"));

                // The CHECK claims two contacts, up to key 2, while the client holds one, so the
                // client asks for the log.
                run.Broadcast(Ntwk("CHECK", "<COUNT>2</COUNT><LAST>2</LAST>"));
                Wait(() => got.Any(t => t.Contains("<TRANSACTION>LOG")));
                // The LOG answer carries both contacts, leaving the client with K2XX listed and a
                // count of 2.
                run.Broadcast(Ntwk("LOG", NetworkLogging.CreateStringLog(new[] { w1aw, Qso("K2XX", "ENY", "SERVER", 2) })));
                Wait(() => Listed(form, "K2XX") && MainWorker.CCounter == 2);
                // Running the check timer's handler sends a CHECK request to the server.
                CoreTests.Handler(form, "tmrTCPCheckRequest_Tick");
                Wait(() => got.Any(t => t.EndsWith("<CHECK><EOR>")));

                // An edit on a client goes to the server.
                Answer(f =>
                {
                    // Queued before the edit dialog opens; Ui's timer hands the dialog to this
                    // answer, which changes the section and saves.
                    Find<TextBox>(f, "fldSection").Text = "NLI";
                    return Click(f, "Save");
                });
                // Item 0 is expected to be K2XX, since the EDIT checked below carries that call.
                Find<ListView>(form, "listView1").Items[0].Selected = true;
                CoreTests.Handler(form, "listView1_Click");
                Find<Button>(form, "btnEdit").PerformClick();
                Wait(() => got.Any(t => t.Contains("<TRANSACTION>EDIT") && Record(t).fldCall + Record(t).fldSection == "K2XXNLI"));
            });
        }

        [Fact]
        public void FramesCutOrJoinedInTheStreamArriveWhole()
        {
            WithNetwork(false, false, port =>
            {
                StartForm();
                List<string> got = new List<string>();
                // Only this link's message events are collected; the raw socket below plays the
                // other station.
                Link(true, port, "RUN").NewMessage += (m, to, from) => got.Add(m);
                using (TcpClient raw = new TcpClient("127.0.0.1", port))
                {
                    // Two frames in one write, the second (the one for this station) cut inside a character.
                    byte[] bytes = Encoding.UTF8.GetBytes("<BOR><MSG><FROM>M</FROM><TO>OTHER</TO><TEXT>no</TEXT><EOR><BOR><MSG><FROM>M</FROM><TO>RUN</TO><TEXT>d&lt;é</TEXT><EOR>");
                    // The last 13 bytes are the 12 ASCII bytes of the closing TEXT and EOR tags
                    // plus the last byte of the two-byte é, so the first write ends halfway
                    // through that character.
                    raw.GetStream().Write(bytes, 0, bytes.Length - 13);
                    // Pumping gives the server time to read the incomplete frame before the rest
                    // comes.
                    Pump(100);
                    raw.GetStream().Write(bytes, bytes.Length - 13, 13);
                    // Only the frame addressed to RUN reaches NewMessage; the one for OTHER does
                    // not.
                    Wait(() => got.Count == 1);
                }
                // The escaped &lt; arrives as "<" and the split é is put back together.
                Assert.Equal("d<é", got[0]);
            });
        }
    }
}
