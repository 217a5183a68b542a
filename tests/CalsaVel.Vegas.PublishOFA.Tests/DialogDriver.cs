using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace HostTests
{
    /// <summary>
    /// Answers the dialogs a command opens, as a user would: each step waits for a form it can handle
    /// (checked on a UI timer, which also ticks inside modal dialogs) and acts on it.
    /// </summary>
    public sealed class DialogDriver : IDisposable
    {
        private readonly Timer myTimer = new Timer { Interval = 50 };
        private readonly Queue<Func<Form, bool>> mySteps = new Queue<Func<Form, bool>>();
        public readonly List<string> Seen = new List<string>();

        public DialogDriver(params Func<Form, bool>[] steps)
        {
            foreach (Func<Form, bool> step in steps)
                mySteps.Enqueue(step);
            myTimer.Tick += delegate
            {
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (top == null || mySteps.Count == 0)
                    return;
                string text = top.Text + ": " + TextOf(top);
                if (mySteps.Peek()(top))
                {
                    Seen.Add(text);
                    mySteps.Dequeue();
                }
            };
            myTimer.Start();
        }

        public int Pending { get { return mySteps.Count; } }

        public void Dispose()
        {
            myTimer.Dispose();
        }

        /// <summary>The texts a form shows: its labels, or the message of a message box (Mono draws it itself).</summary>
        public static string TextOf(Form form)
        {
            FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
            if (message != null)
                return (string)message.GetValue(form);
            return string.Join(" | ", AllControls(form).OfType<Label>().Select(l => l.Text));
        }

        public static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control d in AllControls(c))
                    yield return d;
            }
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return AllControls(form).OfType<T>().FirstOrDefault(c => c.Name == name);
        }

        /// <summary>A step that clicks the button with that text (ignoring '&amp;') on a form that has one.</summary>
        public static Func<Form, bool> Click(string buttonText)
        {
            return form =>
            {
                Button b = AllControls(form).OfType<Button>().FirstOrDefault(x => x.Visible && x.Text.Replace("&", "") == buttonText);
                if (b == null)
                    return false;
                b.PerformClick();
                return true;
            };
        }
    }
}
