using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

namespace OpcUaClientApp.Tests
{
    public class Form1Tests
    {
        [Fact]
        public void ProgramOpensTheMainWindow()
        {
            // A 100 ms timer polls for the first open form and closes it, which ends
            // Application.Run inside Main; without that close the Invoke below would never return.
            Form opened = null;
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                opened = Application.OpenForms.Cast<Form>().FirstOrDefault();
                if (opened == null)
                    return;
                timer.Stop();
                opened.Close();
            };
            timer.Start();
            // Main takes no parameters, so it is invoked with null arguments on this thread.
            typeof(Form1).Assembly.EntryPoint.Invoke(null, null);
            Assert.IsType<Form1>(opened);
            Assert.Equal("OPC UA Client", opened.Text);
        }

        [Fact]
        public void WorkbookFillsServerNamespacePrefixAndGrid()
        {
            var form = Ui.Show();
            try
            {
                Ui.PickWorkbook(form);
                Assert.Equal("localhost:4840", Ui.Get<TextBox>(form, "txb_opcServerUrl").Text);
                Assert.Equal("4", Ui.Get<TextBox>(form, "txb_namespace").Text);
                Assert.Equal("MAIN.", Ui.Get<TextBox>(form, "txb_address").Text);
                var grid = Ui.Grid(form);
                Assert.Equal(new[] { "Archive", "Symbol", "Data Type", "Value", "Operator Value", "Write Enable" },
                    grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                Assert.Equal(new[] { "1", "Run", "BOOL", "", "true", "1" },
                    grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)));
                // Eleven rows carry a symbol; the grid's empty new row is not counted.
                Assert.Equal(11, Ui.TagRows(form));

                // A second pick replaces the grid instead of appending to it.
                Ui.PickWorkbook(form);
                Assert.Equal(11, Ui.TagRows(form));
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void ConnectReadsEveryTagIntoTheValueColumn()
        {
            WithWorkbookAndPlc(form =>
            {
                // A server that can't be reached fails each pass without ending the program, and the
                // passes go on once the address is right.
                Ui.Get<TextBox>(form, "txb_opcServerUrl").Text = "localhost:4841";
                Ui.Click(form, "btn_opcRead");
                // Half a second of message pumping lets a few passes fail against the wrong port
                // before the assertion that Start is still empty.
                Ui.Pump(500);
                Assert.Equal("", Ui.Value(form, "Start"));
                Ui.Get<TextBox>(form, "txb_opcServerUrl").Text = "localhost:4840";
                Assert.True(Ui.WaitFor(() => Ui.Value(form, "Start") != ""));
                // The Plc starts Uptime as TIME=90061, meaning 90061 ms, which is 1 min 30.061 s
                // and so "00:01:30.061"; Start is TIME_OF_DAY=01:00:00, shown as "01:00:00.000".
                Assert.Equal("00:01:30.061", Ui.Value(form, "Uptime"));
                Assert.Equal("01:00:00.000", Ui.Value(form, "Start"));
                Assert.Equal("123456", Ui.Value(form, "Total"));
                Assert.Equal("Line1", Ui.Value(form, "Name"));
                // A node that the server lacks leaves its cell as it was.
                Assert.Equal("", Ui.Value(form, "Missing"));
                Assert.Equal(Color.LightGreen, Ui.Get<Button>(form, "btn_opcRead").BackColor);
                // Connect on every pass keeps the one connection of each client.
                Ui.Pump(500);
                Assert.Equal(2, Connections());
            });
        }

        [Fact]
        public void ConnectWritesTheOperatorValuesOfEnabledRows()
        {
            WithWorkbookAndPlc(form =>
            {
                Ui.Row(form, "Level").Cells[5].Value = ""; // Level's Write Enable cleared: the rows after it are still written
                Ui.Click(form, "btn_opcRead");
                // Each of these cells leaves its Plc start value (Speed 42, Run false, Temperature
                // 20.5, Cycle and Stop 0) only after a write pass has stored the operator value
                // and a later read pass has read it back, so the whole condition is polled
                // together.
                Assert.True(Ui.WaitFor(() => Ui.Value(form, "Speed") == "1500" && Ui.Value(form, "Run") == "True"
                    && Ui.Value(form, "Temperature") == "21.5" && Ui.Value(form, "Cycle") == "00:00:05.000"
                    && Ui.Value(form, "Stop") == "02:00:00.000"));
                Assert.Equal("7", Ui.Value(form, "Level")); // 300 is no BYTE
                Assert.Equal("123456", Ui.Value(form, "Total")); // no operator value
                Assert.Equal("Line1", Ui.Value(form, "Name")); // Write Enable 0

                // An operator's edit is written on the next pass.
                Ui.SetOperatorValue(form, "Speed", "-12");
                // The same WaitFor pumping is what lets the running loops pick up the edited cell.
                Assert.True(Ui.WaitFor(() => Ui.Value(form, "Speed") == "-12"));
            });
        }

        [Fact]
        public void DisconnectAndClosingStopBothLoops()
        {
            WithWorkbookAndPlc(form =>
            {
                Ui.Click(form, "btn_opcRead");
                Assert.True(Ui.WaitFor(() => Ui.Value(form, "Speed") == "1500"));

                Ui.Click(form, "btn_disconnect");
                // The button's colour is checked at once, without pumping, so it must change
                // during the click.
                Assert.Equal(Color.LightGray, Ui.Get<Button>(form, "btn_opcRead").BackColor);
                // Both of the form's connections to the PLC are expected to close once Disconnect
                // is clicked.
                Assert.True(Ui.WaitFor(() => Connections() == 0));
                Ui.SetOperatorValue(form, "Speed", "2000");
                Ui.Pump(1000);
                // A second of pumping with no change shows that no write pass ran after
                // Disconnect.
                Assert.Equal("1500", Ui.Value(form, "Speed"));
                form.opcRead(); // the PLC still holds what was written before Disconnect
                Assert.Equal("1500", Ui.Value(form, "Speed"));

                Ui.Click(form, "btn_opcRead");
                // Connecting again writes the operator value that was edited while disconnected.
                Assert.True(Ui.WaitFor(() => Ui.Value(form, "Speed") == "2000"));
                // The thread objects are taken before Close so that IsAlive can still be polled
                // after the form is gone.
                var loops = new[] { form.OPCReadUpdater, form.OPCWriteUpdater };
                form.Close();
                Assert.True(Ui.WaitFor(() => loops.All(loop => !loop.IsAlive) && Connections() == 0));
            });
        }

        [Fact]
        public void ReadPassArchivesRowsMarkedForItIntoTheirTypesTable()
        {
            CreateDatabase();
            WithWorkbookAndPlc(form =>
            {
                // One pass is called directly, with no Connect click, so no write has run and the
                // archived values are the Plc's start values.
                form.opcRead();
                Assert.Equal(new[] { "Run|False" }, Rows("bool_bit"));
                Assert.Equal(new[] { "Speed|42" }, Rows("UDINT_BIGINT"));
                Assert.Equal(new[] { "Temperature|20.5" }, Rows("LREAL_FLOAT53"));
                Assert.Equal(new[] { "Name|Line1" }, Rows("Data"));
            });
        }

        [Fact]
        public void DeleteTableEmptiesData()
        {
            CreateDatabase();
            // One command carries both INSERT statements, so the bool_bit row is there to show
            // that only Data gets emptied.
            Execute("INSERT INTO Data (symbol, value) VALUES ('Name', 'Line1'); INSERT INTO bool_bit (symbol, value) VALUES ('Run', 1)");
            using (var form = new Form1())
            {
                form.delete_table();
            }
            Assert.Empty(Rows("Data"));
            Assert.Single(Rows("bool_bit"));
        }

        // Runs a test on the shown form with the example workbook picked and the PLC stand-in serving its tags.
        static void WithWorkbookAndPlc(Action<Form1> test)
        {
            // The server is disposed only after the finally block has closed the form, so the
            // form's loops stop before the process is killed.
            using (new Plc())
            {
                var form = Ui.Show();
                try
                {
                    Ui.PickWorkbook(form);
                    test(form);
                }
                finally
                {
                    form.Close();
                }
            }
        }

        /// <summary>
        /// Only connections whose remote port is 4840 count, which is the form's side; the server's
        /// side has 4840 as its local port, so each client counts once.
        /// </summary>
        static int Connections() => IPGlobalProperties.GetIPGlobalProperties().GetActiveTcpConnections()
            .Count(c => c.RemoteEndPoint.Port == 4840 && c.State == TcpState.Established);

        // The database file that the SQL Server stand-in opens, made from the schema as the README says.
        static void CreateDatabase()
        {
            // File.Delete does not throw when the file is missing, so every test that calls this
            // starts from the schema alone.
            File.Delete("opc_ua_db.db");
            Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "opc_ua_db.sql")));
        }

        static void Execute(string sql)
        {
            using (var connection = new SqliteConnection("Data Source=opc_ua_db.db"))
            using (var command = new SqliteCommand(sql, connection))
            {
                connection.Open();
                command.ExecuteNonQuery();
            }
        }

        static List<string> Rows(string table)
        {
            var rows = new List<string>();
            using (var connection = new SqliteConnection("Data Source=opc_ua_db.db"))
            using (var command = new SqliteCommand("SELECT symbol || '|' || CAST(value AS TEXT) FROM " + table, connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(reader.GetString(0));
            }
            return rows;
        }
    }
}
