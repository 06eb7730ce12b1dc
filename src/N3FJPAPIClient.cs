using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace ZalleDor
{
    /// <summary>
    /// The link to the other logging program's API, with the same framing as this program's API server:
    /// one request line, one reply line.
    ///   ADD fldCall=W1AW&lt;tab&gt;fldBand=20&lt;tab&gt;… -> OK, or DUPE when that program has the contact already
    ///   CHECK COUNTRYWORKED Canada                 -> YES count, or NO
    /// </summary>
    public static class N3FJPAPIClient
    {
        public static string Host = "127.0.0.1";
        public static int Port = 1100;
        /// <summary>On call tab, ask the other program whether the country was worked before.</summary>
        public static bool CheckEntityOnCallTab;

        // Short, so that a program that is not running never holds up the log window.
        private const int ConnectTimeoutMs = 500, ReplyTimeoutMs = 2000;
        private static TcpClient client;
        private static StreamReader reader;
        private static StreamWriter writer;
        // Set once the call tab has said the program is not running, until it answers again.
        private static bool toldNotRunning;
        private static DateTime nextCallTabTry = DateTime.MinValue;

        private static bool Connect()
        {
            if (client != null)
                return true;
            TcpClient c = new TcpClient();
            try
            {
                if (!c.ConnectAsync(Host, Port).Wait(ConnectTimeoutMs))
                    throw new TimeoutException();
            }
            catch (Exception)
            {
                c.Close();
                return false;
            }
            c.ReceiveTimeout = c.SendTimeout = ReplyTimeoutMs;
            client = c;
            reader = new StreamReader(c.GetStream(), Encoding.UTF8);
            writer = new StreamWriter(c.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
            return true;
        }

        /// <summary>
        /// Sends one request and returns the reply line, or null when the program cannot be reached.
        /// </summary>
        private static string Request(string line)
        {
            // A kept link that the other side has closed since the last request gets one fresh try;
            // a program that does not answer in time gets none.
            for (int attempt = 0; attempt < 2; attempt++)
            {
                if (!Connect())
                    return null;
                try
                {
                    writer.Write(line + "\n");
                    string reply = reader.ReadLine();
                    if (reply != null)
                        return reply;
                }
                catch (IOException ex)
                {
                    SocketException timeout = ex.InnerException as SocketException;
                    if (timeout != null && (timeout.SocketErrorCode == SocketError.TimedOut || timeout.SocketErrorCode == SocketError.WouldBlock))
                    {
                        Disconnect();
                        return null;
                    }
                }
                Disconnect();
            }
            return null;
        }

        private static string NotRunning()
        {
            return "The other logging program is not answering at " + Host + ":" + Port + ". Is it running, with its API on?";
        }

        private static string Clean(string text)
        {
            return (text ?? "").Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }

        /// <summary>
        /// Sends the log's contacts to the other program: every one when all is "TRUE", else the last.
        /// </summary>
        public static void AddDirect(string all)
        {
            List<VariablesQSORecord> records = all == "TRUE" ? QSOList.QSOlist.ToList() : QSOList.QSOlist.Skip(QSOList.QSOlist.Count - 1).ToList();
            if (records.Count == 0)
            {
                MessageBox.Show("The log has no contacts to send.", "Transfer via API");
                return;
            }
            int added = 0, dupes = 0;
            Cursor.Current = Cursors.WaitCursor;
            foreach (VariablesQSORecord r in records)
            {
                string fields = string.Join("\t", MainWorker.RecordFields.Select(f => f.Name + "=" + Clean(Convert.ToString(f.GetValue(r), CultureInfo.InvariantCulture))));
                string reply = Request("ADD " + fields);
                if (reply == null)
                {
                    Cursor.Current = Cursors.Default;
                    MessageBox.Show(NotRunning() + "\r\n\r\n" + added + " of " + records.Count + " contacts were sent.", "Transfer via API");
                    return;
                }
                if (reply.StartsWith("OK"))
                    added++;
                else if (reply.StartsWith("DUPE"))
                    dupes++;
            }
            Cursor.Current = Cursors.Default;
            MessageBox.Show("Contacts sent to the other logging program: " + added + " new, " + dupes + " it had already, "
                + (records.Count - added - dupes) + " refused.", "Transfer via API");
        }

        /// <summary>
        /// Asks the other program whether the entity was worked before and adds its answer to the dialogue.
        /// The call tab fills the entity's box after this call, so the question waits until the tab's work
        /// is done and then takes the box (txtEntry + field); the entity given stands in for an empty box.
        /// </summary>
        public static void CheckMasterFileForEntity(string entity, Label dialogue, string field)
        {
            // Not asked for, or the program did not answer a moment ago: the call tab must not wait.
            if (!CheckEntityOnCallTab || DateTime.Now < nextCallTabTry)
                return;
            Form form = dialogue.FindForm();
            if (form == null || !form.IsHandleCreated)
            {
                Ask(entity, dialogue, field);
                return;
            }
            Control box = form.Controls.Find("txtEntry" + field, true).FirstOrDefault();
            form.BeginInvoke(new Action(() => Ask(box != null && box.Text.Trim().Length > 0 ? box.Text : entity, dialogue, field)));
        }

        private static void Ask(string entity, Label dialogue, string field)
        {
            entity = Clean(entity).Trim();
            if (entity.Length == 0 || dialogue.IsDisposed)
                return;
            string reply = Request("CHECK " + field + " " + entity);
            string answer;
            if (reply == null)
            {
                nextCallTabTry = DateTime.Now.AddSeconds(10);
                if (toldNotRunning)
                    return;
                toldNotRunning = true;
                answer = NotRunning();
            }
            else
            {
                toldNotRunning = false;
                string[] words = reply.Split(' ');
                if (words[0] == "YES")
                    answer = entity + " is worked before in the other log (contacts: " + (words.Length > 1 ? words[1] : "?") + ").";
                else if (words[0] == "NO")
                    answer = entity + " is not in the other log yet: a new one!";
                else
                    answer = "The other logging program says: " + reply;
            }
            dialogue.Text = dialogue.Text.Length > 0 ? dialogue.Text + "\r\n" + answer : answer;
        }

        /// <summary>
        /// Closes the link; the next request opens a new one and may say again that the program is not running.
        /// </summary>
        public static void CloseClient()
        {
            Disconnect();
            toldNotRunning = false;
            nextCallTabTry = DateTime.MinValue;
        }

        private static void Disconnect()
        {
            if (client != null)
                client.Close();
            client = null;
            reader = null;
            writer = null;
        }
    }
}
