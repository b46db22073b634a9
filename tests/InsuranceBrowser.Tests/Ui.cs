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
        /// Runs the action; each modal window it opens is answered with the result, and the
        /// window's caption and message text are returned.
        /// </summary>
        public static List<string> Answer(DialogResult result, Action action)
        {
            var seen = new List<string>();
            var timer = new Timer() { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.DialogResult == DialogResult.None).ToList())
                {
                    seen.Add(form.Text + ": " + MessageText(form));
                    form.DialogResult = result;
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
            var field = form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault(f => f.Name == "msgbox_text");
            return field == null ? "" : (string)field.GetValue(form);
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

        public static object Call(object owner, string method, params object[] args)
        {
            return owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
        }
    }
}
