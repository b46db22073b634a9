using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace InsuranceBrowser.Tests
{
    /// <summary>
    /// Drives forms as a user would: answers the modal windows a call opens and reaches the
    /// private handlers the designer wires to buttons and menu items.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// How many modal windows have been answered so far.
        /// </summary>
        public static int Answered { get; private set; }

        /// <summary>
        /// Runs the action; each modal window it opens is answered with the result, and the
        /// window's caption and message text are returned.
        /// </summary>
        public static List<string> Answer(DialogResult result, Action action)
        {
            return Answer(form => result, action);
        }

        /// <summary>
        /// Runs the action; each modal window it opens is handed to respond (on the window's own
        /// thread), which may fill it in and gives the answer.
        /// </summary>
        public static List<string> Answer(Func<Form, DialogResult> respond, Action action)
        {
            var seen = new List<string>();
            var answered = new HashSet<Form>();
            var timer = new Timer() { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && answered.Add(f)).ToList())
                {
                    lock (seen)
                    {
                        seen.Add(form.Text + ": " + MessageText(form));
                        Answered++;
                    }
                    form.BeginInvoke(new Action(() =>
                    {
                        DialogResult result;
                        try
                        {
                            result = respond(form);
                        }
                        catch (Exception ex)
                        {
                            // A failed answer closes the window, so the test fails instead of waiting.
                            lock (seen)
                            {
                                seen.Add("respond failed: " + ex.Message);
                            }
                            result = DialogResult.Cancel;
                        }
                        // A dialog's own OK button (a file dialog's Open) does what the user's click does.
                        if (result == DialogResult.OK && form.AcceptButton != null && form.GetType().Name != "MessageBoxForm")
                        {
                            form.AcceptButton.PerformClick();
                        }
                        else
                        {
                            form.DialogResult = result;
                        }
                    }));
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return seen;
        }

        /// <summary>
        /// The message of Mono's message box form (a private string field), else "".
        /// </summary>
        private static string MessageText(Form form)
        {
            var box = form as InsuranceHelper.MsgBox;
            if (box != null)
            {
                return box.Msg;
            }
            var field = form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault(f => f.Name == "msgbox_text");
            return field == null ? "" : (string)field.GetValue(form);
        }

        /// <summary>
        /// A name no other test uses (a user, a client code), so tests do not share files.
        /// </summary>
        public static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        /// <summary>
        /// Calls a private handler such as btnRestoreConfig_Click(sender, e).
        /// </summary>
        public static void Click(object owner, string handler)
        {
            owner.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(owner, new object[] { owner, EventArgs.Empty });
        }

        public static void ClickLink(LinkLabel link)
        {
            typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
        }

        /// <summary>
        /// Lets the form's workers run (their Invoke calls need this thread) until the condition
        /// holds, answering their message boxes with OK.
        /// </summary>
        public static List<string> PumpUntil(Func<bool> done)
        {
            return Answer(DialogResult.OK, () => Pump(done));
        }

        /// <summary>
        /// Processes this thread's messages until the condition holds; fails after 30 s.
        /// </summary>
        public static void Pump(Func<bool> done)
        {
            var until = DateTime.Now.AddSeconds(30);
            while (!done())
            {
                Xunit.Assert.True(DateTime.Now < until, "timed out");
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Lets a shown MainForm's delayed start (a 500 ms timer) run now, so that it does not
        /// fire later, during another test.
        /// </summary>
        public static void Settle()
        {
            var until = DateTime.Now.AddMilliseconds(700);
            Pump(() => DateTime.Now > until);
        }

        /// <summary>
        /// A left click in the middle of a visible cell of the table.
        /// </summary>
        public static void ClickCell(XPTable.Models.Table table, int row, int column)
        {
            var x = table.ColumnModel.Columns.Cast<XPTable.Models.Column>().Take(column).Sum(c => c.Width) + 5;
            var y = table.HeaderHeight + (row - table.vScrollBar.Value) * table.TableModel.RowHeight + table.TableModel.RowHeight / 2;
            foreach (var name in new[] { "OnMouseDown", "OnMouseUp" })
            {
                typeof(XPTable.Models.Table).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(table, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, y, 0) });
            }
        }

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
        }
    }
}
