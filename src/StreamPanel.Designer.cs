namespace NDIAudioDeembedder
{
    partial class StreamPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used. A running stream is stopped first.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopStream();
                NewTek.NDIlib.find_destroy(m_finder);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblSource = new System.Windows.Forms.Label();
            this.cmbSource = new System.Windows.Forms.ComboBox();
            this.lblSendType = new System.Windows.Forms.Label();
            this.cmbSendType = new System.Windows.Forms.ComboBox();
            this.lblAsioDriver = new System.Windows.Forms.Label();
            this.cmbAsioDriver = new System.Windows.Forms.ComboBox();
            this.lblAsioChannel = new System.Windows.Forms.Label();
            this.numAsioChannel = new System.Windows.Forms.NumericUpDown();
            this.lblLatency = new System.Windows.Forms.Label();
            this.numLatency = new System.Windows.Forms.NumericUpDown();
            this.lblReaperHost = new System.Windows.Forms.Label();
            this.txtReaperHost = new System.Windows.Forms.TextBox();
            this.lblReaperName = new System.Windows.Forms.Label();
            this.txtReaperName = new System.Windows.Forms.TextBox();
            this.lstChannels = new System.Windows.Forms.CheckedListBox();
            this.pnlLevels = new System.Windows.Forms.FlowLayoutPanel();
            this.chkAutostart = new System.Windows.Forms.CheckBox();
            this.btnStartStop = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numAsioChannel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLatency)).BeginInit();
            this.SuspendLayout();
            // 
            // lblSource
            // 
            this.lblSource.AutoSize = true;
            this.lblSource.Location = new System.Drawing.Point(3, 6);
            this.lblSource.Name = "lblSource";
            this.lblSource.Size = new System.Drawing.Size(60, 13);
            this.lblSource.TabIndex = 0;
            this.lblSource.Text = "NDI source";
            // 
            // cmbSource
            // 
            this.cmbSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSource.FormattingEnabled = true;
            this.cmbSource.Location = new System.Drawing.Point(85, 3);
            this.cmbSource.Name = "cmbSource";
            this.cmbSource.Size = new System.Drawing.Size(203, 21);
            this.cmbSource.TabIndex = 1;
            this.cmbSource.DropDown += new System.EventHandler(this.cmbSource_DropDown);
            // 
            // lblSendType
            // 
            this.lblSendType.AutoSize = true;
            this.lblSendType.Location = new System.Drawing.Point(3, 33);
            this.lblSendType.Name = "lblSendType";
            this.lblSendType.Size = new System.Drawing.Size(60, 13);
            this.lblSendType.TabIndex = 2;
            this.lblSendType.Text = "Send type";
            // 
            // cmbSendType
            // 
            this.cmbSendType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSendType.FormattingEnabled = true;
            this.cmbSendType.Items.AddRange(new object[] {
            "ASIO",
            "ReaStream"});
            this.cmbSendType.Location = new System.Drawing.Point(85, 30);
            this.cmbSendType.Name = "cmbSendType";
            this.cmbSendType.Size = new System.Drawing.Size(203, 21);
            this.cmbSendType.TabIndex = 3;
            // 
            // lblAsioDriver
            // 
            this.lblAsioDriver.AutoSize = true;
            this.lblAsioDriver.Location = new System.Drawing.Point(3, 60);
            this.lblAsioDriver.Name = "lblAsioDriver";
            this.lblAsioDriver.Size = new System.Drawing.Size(60, 13);
            this.lblAsioDriver.TabIndex = 4;
            this.lblAsioDriver.Text = "ASIO driver";
            // 
            // cmbAsioDriver
            // 
            this.cmbAsioDriver.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbAsioDriver.FormattingEnabled = true;
            this.cmbAsioDriver.Location = new System.Drawing.Point(85, 57);
            this.cmbAsioDriver.Name = "cmbAsioDriver";
            this.cmbAsioDriver.Size = new System.Drawing.Size(203, 21);
            this.cmbAsioDriver.TabIndex = 5;
            // 
            // lblAsioChannel
            // 
            this.lblAsioChannel.AutoSize = true;
            this.lblAsioChannel.Location = new System.Drawing.Point(3, 87);
            this.lblAsioChannel.Name = "lblAsioChannel";
            this.lblAsioChannel.Size = new System.Drawing.Size(60, 13);
            this.lblAsioChannel.TabIndex = 6;
            this.lblAsioChannel.Text = "First output";
            // 
            // numAsioChannel
            // 
            this.numAsioChannel.Location = new System.Drawing.Point(85, 84);
            this.numAsioChannel.Maximum = new decimal(new int[] {
            255,
            0,
            0,
            0});
            this.numAsioChannel.Name = "numAsioChannel";
            this.numAsioChannel.Size = new System.Drawing.Size(50, 20);
            this.numAsioChannel.TabIndex = 7;
            // 
            // lblLatency
            // 
            this.lblLatency.AutoSize = true;
            this.lblLatency.Location = new System.Drawing.Point(150, 87);
            this.lblLatency.Name = "lblLatency";
            this.lblLatency.Size = new System.Drawing.Size(60, 13);
            this.lblLatency.TabIndex = 8;
            this.lblLatency.Text = "Latency (ms)";
            // 
            // numLatency
            // 
            this.numLatency.Location = new System.Drawing.Point(238, 84);
            this.numLatency.Maximum = new decimal(new int[] {
            5000,
            0,
            0,
            0});
            this.numLatency.Name = "numLatency";
            this.numLatency.Size = new System.Drawing.Size(50, 20);
            this.numLatency.TabIndex = 9;
            // 
            // lblReaperHost
            // 
            this.lblReaperHost.AutoSize = true;
            this.lblReaperHost.Location = new System.Drawing.Point(3, 114);
            this.lblReaperHost.Name = "lblReaperHost";
            this.lblReaperHost.Size = new System.Drawing.Size(60, 13);
            this.lblReaperHost.TabIndex = 10;
            this.lblReaperHost.Text = "REAPER host";
            // 
            // txtReaperHost
            // 
            this.txtReaperHost.Location = new System.Drawing.Point(85, 111);
            this.txtReaperHost.Name = "txtReaperHost";
            this.txtReaperHost.Size = new System.Drawing.Size(203, 20);
            this.txtReaperHost.TabIndex = 11;
            // 
            // lblReaperName
            // 
            this.lblReaperName.AutoSize = true;
            this.lblReaperName.Location = new System.Drawing.Point(3, 141);
            this.lblReaperName.Name = "lblReaperName";
            this.lblReaperName.Size = new System.Drawing.Size(60, 13);
            this.lblReaperName.TabIndex = 12;
            this.lblReaperName.Text = "Stream name";
            // 
            // txtReaperName
            // 
            this.txtReaperName.Location = new System.Drawing.Point(85, 138);
            this.txtReaperName.Name = "txtReaperName";
            this.txtReaperName.Size = new System.Drawing.Size(203, 20);
            this.txtReaperName.TabIndex = 13;
            // 
            // lstChannels
            // 
            this.lstChannels.CheckOnClick = true;
            this.lstChannels.FormattingEnabled = true;
            this.lstChannels.Location = new System.Drawing.Point(6, 165);
            this.lstChannels.Name = "lstChannels";
            this.lstChannels.Size = new System.Drawing.Size(135, 124);
            this.lstChannels.TabIndex = 14;
            this.lstChannels.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstChannels_ItemCheck);
            // 
            // pnlLevels
            // 
            this.pnlLevels.Location = new System.Drawing.Point(150, 165);
            this.pnlLevels.Name = "pnlLevels";
            this.pnlLevels.Size = new System.Drawing.Size(138, 124);
            this.pnlLevels.TabIndex = 15;
            // 
            // chkAutostart
            // 
            this.chkAutostart.AutoSize = true;
            this.chkAutostart.Location = new System.Drawing.Point(6, 299);
            this.chkAutostart.Name = "chkAutostart";
            this.chkAutostart.Size = new System.Drawing.Size(68, 17);
            this.chkAutostart.TabIndex = 16;
            this.chkAutostart.Text = "Autostart";
            this.chkAutostart.UseVisualStyleBackColor = true;
            // 
            // btnStartStop
            // 
            this.btnStartStop.Location = new System.Drawing.Point(213, 295);
            this.btnStartStop.Name = "btnStartStop";
            this.btnStartStop.Size = new System.Drawing.Size(75, 23);
            this.btnStartStop.TabIndex = 17;
            this.btnStartStop.Text = "Start";
            this.btnStartStop.UseVisualStyleBackColor = true;
            this.btnStartStop.Click += new System.EventHandler(this.btnStartStop_Click);
            // 
            // StreamPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblSource);
            this.Controls.Add(this.cmbSource);
            this.Controls.Add(this.lblSendType);
            this.Controls.Add(this.cmbSendType);
            this.Controls.Add(this.lblAsioDriver);
            this.Controls.Add(this.cmbAsioDriver);
            this.Controls.Add(this.lblAsioChannel);
            this.Controls.Add(this.numAsioChannel);
            this.Controls.Add(this.lblLatency);
            this.Controls.Add(this.numLatency);
            this.Controls.Add(this.lblReaperHost);
            this.Controls.Add(this.txtReaperHost);
            this.Controls.Add(this.lblReaperName);
            this.Controls.Add(this.txtReaperName);
            this.Controls.Add(this.lstChannels);
            this.Controls.Add(this.pnlLevels);
            this.Controls.Add(this.chkAutostart);
            this.Controls.Add(this.btnStartStop);
            this.Name = "StreamPanel";
            this.Size = new System.Drawing.Size(291, 327);
            ((System.ComponentModel.ISupportInitialize)(this.numAsioChannel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numLatency)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblSource;
        private System.Windows.Forms.ComboBox cmbSource;
        private System.Windows.Forms.Label lblSendType;
        private System.Windows.Forms.ComboBox cmbSendType;
        private System.Windows.Forms.Label lblAsioDriver;
        private System.Windows.Forms.ComboBox cmbAsioDriver;
        private System.Windows.Forms.Label lblAsioChannel;
        private System.Windows.Forms.NumericUpDown numAsioChannel;
        private System.Windows.Forms.Label lblLatency;
        private System.Windows.Forms.NumericUpDown numLatency;
        private System.Windows.Forms.Label lblReaperHost;
        private System.Windows.Forms.TextBox txtReaperHost;
        private System.Windows.Forms.Label lblReaperName;
        private System.Windows.Forms.TextBox txtReaperName;
        private System.Windows.Forms.CheckedListBox lstChannels;
        private System.Windows.Forms.FlowLayoutPanel pnlLevels;
        private System.Windows.Forms.CheckBox chkAutostart;
        private System.Windows.Forms.Button btnStartStop;
    }
}
