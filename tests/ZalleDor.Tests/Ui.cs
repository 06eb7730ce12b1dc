/*
 * Runs every test on one STA background thread so WinForms code works and shared statics are never
 * touched by two tests at once. Ui's static constructor starts that thread; Run hands it the body
 * through the work field and the ready event, then blocks on done and rethrows any failure on the
 * calling thread. Before any test, KeepStartSettings takes a snapshot of the program's writable
 * static settings and delegates; Run restores them after each test, gives each test a new settings
 * and log folder, and runs a timer that answers modal dialogs from a queue filled by Answer. The
 * other helpers find controls by name, click buttons by their text, read fields by reflection,
 * pump messages, and type keys through OnKeyPress.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    // net48 lacks the attribute; the compiler only needs one to exist.
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace ZalleDor.Tests
{
    /// <summary>
    /// Runs each test on one UI thread, starts Form1 on a log folder of its own, types into
    /// its boxes and answers the dialogs it opens.
    /// </summary>
    public static class Ui
    {
        /// <summary>
        /// work and failure are set on one thread and read on the other; the ready/done handoff
        /// orders those accesses.
        /// </summary>
        private static readonly Thread thread;
        private static readonly AutoResetEvent ready = new AutoResetEvent(false);
        private static Action work;
        private static Exception failure;
        private static readonly Queue<Func<Form, bool>> answers = new Queue<Func<Form, bool>>();

        /// <summary>
        /// Static field initializers run before this body, so done is already created although it
        /// is declared below.
        /// </summary>
        static Ui()
        {
            // The loop never ends; IsBackground lets the test process exit with the thread still
            // waiting.
            thread = new Thread(() =>
            {
                while (true)
                {
                    ready.WaitOne();
                    // failure is cleared after each success, so an earlier test's exception is
                    // never reported again.
                    try { work(); failure = null; }
                    catch (Exception ex) { failure = ex; }
                    done.Set();
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        private static readonly AutoResetEvent done = new AutoResetEvent(false);

        private static List<KeyValuePair<FieldInfo, object>> startSettings;

        // Every test starts Form1 and so the logo, which here closes after a moment; and each test
        // leaves the program's static settings as they were before the first.
        [ModuleInitializer]
        internal static void KeepStartSettings()
        {
            // 200 ms keeps each test's logo short.
            frmFENVIDEXLogo.DisplayMilliseconds = 200;
            // Static events too: a closed test's Form1 must not go on handling them.
            startSettings = typeof(Form1).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
                .Where(f => !f.IsInitOnly && !f.IsLiteral && (f.IsPublic && (f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string) || f.FieldType == typeof(System.Drawing.Color) || f.FieldType == typeof(System.Drawing.Font)) || typeof(Delegate).IsAssignableFrom(f.FieldType)))
                .Select(f => new KeyValuePair<FieldInfo, object>(f, f.GetValue(null))).ToList();
        }

        /// <summary>
        /// Runs the test body on the UI thread, with a fresh settings and log folder.
        /// </summary>
        public static void Run(Action body)
        {
            work = () =>
            {
                answers.Clear();
                // A new GUID-named temp folder gives each test its own settings and database file.
                string folder = Path.Combine(Path.GetTempPath(), "zalledor-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
                MainWorker.userPathSettings = MainWorker.userPathShared = folder;
                MainWorker.userPathFile = folder + "/LogData.mdb";
                QSOList.QSOlist.Clear();
                // A WinForms timer ticks on this thread whenever messages are pumped, including
                // inside a modal dialog's own loop, so dialogs are answered while ShowDialog
                // blocks the test body.
                System.Windows.Forms.Timer answerer = new System.Windows.Forms.Timer { Interval = 50 };
                answerer.Tick += (s, e) => AnswerDialog();
                answerer.Start();
                try { body(); }
                finally
                {
                    answerer.Stop();
                    // OpenForms is copied first because disposing a form changes the collection.
                    foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
                        f.Dispose();
                    foreach (KeyValuePair<FieldInfo, object> setting in startSettings)
                        setting.Key.SetValue(null, setting.Value);
                }
            };
            // Both are reset on the calling thread before the UI thread starts, and MaxValue
            // stands for no dialog waiting.
            unanswered = null;
            unansweredSince = DateTime.MaxValue;
            ready.Set();
            done.WaitOne();
            // A dialog closed after waiting too long fails a test that would otherwise pass; a
            // thrown failure is wrapped so the UI thread's stack stays in the inner exception.
            if (failure == null && unanswered != null)
                throw new Exception("A dialog was left unanswered: " + unanswered);
            if (failure != null)
                throw new Exception(failure.Message, failure);
        }

        /// <summary>
        /// The next modal dialog that opens is handed to answer; it returns false to wait for another.
        /// </summary>
        public static void Answer(Func<Form, bool> answer)
        {
            // Only the head of the queue is tried, and it stays queued until it returns true.
            answers.Enqueue(answer);
        }

        public static void AnswerButton(string text)
        {
            Answer(f => Click(f, text));
        }

        public static void AnswerInput(string value)
        {
            Answer(f =>
            {
                TextBox box = Find<TextBox>(f, "txtInput");
                // Returning false when the dialog has no input box keeps this answer for the next
                // dialog.
                if (box == null)
                    return false;
                box.Text = value;
                return Click(f, "OK");
            });
        }

        private static DateTime unansweredSince;
        private static string unanswered;

        // A dialog that no answer is queued for is closed after a few seconds, and the test fails.
        private static void AnswerDialog()
        {
            // The last visible modal form in OpenForms is taken as the dialog on top.
            Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
            // The logo and the absence of a dialog both reset the wait, and the logo is never
            // answered or timed out.
            if (dialog == null || dialog is frmFENVIDEXLogo)
                unansweredSince = DateTime.MaxValue;
            if (dialog == null)
                return;
            if (answers.Count > 0 && answers.Peek()(dialog))
                answers.Dequeue();
            else if (dialog is frmFENVIDEXLogo)
                return;
            else if (unansweredSince == DateTime.MaxValue)
                unansweredSince = DateTime.Now;
            else if (DateTime.Now - unansweredSince > TimeSpan.FromSeconds(8))
            {
                unanswered = dialog.Text + ": " + string.Join(" ", All(dialog).Select(c => c.Text));
                dialog.Close();
            }
        }

        public static bool Click(Control parent, string text)
        {
            // The ampersand is removed so a mnemonic caption such as "&Save" matches "Save"; the
            // first match in depth-first order is clicked.
            Button button = All(parent).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == text);
            if (button == null)
                return false;
            button.PerformClick();
            return true;
        }

        public static IEnumerable<Control> All(Control parent)
        {
            // Preorder: each control comes before its own children.
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in All(c))
                    yield return child;
            }
        }

        public static T Find<T>(Control parent, string name) where T : Control
        {
            // Controls.Find searches all descendants; with no match this returns null, and a match
            // of another type fails the cast.
            return (T)parent.Controls.Find(name, true).FirstOrDefault();
        }

        public static void LogContact(Form1 form, string keys)
        {
            Type(form, "txtEntryCall", keys + "\r");
            // The wait's result is ignored, so a worker still busy after five seconds does not
            // fail the call.
            WaitFor(() => !Field<System.ComponentModel.BackgroundWorker>(form, "backgroundWorker1").IsBusy && !form.accessingDatabase);
        }

        public static string Text(Control parent, string name)
        {
            return Find<Control>(parent, name).Text;
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public static Form1 StartForm()
        {
            Form1 form = new Form1();
            form.Show();
            // Pumping once lets the load handlers and the logo run before the form is used.
            Pump();
            return form;
        }

        public static void Pump(int milliseconds = 50)
        {
            DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
            // At least one DoEvents always runs, even for zero milliseconds, with 5 ms sleeps
            // between rounds.
            do
            {
                Application.DoEvents();
                Thread.Sleep(5);
            } while (DateTime.Now < until);
        }

        /// <summary>
        /// Pumps until the condition holds, at most a few seconds.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            DateTime until = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition() && DateTime.Now < until)
                Pump(20);
            // The condition is checked once more, so one that became true at the deadline still
            // counts.
            return condition();
        }

        public static void Raise(Control c, string method, object args)
        {
            // Calls the protected On method by reflection, so the control raises its event to its
            // handlers as it would for real input.
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new[] { args });
        }

        /// <summary>
        /// Types the text into the box key by key, as the box itself would take each key that
        /// its handlers leave alone.
        /// </summary>
        public static void Type(Form form, string name, string text)
        {
            foreach (char key in text)
            {
                // Only the first key goes to the named box; name is cleared afterwards, so later
                // keys go to whichever box the handlers made active.
                TextBox box = name != null ? Find<TextBox>(form, name) : form.ActiveControl as TextBox;
                if (name != null)
                    box.Focus();
                KeyPressEventArgs e = new KeyPressEventArgs(key);
                Raise(box, "OnKeyPress", e);
                // A handler marks a key as taken by setting Handled or clearing KeyChar; any other
                // key replaces the selection at the caret, which then moves one place right.
                if (!e.Handled && e.KeyChar != '\0')
                {
                    int at = box.SelectionStart;
                    box.Text = box.Text.Remove(at, box.SelectionLength).Insert(at, e.KeyChar.ToString());
                    box.SelectionStart = at + 1;
                }
                name = null;
                Pump(5);
            }
        }

        public static void Leave(Control c)
        {
            Raise(c, "OnLeave", EventArgs.Empty);
        }

        public static void Enter(Control c)
        {
            Raise(c, "OnEnter", EventArgs.Empty);
        }

        public static void Menu(Form form, string name)
        {
            // The short pump afterwards lets the click's handlers finish their follow-up messages.
            Field<ToolStripMenuItem>(form, name).PerformClick();
            Pump();
        }
    }
}
