namespace homeagain
{
    partial class main
    {
        private System.ComponentModel.IContainer components = null;

        private packetsDataSet packetsDataSet;
        private System.Windows.Forms.BindingSource packetinfoBindingSource;
        private homeagain.packetsDataSetTableAdapters.packetinfoTableAdapter packetinfoTableAdapter;
        private System.Windows.Forms.Button cmdCapture;
        private System.Windows.Forms.Button cmdView;
        private System.Windows.Forms.Button cmdConfigure;
        private System.Windows.Forms.Button cmdExit;
        private System.Windows.Forms.Button cmdAnalyze;
        private System.Windows.Forms.BindingSource processBindingSource;
        private processDataSet processDataSet;
        private homeagain.processDataSetTableAdapters.processTableAdapter processTableAdapter;
        private System.Windows.Forms.NotifyIcon icoHomeagain;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(main));
            this.cmdCapture = new System.Windows.Forms.Button();
            this.cmdView = new System.Windows.Forms.Button();
            this.cmdConfigure = new System.Windows.Forms.Button();
            this.cmdExit = new System.Windows.Forms.Button();
            this.cmdAnalyze = new System.Windows.Forms.Button();
            this.packetinfoBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.packetsDataSet = new packetsDataSet();
            this.packetinfoTableAdapter = new homeagain.packetsDataSetTableAdapters.packetinfoTableAdapter();
            this.processBindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.processDataSet = new processDataSet();
            this.processTableAdapter = new homeagain.processDataSetTableAdapters.processTableAdapter();
            this.icoHomeagain = new System.Windows.Forms.NotifyIcon(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.packetinfoBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.packetsDataSet)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.processBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.processDataSet)).BeginInit();
            this.SuspendLayout();
            // 
            // cmdCapture
            // 
            this.cmdCapture.Location = new System.Drawing.Point(12, 7);
            this.cmdCapture.Name = "cmdCapture";
            this.cmdCapture.Size = new System.Drawing.Size(80, 23);
            this.cmdCapture.TabIndex = 7;
            this.cmdCapture.Text = "I'm Away";
            this.cmdCapture.UseVisualStyleBackColor = true;
            this.cmdCapture.Click += new System.EventHandler(this.cmdCapture_Click);
            // 
            // cmdView
            // 
            this.cmdView.Location = new System.Drawing.Point(12, 95);
            this.cmdView.Name = "cmdView";
            this.cmdView.Size = new System.Drawing.Size(80, 23);
            this.cmdView.TabIndex = 9;
            this.cmdView.Text = "View (Debug)";
            this.cmdView.UseVisualStyleBackColor = true;
            this.cmdView.Click += new System.EventHandler(this.cmdView_Click);
            // 
            // cmdConfigure
            // 
            this.cmdConfigure.Location = new System.Drawing.Point(12, 66);
            this.cmdConfigure.Name = "cmdConfigure";
            this.cmdConfigure.Size = new System.Drawing.Size(80, 23);
            this.cmdConfigure.TabIndex = 10;
            this.cmdConfigure.Text = "Settings >>";
            this.cmdConfigure.UseVisualStyleBackColor = true;
            this.cmdConfigure.Click += new System.EventHandler(this.cmdConfigure_Click);
            // 
            // cmdExit
            // 
            this.cmdExit.Location = new System.Drawing.Point(12, 137);
            this.cmdExit.Name = "cmdExit";
            this.cmdExit.Size = new System.Drawing.Size(80, 37);
            this.cmdExit.TabIndex = 11;
            this.cmdExit.Text = "Quit Home Again";
            this.cmdExit.UseVisualStyleBackColor = true;
            this.cmdExit.Click += new System.EventHandler(this.cmdExit_Click);
            // 
            // cmdAnalyze
            // 
            this.cmdAnalyze.Location = new System.Drawing.Point(13, 37);
            this.cmdAnalyze.Name = "cmdAnalyze";
            this.cmdAnalyze.Size = new System.Drawing.Size(80, 23);
            this.cmdAnalyze.TabIndex = 12;
            this.cmdAnalyze.Text = "Analyze >>";
            this.cmdAnalyze.UseVisualStyleBackColor = true;
            this.cmdAnalyze.Click += new System.EventHandler(this.analyze_Click);
            // 
            // packetinfoBindingSource
            // 
            this.packetinfoBindingSource.DataMember = "packetinfo";
            this.packetinfoBindingSource.DataSource = this.packetsDataSet;
            // 
            // packetsDataSet
            // 
            this.packetsDataSet.DataSetName = "packetsDataSet";
            this.packetsDataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // packetinfoTableAdapter
            // 
            this.packetinfoTableAdapter.ClearBeforeFill = true;
            // 
            // processBindingSource
            // 
            this.processBindingSource.AllowNew = true;
            this.processBindingSource.DataMember = "process";
            this.processBindingSource.DataSource = this.processDataSet;
            // 
            // processDataSet
            // 
            this.processDataSet.DataSetName = "processDataSet";
            this.processDataSet.SchemaSerializationMode = System.Data.SchemaSerializationMode.IncludeSchema;
            // 
            // processTableAdapter
            // 
            this.processTableAdapter.ClearBeforeFill = true;
            // 
            // icoHomeagain
            // 
            this.icoHomeagain.Icon = ((System.Drawing.Icon)(resources.GetObject("icoHomeagain.Icon")));
            this.icoHomeagain.Text = "Home Again";
            this.icoHomeagain.Visible = true;
            this.icoHomeagain.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.icoHomeagain_MouseDoubleClick);
            // 
            // main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(90, 182);
            this.ControlBox = false;
            this.Controls.Add(this.cmdAnalyze);
            this.Controls.Add(this.cmdExit);
            this.Controls.Add(this.cmdConfigure);
            this.Controls.Add(this.cmdView);
            this.Controls.Add(this.cmdCapture);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "main";
            this.Text = "Home Again";
            this.Load += new System.EventHandler(this.main_Load_1);
            ((System.ComponentModel.ISupportInitialize)(this.packetinfoBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.packetsDataSet)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.processBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.processDataSet)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
