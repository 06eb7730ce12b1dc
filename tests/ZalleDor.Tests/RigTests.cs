/*
 * Tests the rig interface against a radio.py process reached through a serial path under /tmp, and
 * the Winkey and CW state. WithRadio finds radio.py by walking up from the test directory, starts
 * it with a frequency and mode, waits for the path to appear, runs the body, and then restores the
 * static rig settings, ends the process and deletes its files. WithForm adds a Ui.Run and a Form1,
 * closing the rig port before Ui disposes the form; ChooseRig drives the rig dialog. The tests
 * check that a saved choice reopens at start, that polling fills frequency, band and mode, that
 * spot clicks and ChangeFrequency tune the radio, and that a missing or lost radio leaves polling
 * off.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using Xunit;
using static ZalleDor.Tests.Ui;

namespace ZalleDor.Tests
{
    /// <summary>
    /// The rig interface against stubs/radio.py (the test run has LD_PRELOAD on the serial shim),
    /// and the keyers' state and events.
    /// </summary>
    public class RigTests
    {
        /// <summary>
        /// Runs the body beside a radio stand-in of its own, then puts the shared settings back.
        /// </summary>
        private static void WithRadio(long hz, string mode, Action<string, Process> body)
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // BaseDirectory ends with a slash, and GetDirectoryName of such a path returns that
            // same directory, so the slash is trimmed to make each step go up one level.
            while (!File.Exists(Path.Combine(root, "stubs", "radio.py")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            // An eight-hex-digit random suffix keeps each test's serial path and shim file apart
            // from any other run's.
            string link = "/tmp/ttyRIG-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            string shim = link + ".so";
            Process radio = Process.Start(new ProcessStartInfo("python3", $"{root}/stubs/radio.py {link} --freq {hz} --mode {mode} --shim {shim}") { UseShellExecute = false });
            try
            {
                // Waits up to 400 × 50 ms, 20 seconds, for radio.py to create the path.
                for (int i = 0; i < 400 && !File.Exists(link); i++)
                    System.Threading.Thread.Sleep(50);
                Assert.True(File.Exists(link), "the radio stand-in did not start");
                body(link, radio);
            }
            finally
            {
                // Restored here as well as by Ui.Run because the ChangeFrequency theory uses
                // WithRadio without Run.
                RigInterface.RigName = "None";
                RigInterface.ComPort = "";
                RigInterface.PollingInterval = 500;
                Variables.currentBand = "20";
                Variables.currentMode = "CW";
                // The radio-gone test ends the process itself, so it is killed only if still
                // running, and waited for before its files are deleted.
                if (!radio.HasExited)
                    radio.Kill();
                radio.WaitForExit();
                File.Delete(link);
                File.Delete(shim);
            }
        }

        private static RigInterface Rig(Form1 form) => Field<RigInterface>(form, "RFI");

        /// <summary>
        /// Form1 with the radio stand-in beside it; the rig is closed before the form goes.
        /// </summary>
        private static void WithForm(long hz, string mode, Action<Form1, string, Process> body)
        {
            // The radio process is started outside Ui.Run, so it lives through the whole UI run,
            // and the port is closed before Run disposes the form.
            WithRadio(hz, mode, (link, radio) => Run(() =>
            {
                Form1 form = StartForm();
                try { body(form, link, radio); }
                finally { Rig(form).ClosePort(); }
            }));
        }

        private static void ChooseRig(Form1 form, int rig, string port)
        {
            Menu(form, "mnuShowRigInterface");
            Form dialog = form.formRigInterface;
            // Index 1 chooses the rig that reports itself as "CAT" and index 0 the "None" choice,
            // as the missing-rig theory checks.
            Find<ComboBox>(dialog, "cboRig").SelectedIndex = rig;
            Find<ComboBox>(dialog, "cboPort").Text = port;
            // A 100 ms polling interval is saved with the choice and read back at the next start.
            Find<NumericUpDown>(dialog, "numInterval").Value = 100;
            Click(dialog, "Open");
        }

        [Fact]
        public void RigInterfaceOpensClosesAndReopensAtStart()
        {
            WithForm(14025000, "3", (form, link, radio) =>
            {
                // Opening starts polling and writes the chosen port into Settings.xml.
                ChooseRig(form, 1, link);
                Assert.True(RigInterface.PollingRig);
                Assert.Contains(link, File.ReadAllText(MainWorker.userPathSettings + "/Settings.xml"));
                Click(form.formRigInterface, "Close");
                Assert.False(RigInterface.PollingRig);
                form.Dispose();

                // A new start reads the saved choice and opens the port again.
                RigInterface.RigName = "None";
                // With the statics cleared, only LoadSettings can bring back the port and
                // interval, so the new form reopening the port proves they were saved.
                RigInterface.ComPort = "";
                MainWorker.LoadSettings();
                form = StartForm();
                Assert.True(RigInterface.PollingRig);
                Assert.Equal(link, RigInterface.ComPort);
                Assert.Equal(100, RigInterface.PollingInterval);
                Rig(form).ClosePort();
            });
        }

        [Fact]
        public void PollingFillsFrequencyBandAndMode()
        {
            WithForm(7025000, "3", (form, link, radio) =>
            {
                ChooseRig(form, 1, link);
                // The radio's 7025000 Hz shows as "7.02500" MHz, giving band 40; the mode the
                // radio starts with, "3", shows as CW.
                Assert.True(WaitFor(() => Find<TextBox>(form, "txtEntryFrequency").Text == "7.02500"));
                Assert.Equal("40", Find<TextBox>(form, "txtEntryBand").Text);
                Assert.Equal("CW", Find<TextBox>(form, "txtEntryMode").Text);
                Assert.Equal("40", Variables.currentBand);
                Assert.True(WaitFor(() => Find<Label>(form, "lblUserFrequency").Text == "7.02500", 3000));
            });
        }

        [Fact]
        public void SpotClickTunesTheRadio()
        {
            WithForm(7025000, "3", (form, link, radio) =>
            {
                ChooseRig(form, 1, link);
                ListView spots = Find<ListView>(form, "lvDXSpot");
                spots.Visible = true;
                // Sub-item 2 carries the spot frequency the click tunes to.
                spots.Items.Add(new ListViewItem(new[] { "K1ABC", "K1ABC", "14.25000", "CQ SS" }));
                spots.Items[0].Selected = true;
                Raise(spots, "OnClick", EventArgs.Empty);
                // The next poll reads back what the radio was told: 14.25 MHz, upper sideband.
                Assert.True(WaitFor(() => RigInterface.strFrequency == "14.25000"));
                Assert.True(WaitFor(() => Variables.currentMode == "SSB"));
                // 14.25 MHz also moves the band to 20 and checks the phone menu item.
                Assert.Equal("20", Variables.currentBand);
                Assert.True(Field<ToolStripMenuItem>(form, "mnuModePH").Checked);
            });
        }

        private static string AskRadio(string link, string command)
        {
            // A separate port is opened after the rig has closed its own, and ReadTimeout makes a
            // silent radio fail the test with a timeout instead of hanging.
            using (SerialPort port = new SerialPort(link, 9600) { ReadTimeout = 1000 })
            {
                port.Open();
                port.Write(command);
                // ReadTo drops the ";" terminator, so the reply compares as, for example,
                // "FA00003550000".
                return port.ReadTo(";");
            }
        }

        [Theory]
        [InlineData(3.55, true, false, "FA00003550000", "MD3")]   // 80 m CW segment
        [InlineData(3850, false, false, "FA00003850000", "MD1")]  // 80 m phone, in kHz: lower sideband
        [InlineData(5.3305, true, false, "FA00005330500", "MD2")] // 60 m is upper sideband
        [InlineData(21.3, true, false, "FA00021300000", "MD2")]
        [InlineData(14.01, true, true, "FA00014010000", "MD5")]   // the mode kept
        [InlineData(0, true, false, "FA00007025000", "MD5")]      // no frequency: the radio is left alone
        public void ChangeFrequencySendsTheSegmentsMode(double frequency, bool inMHz, bool keepMode, string fa, string md)
        {
            // The radio starts at 7025000 Hz and mode "5", which the zero-frequency and kept-mode
            // rows expect to see unchanged.
            WithRadio(7025000, "5", (link, radio) =>
            {
                RigInterface rig = new RigInterface();
                RigInterface.RigName = "CAT";
                RigInterface.ComPort = link;
                // ChangeFrequency needs an open rig; the rig is closed again before AskRadio opens
                // the same path.
                Assert.True(rig.OpenPort());
                RigInterface.ChangeFrequency(frequency, inMHz, keepMode);
                rig.ClosePort();
                // FA carries the frequency in Hz as eleven digits: 3850 kHz, given with inMHz
                // false, is 3850000 Hz, which reads "00003850000".
                Assert.Equal(fa, AskRadio(link, "FA;"));
                Assert.Equal(md, AskRadio(link, "MD;"));
            });
        }

        [Theory]
        [InlineData(1, "/tmp/no-such-rig")]
        [InlineData(0, "")]
        public void AMissingOrNoRigLeavesPollingOff(int rig, string port)
        {
            WithForm(14025000, "3", (form, link, radio) =>
            {
                // Only a failed CAT port raises a dialog, which the queued OK closes.
                if (rig == 1)
                    AnswerButton("OK");
                // The "None" case opens the real radio path, so only the rig choice keeps polling
                // off.
                ChooseRig(form, rig, port.Length > 0 ? port : link);
                // Pumping gives any poll a chance to start and fill the frequency before the
                // checks.
                Pump(200);
                Assert.False(RigInterface.PollingRig);
                Assert.Equal(rig == 1 ? "CAT" : "None", RigInterface.RigName);
                Assert.Contains(rig == 1 ? "did not open" : "No rig", Find<Label>(form.formRigInterface, "lblStatus").Text);
                Assert.Equal("", Find<TextBox>(form, "txtEntryFrequency").Text);
            });
        }

        [Fact]
        public void RadioGoneEndsPolling()
        {
            WithForm(14025000, "3", (form, link, radio) =>
            {
                ChooseRig(form, 1, link);
                Assert.True(RigInterface.PollingRig);
                // Ending the radio process breaks the open port while polling runs.
                radio.Kill();
                radio.WaitForExit();
                // The pseudo-terminal hangs up: the port fails, polling ends and the frequency goes.
                Assert.True(WaitFor(() => !RigInterface.PollingRig));
                Assert.Contains("failed", RigInterface.Status);
                Assert.True(WaitFor(() => !Find<Label>(form, "lblUserFrequency").Visible, 3000));
            });
        }

        [Fact]
        public void WinkeyEchoShowsAndItsCompletionLogsTheContact()
        {
            Run(() =>
            {
                Form1 form = StartForm();
                // No carriage return, so typing alone fills the fields without logging the
                // contact.
                Ui.Type(form, "txtEntryCall", "W1AW 12A 67 CT");
                // With this flag set, the end of a sent message logs the waiting contact.
                CW.NeedToEnterContact = true;
                foreach (byte b in new byte[] { 0xC4, (byte)'W', (byte)'1', 0xC0 })
                    Winkey.Received(b);
                // The echoed characters show on the small dialogue label.
                Assert.Equal("W1", Find<Label>(form, "lblSmallDialogue").Text);
                Assert.True(WaitFor(() => QSOList.QSOlist.Count == 1));
                // The test expects this byte to set the label to "WPM = 25".
                Winkey.Received(0x80 | 15);
                Assert.Equal("WPM = 25", Find<Label>(form, "lblSmallDialogue").Text);

                // A change of mode stops the sending: the contact the message would have logged is
                // dropped, though its fields are still filled.
                Ui.Type(form, "txtEntryCall", "K2XYZ 3B 88 NLI");
                CW.NeedToEnterContact = true;
                // Marks a message as being sent, so the mode change below has something to stop.
                CW.processingCWBuffer = true;
                Winkey.Received(0xC4);
                Menu(form, "mnuModePH");
                Winkey.Received(0xC0);
                // After the pump the sending flag is off, the call box keeps K2XYZ and the log
                // still holds only W1AW.
                Pump(300);
                Assert.False(CW.processingCWBuffer);
                Assert.Equal("K2XYZ", Find<TextBox>(form, "txtEntryCall").Text);
                Assert.Single(QSOList.QSOlist);
                Variables.currentMode = "CW";
            });
        }
    }
}
