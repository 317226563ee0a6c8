/*
 * Loads an OPC UA tag list from an Excel workbook into a grid, then runs two background loops that
 * repeatedly read every tag's value into the grid and write operator values back to the server,
 * archiving flagged tags into SQL Server. Choosing a workbook fills the server, namespace and
 * address boxes and rebuilds the grid columns; each read and write pass builds a node id from
 * those boxes plus the row's symbol. The loops only schedule work: each pass is marshalled onto
 * the UI thread with Invoke, so opcRead and opcWrite use the grid and both clients there, with a
 * 50 ms sleep between passes. Connect sets the loop flags and starts the threads; Disconnect and
 * form closing clear the flags, interrupt the threads and disconnect both clients.
 */
using ExcelDataReader;
using Opc.UaFx.Client;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;



namespace OpcUaClientApp
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Client for the read loop; opcRead sets its server address from the server box and calls
        /// Connect at the start of every pass.
        /// </summary>
        private OpcClient clientRead = new OpcClient();
        /// <summary>
        /// Client for the write loop, set up and connected by opcWrite in the same way on every
        /// pass.
        /// </summary>
        private OpcClient clientWrite = new OpcClient();

        /// <summary>
        /// The constructor only creates these threads; btn_opcRead_Click sees IsAlive false for an
        /// unstarted thread and starts a new one in its place, and Disconnect sets the fields back
        /// to null.
        /// </summary>
        public Thread OPCReadUpdater;
        public Thread OPCWriteUpdater;
        /// <summary>
        /// Holds the INSERT text that insert_table chooses for the current row; every call
        /// overwrites it before use.
        /// </summary>
        public string query;
        /// <summary>
        /// Read loop flag, set by Connect and cleared by Disconnect and form closing; ReadOpcValues
        /// checks it before each pass and again inside the marshalled delegate.
        /// </summary>
        private bool continueReading = false;
        /// <summary>
        /// Write loop flag with the same life cycle as continueReading, checked by WriteOpcValues.
        /// </summary>
        private bool continueWriting = false;

        public Form1()
        {
            // Creates the controls and wires the Click, Load and FormClosing handlers that the
            // rest of the class relies on.
            InitializeComponent();
            // initialize OPC Updater threads
            OPCReadUpdater = new Thread(ReadOpcValues) { IsBackground = true };
            OPCWriteUpdater = new Thread(WriteOpcValues) { IsBackground = true };
        }

        private void btn_opcRead_Click(object sender, EventArgs e)
        {
            // The flag is set before the thread starts so the new thread's first while check
            // passes.
            continueReading = true; // Set the flag to true

            // Start the OPC updater thread if it's not already running
            if (OPCReadUpdater == null || !OPCReadUpdater.IsAlive)
            {
                // A thread that has finished cannot be started again, so a new one is made
                // whenever the old one is not alive; clicking Connect while both loops run leaves
                // them alone. IsBackground keeps the thread from holding the process open after
                // the form closes.
                OPCReadUpdater = new Thread(ReadOpcValues) { IsBackground = true };
                OPCReadUpdater.Start();
            }
            //writing
            continueWriting = true; // Set the flag to true

            // Start the OPC updater thread if it's not already running
            if (OPCWriteUpdater == null || !OPCWriteUpdater.IsAlive)
            {
                OPCWriteUpdater = new Thread(WriteOpcValues) { IsBackground = true };
                OPCWriteUpdater.Start();
            }
        }

        /// <summary>
        /// Loop body of the read thread; it does no OPC work itself but hands each pass to the UI
        /// thread.
        /// </summary>
        private void ReadOpcValues()
        {
            try
            {
                while (continueReading)
                {
                    // Invoke blocks this thread until the delegate has finished on the UI thread,
                    // so two read passes never overlap and the grid and clientRead are only used
                    // from the UI thread.
                    this.Invoke(new Action(() =>
                    {
                        // A pass still queued when Disconnect is clicked finds the flag cleared.
                        if (continueReading)
                        {
                            try
                            {
                                opcRead(); // This is the long-running OPC read operation
                            }
                            catch (Exception ex)
                            {
                                // A failed pass, such as one with the server unreachable, is logged
                                // and the next pass tries again.
                                btn_opcRead.BackColor = Color.LightGray;
                                Console.WriteLine($"Error reading from OPC server: {ex.Message}");
                            }
                        }
                    }));
                    // A new pass starts about 50 ms after the previous one ended, so the pass rate
                    // depends on how long opcRead takes.
                    Thread.Sleep(50); // Add sleep in the background thread, outside of Invoke
                }
            }
            catch (ThreadInterruptedException)
            {
                // Handle the thread interruption if needed when continueReading is set to false
            }
        }
        /// <summary>
        /// Mirror of ReadOpcValues for opcWrite: each pass runs on the UI thread through Invoke,
        /// then the thread sleeps 50 ms.
        /// </summary>
        private void WriteOpcValues()
        {
            try
            {
                while (continueWriting)
                {
                    this.Invoke(new Action(() =>
                    {
                        if (continueWriting)
                        {
                            try
                            {
                                opcWrite();
                            }
                            catch (Exception ex)
                            {
                                // Failures from Connect or from any step outside opcWrite's
                                // per-type try blocks end up here; they are only logged, and the
                                // button colour is left unchanged.
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                    }));
                    Thread.Sleep(50); // Add sleep in the background thread, outside of Invoke
                }
            }
            catch (ThreadInterruptedException)
            {
                // Handle the thread interruption if needed when continueWriting is set to false
            }
        }

        /// <summary>
        /// Expects the first sheet to hold host, port, namespace and address prefix in column B of
        /// its first four rows, and the second sheet to hold a header row followed by one row per
        /// tag in grid column order.
        /// </summary>
        private void btn_xlsxSelect_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            // The .xlsx entry comes first, so it is the filter the dialog starts with.
            openFileDialog1.Filter = "Excel Workbook|*.xlsx|Excel 97-2003 Workbook|*.xls";
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                DataSet result;
                // FileShare.ReadWrite lets the workbook be read while another program still has it
                // open for editing. The reader and the file are closed on every path.
                using (FileStream stream = File.Open(openFileDialog1.FileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                //ExcelDataReader work
                using (IExcelDataReader excelReader = ExcelReaderFactory.CreateReader(stream))
                {
                    // AsDataSet without configuration turns each sheet into a DataTable in sheet
                    // order and treats the first row as data, so the first sheet is read by row
                    // index and the second sheet's header row is removed below. Host "plc" and
                    // port "4840" in the first sheet give the server box text "plc:4840".
                    result = excelReader.AsDataSet();
                }

                //Setting properties of the form
                txb_opcServerUrl.Text = result.Tables[0].Rows[0].ItemArray[1].ToString() + ":" + result.Tables[0].Rows[1].ItemArray[1].ToString();
                txb_namespace.Text = result.Tables[0].Rows[2].ItemArray[1].ToString();
                // The address text goes directly in front of each symbol in the node id with no
                // separator added, so any separator the server needs must be part of this cell.
                txb_address.Text = result.Tables[0].Rows[3].ItemArray[1].ToString();

                // Clearing rows and columns lets a second workbook fully replace the first one's
                // grid.
                dtb_opcVarTable.Rows.Clear();
                dtb_opcVarTable.Columns.Clear();
                // Under Mono the grid fails to add a column while it sizes columns to all cells, so
                // the designer's Fill mode is restored until the columns are back.
                dtb_opcVarTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
                // Column order fixes the cell indices used by opcRead and opcWrite: 0 Archive, 1
                // Symbol, 2 Data Type, 3 Value, 4 Operator Value, 5 Write Enable. Inserting or
                // moving a column shifts all of them.
                dtb_opcVarTable.Columns.Add("Archive", "Archive");
                dtb_opcVarTable.Columns.Add("symbol", "Symbol");
                dtb_opcVarTable.Columns.Add("datatype", "Data Type");
                dtb_opcVarTable.Columns.Add("value", "Value");
                dtb_opcVarTable.Columns.Add("OperatorValue", "Operator Value");
                dtb_opcVarTable.Columns.Add("WriteEnable", "Write Enable");
                               

                // Set header text color and font for the DataGridView
                dtb_opcVarTable.ColumnHeadersDefaultCellStyle.BackColor = Color.Black;
                dtb_opcVarTable.ColumnHeadersDefaultCellStyle.ForeColor = Color.White;
                dtb_opcVarTable.ColumnHeadersDefaultCellStyle.Font = new Font("Tahoma", 10);
                dtb_opcVarTable.EnableHeadersVisualStyles = false; // This is important to apply the custom styles
                dtb_opcVarTable.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;

                // Depending on the row's state, Delete either marks the header row Deleted or
                // removes it outright; the state check below handles the marked case, so the
                // header never reaches the grid.
                result.Tables[1].Rows[0].Delete();

                // Mapping actual variables to the GUI
                foreach (DataRow dr in result.Tables[1].Rows)
                {
                    if (dr.RowState != DataRowState.Deleted)
                    {
                        // ItemArray fills cells by position, so sheet column A becomes Archive, B
                        // Symbol and so on.
                        dtb_opcVarTable.Rows.Add(dr.ItemArray);
                    }
                }
            }
        }

        /// <summary>
        /// One read pass: connects clientRead, reads every tag row into the Value column, and
        /// archives rows flagged with "1". Any exception from Connect or from reading a node ends
        /// the pass and reaches ReadOpcValues.
        /// </summary>
        public void opcRead()
        {
            //Connection
            Uri endpointUrl = new Uri("opc.tcp://" + txb_opcServerUrl.Text);
            clientRead.ServerAddress = endpointUrl;

            // Connect runs on every pass; if it throws, ReadOpcValues turns the button grey, and
            // if it succeeds the button turns green here.
            clientRead.Connect();
            btn_opcRead.BackColor = Color.LightGreen;

            // The grid's trailing blank row for new entries has no symbol, so the null check below
            // skips it along with any row whose Symbol is empty.
            foreach (DataGridViewRow dr in dtb_opcVarTable.Rows)
            {
                if (dr.Cells[1].Value != null)
                {
                    // With namespace "2", address "Main." and symbol "Speed" the node id is
                    // "ns=2;s=Main.Speed".
                    string variableName = "ns=" + txb_namespace.Text + ";s=" + txb_address.Text + dr.Cells[1].Value.ToString();
                    OpcValue value = clientRead.ReadNode(variableName);

                    // When nothing usable comes back, the Value cell keeps its previous content,
                    // and the archive step below still runs with that older text.
                    if (value != null && !value.ToString().Equals("null", StringComparison.OrdinalIgnoreCase))
                    {
                        string datatype = dr.Cells[2].Value.ToString();
                        // TIME values are milliseconds: 3723004 shows as 01:02:03.004. The hh part
                        // holds hours without whole days, so 90000000 ms (one day and one hour)
                        // shows as 01:00:00.000. TIME text that is not an integer falls through to
                        // the plain text branch.
                        if (datatype == "TIME" && int.TryParse(value.ToString(), out int milliseconds))
                        {
                            TimeSpan timeSpan = TimeSpan.FromMilliseconds(milliseconds);
                            dr.Cells[3].Value = timeSpan.ToString(@"hh\:mm\:ss\.fff");
                        }

                        else if (datatype == "TIME_OF_DAY")
                        {
                            // TIME_OF_DAY comes back as the milliseconds since midnight, the plain
                            // count that opcWrite sends.
                            string millisecondsText = value.ToString().Trim();

                            // 45296000 milliseconds since midnight shows as 12:34:56.000, the same
                            // hh:mm:ss.fff text that opcWrite can parse back.
                            if (int.TryParse(millisecondsText, out int millisecondsSinceMidnight))
                            {
                                TimeSpan timeSpan = TimeSpan.FromMilliseconds(millisecondsSinceMidnight);
                                string timeString = timeSpan.ToString(@"hh\:mm\:ss\.fff");
                                dr.Cells[3].Value = timeString;
                            }
                            else
                            {
                                Console.WriteLine("Failed to parse TIME_OF_DAY value.");
                                // The marker text is what the archive step stores for this tag on
                                // this pass.
                                dr.Cells[3].Value = "Invalid Time";
                            }
                        }

                        else
                        {
                            // Every other type shows the value's own text form, which is also the
                            // text that gets archived.
                            dr.Cells[3].Value = value.ToString();
                        }
                    }
                   
                    // On every pass each row flagged "1" produces one new database row, so
                    // archived tags grow their tables once per pass.
                    string archive = dr.Cells[0].Value.ToString();
                    string symbol = dr.Cells[1].Value.ToString();
                    string tagDatatype = dr.Cells[2].Value.ToString();
                    string tagvalue = dr.Cells[3].Value.ToString();
                    if (archive == "1")
                    {
                        insert_table(archive, symbol, tagDatatype, tagvalue);
                    }
                }
            }
            // The Value column is doubled after the columns are fitted to their content, leaving
            // room for wider values in later passes.
            dtb_opcVarTable.AutoResizeColumns();
            //editing width
            dtb_opcVarTable.Columns[3].Width *= 2;
        }

        /// <summary>
        /// One write pass: connects clientWrite and, for every row with a symbol, a non-zero Write
        /// Enable and an Operator Value, parses that value by the row's data type and writes it to
        /// the node. Enabled rows are written again on every pass, not only when their value
        /// changes.
        /// </summary>
        public void opcWrite()
        {
            //Connection
            Uri endpointUrl = new Uri("opc.tcp://" + txb_opcServerUrl.Text);
            clientWrite.ServerAddress = endpointUrl;
            // Connect runs on every pass; a failure here propagates to WriteOpcValues and ends the
            // pass.
            clientWrite.Connect();

            foreach (DataGridViewRow dr in dtb_opcVarTable.Rows)
            {
                if (dr.Cells[1].Value != null)
                {
                    // Built exactly as in opcRead, so reads and writes for a row target the same
                    // node.
                    var variablewrite = "ns=" + txb_namespace.Text + ";s=" + txb_address.Text + dr.Cells[1].Value.ToString();
                    string writeEnableText = dr.Cells[5].Value.ToString().Trim();
                    // Write Enable must hold integer text, and any non-zero value enables writing.
                    // Empty or non-numeric text leaves the row disabled.
                    int.TryParse(writeEnableText, out int writeEnable);
                    // Example: Write Enable "1" with Operator Value "12" writes on every pass;
                    // Write Enable "0" or "yes" skips the row.
                    if (dr.Cells[4].Value != null && writeEnable != 0)
                    {
                        var valueToSet = dr.Cells[4].Value;
                        // Remove leading and trailing spaces
                        string cleanedValue = valueToSet.ToString().Trim();

                        // The chain matches the exact upper-case type name. A value that does not
                        // parse for its type, such as "300" for BYTE or "-1" for UINT, matches no
                        // branch, so nothing is written for that row.
                        string datatype = dr.Cells[2].Value.ToString().Trim();
                        // bool.TryParse accepts "true" or "false" in any case but not "1" or "0".
                        if (cleanedValue.Length > 0 && datatype == "BOOL" && bool.TryParse(cleanedValue, out bool boolValue))
                        {
                            if (valueToSet is DBNull || valueToSet == null)
                            {
                                // No updated value to write, skip this iteration
                                continue;
                            }
                            try
                            {
                                clientWrite.WriteNode(variablewrite, boolValue);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "BYTE" && byte.TryParse(cleanedValue, out byte byteValue))
                        {
                            if (valueToSet is DBNull || valueToSet == null)
                            {
                                // No updated value to write, skip this iteration
                                continue;
                            }
                            try
                            {
                                clientWrite.WriteNode(variablewrite, byteValue);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "SINT" && sbyte.TryParse(cleanedValue, out sbyte sByteValue))
                        {
                            if (valueToSet is DBNull || valueToSet == null)
                            {
                                // No updated value to write, skip this iteration
                                continue;
                            }
                            try
                            {
                                clientWrite.WriteNode(variablewrite, sByteValue);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "USINT" && byte.TryParse(cleanedValue, out byte uByteValue))
                        {
                            if (valueToSet is DBNull || valueToSet == null)
                            {
                                // No updated value to write, skip this iteration
                                continue;
                            }
                            try
                            {
                                clientWrite.WriteNode(variablewrite, uByteValue);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "INT" && short.TryParse(cleanedValue, out short intValue))
                        {
                            if (valueToSet is DBNull || valueToSet == null)
                            {
                                // No updated value to write, skip this iteration
                                continue;
                            }
                            try
                            {
                                clientWrite.WriteNode(variablewrite, intValue);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "UINT" && ushort.TryParse(cleanedValue, out ushort uIntValue))
                        {
                            if (valueToSet is DBNull || valueToSet == null)
                            {
                                // No updated value to write, skip this iteration
                                continue;
                            }
                            try
                            {
                                clientWrite.WriteNode(variablewrite, uIntValue);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "WORD" && ushort.TryParse(cleanedValue, out ushort wordValue))
                        {
                            if (valueToSet is DBNull || valueToSet == null)
                            {
                                // No updated value to write, skip this iteration
                                continue;
                            }
                            try
                            {
                                clientWrite.WriteNode(variablewrite, wordValue);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "DINT" && int.TryParse(cleanedValue, out int dIntValue))
                        {
                            if (valueToSet is DBNull || valueToSet == null)
                            {
                                // No updated value to write, skip this iteration
                                continue;
                            }
                            try
                            {
                                clientWrite.WriteNode(variablewrite, dIntValue);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "DWORD" && uint.TryParse(cleanedValue, out uint dWordValue))
                        {
                            if (valueToSet is DBNull || valueToSet == null)
                            {
                                // No updated value to write, skip this iteration
                                continue;
                            }
                            try
                            {
                                clientWrite.WriteNode(variablewrite, dWordValue);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "UDINT" && uint.TryParse(cleanedValue, out uint uDintValue))
                        {
                            if (valueToSet is DBNull || valueToSet == null)
                            {
                                // No updated value to write, skip this iteration
                                continue;
                            }
                            try
                            {
                                clientWrite.WriteNode(variablewrite, uDintValue);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "REAL" && float.TryParse(cleanedValue, out float floatValue))
                        {
                            if (valueToSet is DBNull || valueToSet == null)
                            {
                                // No updated value to write, skip this iteration
                                continue;
                            }
                            try
                            {
                                clientWrite.WriteNode(variablewrite, floatValue);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "LREAL" && double.TryParse(cleanedValue, out double doubleValue))
                        {
                            if (valueToSet is DBNull || valueToSet == null)
                            {
                                // No updated value to write, skip this iteration
                                continue;
                            }
                            try
                            {
                                clientWrite.WriteNode(variablewrite, doubleValue);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "TIME" && TimeSpan.TryParse(cleanedValue, out TimeSpan timeSpan))
                        {
                            // Convert TimeSpan to milliseconds
                            uint milliseconds = (uint)timeSpan.TotalMilliseconds;

                            // TimeSpan.TryParse reads "00:00:01.5" as 1500 ms, but a bare "5" as
                            // five days, giving 432000000 ms; the uint cast drops any fractional
                            // milliseconds. The hh:mm:ss.fff text opcRead shows parses back to the
                            // same span for durations under a day.
                            try
                            {
                                // Write to OPC server
                                var result = clientWrite.WriteNode(variablewrite, milliseconds);
                                // Prints whatever WriteNode returned for this write.
                                Console.WriteLine($"{result}");

                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "TIME_OF_DAY" && TimeSpan.TryParse(cleanedValue, out TimeSpan timeOfDay))
                        {

                            // Convert.ToUInt32 rounds to the nearest millisecond instead of
                            // truncating as the TIME branch does.
                            uint milliseconds = Convert.ToUInt32(timeOfDay.TotalMilliseconds);

                            string hexValue = milliseconds.ToString("X8");

                            // The hex forms only feed the log line; the node receives the plain
                            // millisecond count. For 12:00:00, 43200000 ms gives "02932E00",
                            // logged as "002E9302".
                            string reversedHex = string.Concat(Enumerable.Range(0, hexValue.Length / 2)
                                                            .Select(i => hexValue.Substring(i * 2, 2))
                                                            .Reverse());

                            try
                            {
                                // Write to OPC server
                                var result = clientWrite.WriteNode(variablewrite, milliseconds);
                                Console.WriteLine($"{result}");

                                Console.WriteLine($"Write operation successful. Sent {reversedHex} as little endian hex.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing TIME_OF_DAY to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "DATE" && DateTime.TryParse(cleanedValue, out DateTime dateTime))
                        {
                            // DATE and DATE_AND_TIME are parsed with the current culture, so day
                            // and month order follows system settings, and both write the full
                            // DateTime.
                            try
                            {
                                // Write to OPC server
                                clientWrite.WriteNode(variablewrite, dateTime);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }
                        else if (cleanedValue.Length > 0 && datatype == "DATE_AND_TIME" && DateTime.TryParse(cleanedValue, out DateTime dateAndTime))
                        {
                            try
                            {
                                // Write to OPC server
                                clientWrite.WriteNode(variablewrite, dateAndTime);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }

                        else if (cleanedValue.Length > 0 && datatype == "STRING")
                        {
                            // The trimmed text is written, so leading and trailing spaces in the
                            // cell never reach the server.
                            var stringValue = cleanedValue;
                            if (valueToSet is DBNull || valueToSet == null)
                            {
                                // No updated value to write, skip this iteration
                                continue;
                            }
                            try
                            {
                                clientWrite.WriteNode(variablewrite, stringValue);
                                Console.WriteLine("Write operation successful.");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"Error writing to OPC server: {ex.Message}");
                            }
                        }

                    }
                }

            }
        }
        /// <summary>
        /// Empties only the Data table, where STRING and unmapped types are archived; the other
        /// archive tables are untouched. Any error, including a failed Open, is logged and
        /// swallowed.
        /// </summary>
        public void delete_table()
        {
            string connectionString = "Data Source=SQLEXPRESS;Initial Catalog=opc_ua_db;Integrated Security=True";
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    string query = "DELETE FROM Data";

                    using (SqlCommand command = new SqlCommand(query, connection))
                    {
                        // ExecuteNonQuery returns the number of deleted rows, so 0 means the table
                        // was already empty.
                        int affectedRows = command.ExecuteNonQuery();

                        if (affectedRows > 0)
                            Console.WriteLine("All data deleted successfully!");
                        else
                            Console.WriteLine("No data was deleted. The table was already empty or does not exist.");
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
            }
        }

        //this function is for writing into actual DB
        public void insert_table(string archive, string symbol, string datatype, string tagvalue)
        {
            //connection
            string connectionString = @"Data Source= PC\SQLEXPRESS;Initial Catalog=opc_ua_db;Integrated Security=True";

            //query for insertion
            try
            {
                // A connection is opened and closed on each call, which is once per archived tag
                // per read pass. Errors are logged rather than thrown, so a database failure does
                // not end the read pass.
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();

                    // SQL query for inserting data
                    if (archive == "1")
                    {
                        // BOOL goes to bool_bit, the integer types BYTE through UDINT to
                        // UDINT_BIGINT, REAL and LREAL to LREAL_FLOAT53, and STRING plus every
                        // other type, such as TIME or DATE, to Data.
                        if (datatype == "BOOL")
                        {
                            query = "INSERT INTO bool_bit (symbol, value) VALUES (@symbol, @tagvalue)";
                        }
                        else if (datatype == "BYTE")
                        {
                            query = "INSERT INTO UDINT_BIGINT (symbol, value) VALUES (@symbol, @tagvalue)";
                        }
                        else if (datatype == "SINT")
                        {
                            query = "INSERT INTO UDINT_BIGINT (symbol, value) VALUES (@symbol, @tagvalue)";
                        }
                        else if (datatype == "USINT")
                        {
                            query = "INSERT INTO UDINT_BIGINT (symbol, value) VALUES (@symbol, @tagvalue)";
                        }
                        else if (datatype == "INT")
                        {
                            query = "INSERT INTO UDINT_BIGINT (symbol, value) VALUES (@symbol, @tagvalue)";
                        }
                        else if (datatype == "UINT")
                        {
                            query = "INSERT INTO UDINT_BIGINT (symbol, value) VALUES (@symbol, @tagvalue)";
                        }
                        else if (datatype == "WORD")
                        {
                            query = "INSERT INTO UDINT_BIGINT (symbol, value) VALUES (@symbol, @tagvalue)";
                        }
                        else if (datatype == "DINT")
                        {
                            query = "INSERT INTO UDINT_BIGINT (symbol, value) VALUES (@symbol, @tagvalue)";
                        }
                        else if (datatype == "DWORD")
                        {
                            query = "INSERT INTO UDINT_BIGINT (symbol, value) VALUES (@symbol, @tagvalue)";
                        }
                        else if (datatype == "UDINT")
                        {
                            query = "INSERT INTO UDINT_BIGINT (symbol, value) VALUES (@symbol, @tagvalue)";
                        }
                        else if (datatype == "REAL")
                        {
                            query = "INSERT INTO LREAL_FLOAT53 (symbol, value) VALUES (@symbol, @tagvalue)";
                        }
                        else if (datatype == "LREAL")
                        {
                            query = "INSERT INTO LREAL_FLOAT53 (symbol, value) VALUES (@symbol, @tagvalue)";
                        }
                        else if (datatype == "STRING")
                        {
                            query = "INSERT INTO Data (symbol, value) VALUES (@symbol, @tagvalue)";
                        }
                        else
                        {
                            query = "INSERT INTO Data (symbol, value) VALUES (@symbol, @tagvalue)";

                        }

                        using (SqlCommand command = new SqlCommand(query, connection))
                        {
                            // Add parameters
                            command.Parameters.AddWithValue("@symbol", symbol);
                            // The value is passed as text, so any conversion to the target
                            // column's type happens in the database; a TIME tag arrives as its
                            // hh:mm:ss.fff display text.
                            command.Parameters.AddWithValue("@tagvalue", tagvalue);

                            // Execute the command
                            int rowsAffected = command.ExecuteNonQuery();

                            if (rowsAffected < 0)
                                Console.WriteLine("Error inserting data into Database!");
                            else
                                Console.WriteLine("Data inserted successfully!");
                        }
                    }


                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
            }
        }

        /// <summary>
        /// Stops both loops and disconnects both clients, and turns the button grey so the next
        /// Connect starts from scratch.
        /// </summary>
        private void btn_disconnect_Click(object sender, EventArgs e)
        {
            continueReading = false; // Set the flag to false to stop the background thread
            if (OPCReadUpdater != null && OPCReadUpdater.IsAlive)
            {
                // Interrupt makes a thread that is sleeping or waiting throw
                // ThreadInterruptedException, which the loop catches to end; nulling the field
                // lets the next Connect click create a fresh thread.
                OPCReadUpdater.Interrupt();
                OPCReadUpdater = null;
            }

            // Disconnect is called straight after Interrupt without waiting. A pass that is already
            // queued through Invoke still runs, but it finds the flag cleared and does nothing.
            clientRead.Disconnect();

            continueWriting = false; // Set the flag to false to stop the background thread
            if (OPCWriteUpdater != null && OPCWriteUpdater.IsAlive)
            {
                OPCWriteUpdater.Interrupt();
                OPCWriteUpdater = null;
            }

            clientWrite.Disconnect();
            btn_opcRead.BackColor = Color.LightGray;
        }

        /// <summary>
        /// Same shutdown as Disconnect, but the thread fields are left set; as background threads
        /// they do not keep the process alive after the form closes.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            continueReading = false; // Stop the background thread
            if (OPCReadUpdater != null && OPCReadUpdater.IsAlive)
            {
                OPCReadUpdater.Interrupt();
            }
            clientRead.Disconnect();

            continueWriting = false; // Stop the background thread
            if (OPCWriteUpdater != null && OPCWriteUpdater.IsAlive)
            {
                OPCWriteUpdater.Interrupt();
            }

            clientWrite.Disconnect();
        }

        /// <summary>
        /// Wired by the designer; it does nothing.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Wired by the designer; clicking a cell has no effect beyond normal grid editing.
        /// </summary>
        private void dtb_opcVarTable_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }
    }
}
