using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace RevisionManagement.Tests
{
    // Drives the dialogs as a person would: sets their controls, clicks their buttons, answers their message boxes.
    static class Ui
    {
        /// <summary>
        /// A message box stays in OpenForms until it has closed, so later ticks see it again. This
        /// keeps its text from being recorded twice.
        /// </summary>
        static readonly HashSet<Form> Answered = new HashSet<Form>();
        // the texts of the dialogs being driven, the innermost last: a message box belongs to that one
        static readonly List<List<string>> Driven = new List<List<string>>();
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        // Runs show, which opens a dialog; once the dialog of type T is shown, act runs on it and the dialog is
        // closed if act left it open. Each message box meanwhile is answered with answer; returns their texts.
        public static List<string> Drive<T>(Action show, Action<T> act, DialogResult answer = DialogResult.OK) where T : Form
        {
            List<string> texts = new List<string>();
            bool acted = false;
            Exception failure = null;
            // A Windows Forms timer ticks on the UI thread, so it keeps firing inside the modal
            // loop that show() blocks in.
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    // Message boxes are recognised by their form's type name, and their text is
                    // read from its private msgbox_text field.
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        if (!Answered.Add(form)) continue;
                        Driven[Driven.Count - 1].Add((string)form.GetType().GetField("msgbox_text", Private).GetValue(form));
                        // Setting DialogResult on a modal form closes it.
                        form.DialogResult = answer;
                    }
                    else if (!acted && form is T && form.Visible)
                    {
                        // This is set before posting, so a later tick does not act on the same
                        // dialog again while act is still queued.
                        acted = true;
                        // posted, so that the timer answers the message boxes that act brings up
                        form.BeginInvoke(new Action(() =>
                        {
                            try { act((T)form); }
                            catch (Exception ex) { failure = ex; }
                            // Closing here lets show() return even when act leaves the dialog
                            // open, for example after an assertion fails.
                            if (form.Visible) form.Close();
                        }));
                    }
                }
            };
            Driven.Add(texts);
            timer.Start();
            try { show(); }
            finally
            {
                timer.Dispose();
                // This is removed even when show() throws, so an outer Drive again receives the
                // message boxes.
                Driven.Remove(texts);
            }
            // This is rethrown outside the message loop with its original stack trace, so a failed
            // assertion in act fails the test.
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
            return texts;
        }

        public static T Get<T>(object form, string field)
        {
            // A misspelled field name leaves GetField null and fails with NullReferenceException.
            return (T)form.GetType().GetField(field, Private).GetValue(form);
        }

        public static void Click(Form form, string button)
        {
            Get<Button>(form, button).PerformClick();
        }

        // Calls a control's protected On... event method, as a click on it does.
        public static void Raise(Control control, Type type, string method, EventArgs args)
        {
            type.GetMethod(method, Private).Invoke(control, new object[] { args });
        }

        // Clicks a cell of the tree list's grid.
        public static void ClickCell(TreeList tree, int row, int column)
        {
            // This depends on the tree list's first child control being a DataGridView. The
            // arguments run column first, then row.
            Raise(tree.Controls[0], typeof(DataGridView), "OnCellClick", new DataGridViewCellEventArgs(column, row));
        }

        public static TreeListNode Pick(TreeList tree, string field, object value)
        {
            // This throws if no node matches. Values are compared as text, so a number matches its
            // column's text.
            TreeListNode node = tree.Nodes.First(n => n[field].ToString() == value.ToString());
            // Clearing first leaves the picked node as the only selection.
            tree.Selection.Clear();
            node.Selected = true;
            return node;
        }

        public static List<string> Values(TreeList tree, string field)
        {
            // Only top-level nodes are read.
            return tree.Nodes.Select(n => n[field].ToString()).ToList();
        }
    }
}
