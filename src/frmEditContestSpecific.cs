using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mono.Data.Sqlite;

namespace ZalleDor
{
    /// <summary>
    /// Edits one loaded contact. Save writes it back to the log file (a TCP network client's is kept
    /// by the server) and stamps the edit marker so the other stations sharing the file reload;
    /// Cancel leaves it as it was.
    /// </summary>
    public class frmEditContestSpecific : Form
    {
        // The fields shown, each in a box named after it, and their captions.
        private static readonly string[] Names = { "fldCall", "fldSerialNoR", "fldPrecedence", "fldCheck", "fldSection", "fldSerialNoS", "fldBand", "fldMode", "fldFrequency", "fldDateStr", "fldTimeOnStr", "fldComments" };
        private static readonly string[] Captions = { "Call", "Serial received", "Precedence", "Check", "Section", "Serial sent", "Band", "Mode", "Frequency (MHz)", "Date (yyyy/mm/dd)", "Time on (hh:mm)", "Comments" };
        private readonly int primaryKey;

        public frmEditContestSpecific(int primaryKey)
        {
            this.primaryKey = primaryKey;
            Text = "Edit Contact " + primaryKey;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, Names.Length * 28 + 60);
            for (int i = 0; i < Names.Length; i++)
            {
                Controls.Add(new Label { Text = Captions[i], Location = new Point(12, 15 + i * 28), AutoSize = true });
                Controls.Add(new TextBox { Name = Names[i], Location = new Point(150, 12 + i * 28), Width = 235, CharacterCasing = i < 5 ? CharacterCasing.Upper : CharacterCasing.Normal });
            }
            Button save = new Button { Name = "btnSave", Text = "&Save", Location = new Point(220, ClientSize.Height - 38) };
            Button cancel = new Button { Name = "btnCancel", Text = "&Cancel", Location = new Point(310, ClientSize.Height - 38), DialogResult = DialogResult.Cancel };
            save.Click += Save_Click;
            Controls.AddRange(new Control[] { save, cancel });
            AcceptButton = save;
            CancelButton = cancel;
            // A TCP network client has the contact only as loaded.
            VariablesQSORecord loaded = QSOList.QSOlist.Find(r => r.fldPrimaryKey == primaryKey);
            save.Enabled = loaded != null;
            for (int i = 0; save.Enabled && i < Names.Length; i++)
                Controls[Names[i]].Text = Convert.ToString(Field(Names[i]).GetValue(loaded));
        }

        private static FieldInfo Field(string name)
        {
            return typeof(VariablesQSORecord).GetField(name);
        }

        private void Save_Click(object sender, EventArgs e)
        {
            // The boxes pass the check a new contact passes: band from the frequency when the
            // band is cleared, date and time in the log's forms.
            VariablesQSORecord edited = new VariablesQSORecord();
            foreach (string name in Names)
                Field(name).SetValue(edited, Controls[name].Text.Trim());
            ADIF.FinalCheckBeforeAdding(ref edited);
            if (edited.fldCall.Length == 0)
            {
                MessageBox.Show("A contact needs a call.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The loaded copy follows too: a TCP network station sends the edit on from it.
            VariablesQSORecord loaded = QSOList.QSOlist.Find(r => r.fldPrimaryKey == primaryKey);
            for (int i = 0; loaded != null && i < Names.Length; i++)
                Field(Names[i]).SetValue(loaded, Field(Names[i]).GetValue(edited));
            if (!NetworkLogging.TCPNetworkLogging || !NetworkLogging.TCPNetworkClient)
            {
                using (SqliteConnection connection = AccessDatabaseManager.NewConnection(MainWorker.userPathFile))
                using (SqliteCommand command = new SqliteCommand("update tblcontacts set " + string.Join(", ", Names.Select(n => n + " = @" + n)) + " where fldPrimaryKey = @key", connection))
                {
                    command.Parameters.AddWithValue("@key", primaryKey);
                    foreach (string name in Names)
                        command.Parameters.AddWithValue("@" + name, Field(name).GetValue(edited));
                    command.ExecuteNonQuery();
                }
                MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
                Backup.needToBackup = true;
            }
            DialogResult = DialogResult.OK;
        }
    }
}
