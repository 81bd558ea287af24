/*
 * Polls the open forms every 100 ms from a background thread, records each newly visible form's
 * caption and sets its DialogResult on the form's own thread, which closes it. Dispose stops and
 * joins the watcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace Support.Tests
{
    /// <summary>
    /// Answers the library's dialogs as a user would: each window that opens gets the answer given
    /// for its caption (Cancel, by closing it, for any other), and its caption is recorded.
    /// </summary>
    public sealed class DialogAnswerer : IDisposable
    {
        private readonly Dictionary<string, DialogResult> _answers;
        private readonly Thread _thread;
        /// <summary>
        /// volatile so the watcher loop sees the flag that Dispose sets on another thread.
        /// </summary>
        private volatile bool _stop;
        private readonly List<string> _seen = new List<string>();

        public DialogAnswerer(Dictionary<string, DialogResult> answers = null)
        {
            _answers = answers ?? new Dictionary<string, DialogResult>();
            _thread = new Thread(Watch) { IsBackground = true };
            _thread.Start();
        }

        public string[] Seen
        {
            get { lock (_seen) return _seen.ToArray(); }
        }

        private void Watch()
        {
            // HashSet.Add returns false for a form already handled, so the filter below answers
            // each form only once.
            var answered = new HashSet<Form>();
            while (!_stop)
            {
                Form[] forms;
                // Copying can throw if forms open or close meanwhile; continue then retries at
                // once, skipping the sleep.
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { continue; }
                foreach (var form in forms.Where(f => f.Visible && answered.Add(f)))
                {
                    lock (_seen) _seen.Add(form.Text);
                    DialogResult answer;
                    if (!_answers.TryGetValue(form.Text, out answer)) answer = DialogResult.Cancel;
                    var target = form;
                    // BeginInvoke runs the assignment on the form's UI thread, as WinForms
                    // requires.
                    target.BeginInvoke(new Action(() => target.DialogResult = answer));
                }
                Thread.Sleep(100);
            }
        }

        public void Dispose()
        {
            _stop = true;
            _thread.Join();
        }
    }
}
