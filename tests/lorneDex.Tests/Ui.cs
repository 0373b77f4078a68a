using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace lorneDex.Tests
{
    /// <summary>
    /// Drives dialogs the program opens modally: a timer on the UI thread acts on them once open.
    /// </summary>
    public static class Ui
    {
        public static T Find<T>(Control parent, string name) where T : Control
        {
            return (T) parent.Controls.Find(name, true).Single();
        }

        public static Timer WhenOpen<T>(Action<T> action) where T : Form
        {
            Timer timer = new Timer() { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form != null)
                {
                    timer.Stop();
                    action(form);
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>
        /// Closes every message box while it runs, keeping the texts shown.
        /// </summary>
        public static Timer CloseMessageBoxes(List<string> texts)
        {
            Timer timer = new Timer() { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name.Contains("MessageBox")).ToList())
                {
                    // Mono draws the message itself, so its text is read from the box's own fields.
                    texts.Add(string.Join(" ", form.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form))));
                    form.Close();
                }
            };
            timer.Start();
            return timer;
        }

        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
        }
    }
}
