using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ZalleDor.Tests
{
    public class CoreTests
    {
        private static void LogContact(Form1 form, string keys)
        {
            Ui.Type(form, "txtEntryCall", keys + "\r");
            Ui.WaitFor(() => !Ui.Field<System.ComponentModel.BackgroundWorker>(form, "backgroundWorker1").IsBusy && !form.accessingDatabase);
        }

        [Fact]
        public void StartCreatesTheLogAndShowsTheSections()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.StartForm();
                Assert.True(File.Exists(MainWorker.userPathFile));
                Assert.Equal(85, Ui.All(form).Count(c => c is Label && c.Name.StartsWith("lblSec")));
                Assert.Equal("85", Ui.Find<Label>(form, "lblQSO3").Text);
            });
        }

        [Fact]
        public void LogAContactListsItAndScoresIt()
        {
            Ui.Run(() =>
            {
                Form1 form = Ui.StartForm();
                LogContact(form, "W1AW 12A 67 CT");
                Assert.Single(QSOList.QSOlist);
                Assert.Equal("W1AW", Ui.Find<ListView>(form, "listView1").Items[0].SubItems[4].Text);
                Assert.Equal("2", Ui.Find<Label>(form, "lblQSOPoints").Text);
                Assert.Equal(Variables.MultiplierColorWorked, Ui.Find<Label>(form, "lblSecCT").ForeColor);
                Assert.Equal(1, MainWorker.CheckQSOCount(MainWorker.userPathFile));
            });
        }
    }
}
