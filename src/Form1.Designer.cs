namespace OpcUaClientApp
{
    partial class Form1
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.btn_opcRead = new System.Windows.Forms.Button();
            this.txb_opcServerUrl = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.txb_namespace = new System.Windows.Forms.TextBox();
            this.username = new System.Windows.Forms.Label();
            this.dtb_opcVarTable = new System.Windows.Forms.DataGridView();
            this.label5 = new System.Windows.Forms.Label();
            this.btn_xlsxSelect = new System.Windows.Forms.Button();
            this.label6 = new System.Windows.Forms.Label();
            this.btn_disconnect = new System.Windows.Forms.Button();
            this.txb_address = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.dtb_opcVarTable)).BeginInit();
            this.SuspendLayout();
            // 
            // btn_opcRead
            // 
            this.btn_opcRead.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_opcRead.Location = new System.Drawing.Point(255, 52);
            this.btn_opcRead.Name = "btn_opcRead";
            this.btn_opcRead.Size = new System.Drawing.Size(92, 26);
            this.btn_opcRead.TabIndex = 2;
            this.btn_opcRead.Text = "Connect";
            this.btn_opcRead.UseVisualStyleBackColor = true;
            this.btn_opcRead.Click += new System.EventHandler(this.btn_opcRead_Click);
            // 
            // txb_opcServerUrl
            // 
            this.txb_opcServerUrl.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txb_opcServerUrl.Location = new System.Drawing.Point(98, 19);
            this.txb_opcServerUrl.Name = "txb_opcServerUrl";
            this.txb_opcServerUrl.Size = new System.Drawing.Size(200, 23);
            this.txb_opcServerUrl.TabIndex = 9;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 20F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label3.Location = new System.Drawing.Point(304, 9);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(21, 31);
            this.label3.TabIndex = 12;
            this.label3.Text = "|";
            // 
            // txb_namespace
            // 
            this.txb_namespace.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txb_namespace.Location = new System.Drawing.Point(367, 19);
            this.txb_namespace.Name = "txb_namespace";
            this.txb_namespace.Size = new System.Drawing.Size(61, 23);
            this.txb_namespace.TabIndex = 15;
            // 
            // username
            // 
            this.username.AutoSize = true;
            this.username.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.username.Location = new System.Drawing.Point(470, 12);
            this.username.Name = "username";
            this.username.Size = new System.Drawing.Size(0, 20);
            this.username.TabIndex = 16;
            // 
            // dtb_opcVarTable
            // 
            this.dtb_opcVarTable.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dtb_opcVarTable.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.dtb_opcVarTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dtb_opcVarTable.DefaultCellStyle = dataGridViewCellStyle1;
            this.dtb_opcVarTable.Location = new System.Drawing.Point(32, 81);
            this.dtb_opcVarTable.Name = "dtb_opcVarTable";
            this.dtb_opcVarTable.RowHeadersWidth = 51;
            this.dtb_opcVarTable.Size = new System.Drawing.Size(742, 577);
            this.dtb_opcVarTable.TabIndex = 10;
            this.dtb_opcVarTable.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dtb_opcVarTable_CellContentClick);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label5.Location = new System.Drawing.Point(325, 20);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(48, 20);
            this.label5.TabIndex = 17;
            this.label5.Text = "NS= ";
            // 
            // btn_xlsxSelect
            // 
            this.btn_xlsxSelect.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_xlsxSelect.Location = new System.Drawing.Point(32, 52);
            this.btn_xlsxSelect.Name = "btn_xlsxSelect";
            this.btn_xlsxSelect.Size = new System.Drawing.Size(203, 26);
            this.btn_xlsxSelect.TabIndex = 18;
            this.btn_xlsxSelect.Text = "Seclect and read an Excel file";
            this.btn_xlsxSelect.UseVisualStyleBackColor = true;
            this.btn_xlsxSelect.Click += new System.EventHandler(this.btn_xlsxSelect_Click);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label6.Location = new System.Drawing.Point(15, 20);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(83, 20);
            this.label6.TabIndex = 19;
            this.label6.Text = "opc.tcp://";
            // 
            // btn_disconnect
            // 
            this.btn_disconnect.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_disconnect.Location = new System.Drawing.Point(378, 52);
            this.btn_disconnect.Name = "btn_disconnect";
            this.btn_disconnect.Size = new System.Drawing.Size(92, 26);
            this.btn_disconnect.TabIndex = 20;
            this.btn_disconnect.Text = "Disconnect";
            this.btn_disconnect.UseVisualStyleBackColor = true;
            this.btn_disconnect.Click += new System.EventHandler(this.btn_disconnect_Click);
            // 
            // txb_address
            // 
            this.txb_address.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txb_address.Location = new System.Drawing.Point(515, 16);
            this.txb_address.Name = "txb_address";
            this.txb_address.Size = new System.Drawing.Size(74, 23);
            this.txb_address.TabIndex = 21;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new System.Drawing.Point(434, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(75, 20);
            this.label1.TabIndex = 22;
            this.label1.Text = "Address";
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(818, 670);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txb_address);
            this.Controls.Add(this.btn_disconnect);
            this.Controls.Add(this.btn_xlsxSelect);
            this.Controls.Add(this.txb_namespace);
            this.Controls.Add(this.dtb_opcVarTable);
            this.Controls.Add(this.txb_opcServerUrl);
            this.Controls.Add(this.btn_opcRead);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.username);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label6);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "OPC UA Client";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dtb_opcVarTable)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Button btn_opcRead;
        private System.Windows.Forms.TextBox txb_opcServerUrl;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox txb_namespace;
        private System.Windows.Forms.Label username;
        private System.Windows.Forms.DataGridView dtb_opcVarTable;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button btn_xlsxSelect;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btn_disconnect;
        private System.Windows.Forms.TextBox txb_address;
        private System.Windows.Forms.Label label1;
    }
}
