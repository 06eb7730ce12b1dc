using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mono.Data.Sqlite;

namespace ZalleDor
{
    /// <summary>
    /// Edits one contact of the log file. Save writes it back and stamps the edit marker so the
    /// other stations sharing the file reload; Cancel leaves it as it was.
    /// </summary>
    public class frmEditContestSpecific : Form
    {
        // The fields shown, with their captions; each box is named after its field.
        private static readonly string[,] Fields =
        {
            { "fldCall", "Call" }, { "fldSerialNoR", "Serial received" }, { "fldPrecedence", "Precedence" },
            { "fldCheck", "Check" }, { "fldSection", "Section" }, { "fldSerialNoS", "Serial sent" }, { "fldBand", "Band" },
            { "fldMode", "Mode" }, { "fldFrequency", "Frequency (MHz)" }, { "fldDateStr", "Date (yyyy/mm/dd)" },
            { "fldTimeOnStr", "Time on (hh:mm)" }, { "fldComments", "Comments" },
        };
        private readonly int primaryKey;

        public frmEditContestSpecific(int primaryKey)
        {
            this.primaryKey = primaryKey;
            Text = "Edit Contact " + primaryKey;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(400, Fields.GetLength(0) * 28 + 60);
            for (int i = 0; i < Fields.GetLength(0); i++)
            {
                Controls.Add(new Label { Text = Fields[i, 1], Location = new Point(12, 15 + i * 28), AutoSize = true });
                Controls.Add(new TextBox { Name = Fields[i, 0], Location = new Point(150, 12 + i * 28), Width = 235, CharacterCasing = i < 5 ? CharacterCasing.Upper : CharacterCasing.Normal });
            }
            Button save = new Button { Name = "btnSave", Text = "&Save", Location = new Point(220, ClientSize.Height - 38) };
            Button cancel = new Button { Name = "btnCancel", Text = "&Cancel", Location = new Point(310, ClientSize.Height - 38), DialogResult = DialogResult.Cancel };
            save.Click += Save_Click;
            Controls.AddRange(new Control[] { save, cancel });
            AcceptButton = save;
            CancelButton = cancel;
            LoadRecord();
        }

        private string Columns()
        {
            return string.Join(", ", Enumerable.Range(0, Fields.GetLength(0)).Select(i => Fields[i, 0]));
        }

        private void LoadRecord()
        {
            using (SqliteConnection connection = AccessDatabaseManager.NewConnection(MainWorker.userPathFile))
            using (SqliteCommand command = new SqliteCommand("select " + Columns() + " from tblcontacts where fldPrimaryKey = @key", connection))
            {
                command.Parameters.AddWithValue("@key", primaryKey);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    if (!reader.Read())
                    {
                        Text = "Contact " + primaryKey + " is no longer in the log";
                        Controls["btnSave"].Enabled = false;
                        return;
                    }
                    for (int i = 0; i < Fields.GetLength(0); i++)
                        Controls[Fields[i, 0]].Text = Convert.ToString(reader[Fields[i, 0]]);
                }
            }
        }

        private void Save_Click(object sender, EventArgs e)
        {
            // The boxes go through the same check as a new contact: band from the frequency when
            // the band is cleared, date and time in the log's forms.
            VariablesQSORecord edited = new VariablesQSORecord();
            for (int i = 0; i < Fields.GetLength(0); i++)
                typeof(VariablesQSORecord).GetField(Fields[i, 0]).SetValue(edited, Controls[Fields[i, 0]].Text.Trim());
            ADIF.FinalCheckBeforeAdding(ref edited);
            if (edited.fldCall.Length == 0)
            {
                MessageBox.Show("A contact needs a call.", "Edit Contact", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            using (SqliteConnection connection = AccessDatabaseManager.NewConnection(MainWorker.userPathFile))
            using (SqliteCommand command = new SqliteCommand("update tblcontacts set " + string.Join(", ", Enumerable.Range(0, Fields.GetLength(0)).Select(i => Fields[i, 0] + " = @" + Fields[i, 0])) + " where fldPrimaryKey = @key", connection))
            {
                command.Parameters.AddWithValue("@key", primaryKey);
                for (int i = 0; i < Fields.GetLength(0); i++)
                    command.Parameters.AddWithValue("@" + Fields[i, 0], typeof(VariablesQSORecord).GetField(Fields[i, 0]).GetValue(edited));
                command.ExecuteNonQuery();
            }
            // The loaded copy follows, as a TCP network station sends it on from the list.
            VariablesQSORecord loaded = QSOList.QSOlist.Find(r => r.fldPrimaryKey == primaryKey);
            if (loaded != null)
            {
                for (int i = 0; i < Fields.GetLength(0); i++)
                    typeof(VariablesQSORecord).GetField(Fields[i, 0]).SetValue(loaded, typeof(VariablesQSORecord).GetField(Fields[i, 0]).GetValue(edited));
            }
            MainWorker.WriteEditDeleteFile(MainWorker.userPathFile, false);
            Backup.needToBackup = true;
            DialogResult = DialogResult.OK;
        }
    }
}
