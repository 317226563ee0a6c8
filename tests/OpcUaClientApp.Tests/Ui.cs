/*
 * Helpers find Form1's controls by name and read the grid by column: 1 for Symbol, 3 for Value, 4
 * for Operator Value. They also answer the modal file dialog and pump messages, so that the form's
 * loops can post their updates while a test waits. Test parallelization is turned off for the
 * assembly, since all tests share port 4840 and the database file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OpcUaClientApp.Tests
{
    // Drives Form1 the way a user does: shows it, answers its file dialog, clicks its buttons.
    static class Ui
    {
        public static readonly string Workbook = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tags.xlsx");

        public static Form1 Show()
        {
            var form = new Form1();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// The string indexer searches only the form's direct children, so a control inside a
        /// container would give null here.
        /// </summary>
        public static T Get<T>(Form form, string name) where T : Control => (T)form.Controls[name];

        public static DataGridView Grid(Form form) => Get<DataGridView>(form, "dtb_opcVarTable");

        public static DataGridViewRow Row(Form form, string symbol) =>
            Grid(form).Rows.Cast<DataGridViewRow>().First(r => Convert.ToString(r.Cells[1].Value) == symbol);

        public static string Value(Form form, string symbol) => Convert.ToString(Row(form, symbol).Cells[3].Value);

        public static void SetOperatorValue(Form form, string symbol, string value) => Row(form, symbol).Cells[4].Value = value;

        /// <summary>
        /// The condition on the symbol cell leaves out the grid's empty new row.
        /// </summary>
        public static int TagRows(Form form) => Grid(form).Rows.Cast<DataGridViewRow>().Count(r => r.Cells[1].Value != null);

        public static void Click(Form form, string button) => Get<Button>(form, button).PerformClick();

        // Clicks "Seclect and read an Excel file" and answers Mono's file dialog with the workbook.
        public static void PickWorkbook(Form form)
        {
            var timer = new Timer { Interval = 100 };
            // The click below blocks in the modal dialog's message loop, so this tick runs inside
            // that loop and finds the dialog as the other visible form.
            timer.Tick += (sender, e) =>
            {
                var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
                if (dialog == null)
                    return;
                timer.Stop();
                var controls = All(dialog).ToList();
                // The file name box is the only editable drop-down combo box in the dialog; typing
                // the full path into it and pressing Open closes the dialog.
                controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = Workbook;
                controls.OfType<Button>().First(b => b.Text.Contains("Open")).PerformClick();
            };
            timer.Start();
            Click(form, "btn_xlsxSelect");
            // Disposal comes only after the click returns, which happens once the dialog has
            // closed.
            timer.Dispose();
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        // Pumps the form's messages, so that the loops' Invoke calls run, until the condition holds.
        public static bool WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            var clock = Stopwatch.StartNew();
            while (!condition())
            {
                // The method returns false instead of throwing, so callers wrap it in Assert.True.
                if (clock.ElapsedMilliseconds > milliseconds)
                    return false;
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// The condition never holds, so this always pumps for the full time.
        /// </summary>
        public static void Pump(int milliseconds) => WaitFor(() => false, milliseconds);
    }
}
