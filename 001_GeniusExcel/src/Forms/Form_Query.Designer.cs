namespace GeniusExcel.Forms
{
	partial class Form_Query
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.lblDescription = new System.Windows.Forms.Label();
			this.lblName = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.grpParameters = new System.Windows.Forms.GroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.label7 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.btnIncludeAll = new System.Windows.Forms.Button();
			this.btnRemoveAll = new System.Windows.Forms.Button();
			this.btnIncludeOne = new System.Windows.Forms.Button();
			this.btnRemoveOne = new System.Windows.Forms.Button();
			this.btnDown = new System.Windows.Forms.Button();
			this.btnUp = new System.Windows.Forms.Button();
			this.chkDescending3 = new System.Windows.Forms.CheckBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.chkDescending2 = new System.Windows.Forms.CheckBox();
			this.cmbSortBy3 = new System.Windows.Forms.ComboBox();
			this.cmbSortBy2 = new System.Windows.Forms.ComboBox();
			this.cmbSortBy1 = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.chkDescending1 = new System.Windows.Forms.CheckBox();
			this.lstNotIncluded = new System.Windows.Forms.ListBox();
			this.lstIncluded = new System.Windows.Forms.ListBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.label2 = new System.Windows.Forms.Label();
			this.chkAutoFilter = new System.Windows.Forms.CheckBox();
			this.chkFillAdjacent = new System.Windows.Forms.CheckBox();
			this.chkRefreshOnOpen = new System.Windows.Forms.CheckBox();
			this.chkAdjustWidth = new System.Windows.Forms.CheckBox();
			this.chkShowHeader = new System.Windows.Forms.CheckBox();
			this.btnDelete = new System.Windows.Forms.Button();
			this.tbxStartingCell = new System.Windows.Forms.TextBox();
			this.btnFreeze = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(455, 412);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 0;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
			this.btnOK.Location = new System.Drawing.Point(368, 412);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.lblDescription);
			this.groupBox1.Controls.Add(this.lblName);
			this.groupBox1.Location = new System.Drawing.Point(4, 2);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(529, 90);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Details";
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(10, 38);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(511, 43);
			this.lblDescription.TabIndex = 1;
			this.lblDescription.Text = "Description";
			// 
			// lblName
			// 
			this.lblName.AutoSize = true;
			this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblName.Location = new System.Drawing.Point(10, 16);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(39, 13);
			this.lblName.TabIndex = 0;
			this.lblName.Text = "Name";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(10, 101);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(65, 13);
			this.label1.TabIndex = 4;
			this.label1.Text = "Starting cell:";
			// 
			// grpParameters
			// 
			this.grpParameters.Location = new System.Drawing.Point(4, 124);
			this.grpParameters.Name = "grpParameters";
			this.grpParameters.Size = new System.Drawing.Size(529, 21);
			this.grpParameters.TabIndex = 5;
			this.grpParameters.TabStop = false;
			this.grpParameters.Text = "Parameters";
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBox3.Controls.Add(this.label7);
			this.groupBox3.Controls.Add(this.label6);
			this.groupBox3.Controls.Add(this.btnIncludeAll);
			this.groupBox3.Controls.Add(this.btnRemoveAll);
			this.groupBox3.Controls.Add(this.btnIncludeOne);
			this.groupBox3.Controls.Add(this.btnRemoveOne);
			this.groupBox3.Controls.Add(this.btnDown);
			this.groupBox3.Controls.Add(this.btnUp);
			this.groupBox3.Controls.Add(this.chkDescending3);
			this.groupBox3.Controls.Add(this.label5);
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Controls.Add(this.chkDescending2);
			this.groupBox3.Controls.Add(this.cmbSortBy3);
			this.groupBox3.Controls.Add(this.cmbSortBy2);
			this.groupBox3.Controls.Add(this.cmbSortBy1);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Controls.Add(this.chkDescending1);
			this.groupBox3.Controls.Add(this.lstNotIncluded);
			this.groupBox3.Controls.Add(this.lstIncluded);
			this.groupBox3.Location = new System.Drawing.Point(4, 147);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(529, 154);
			this.groupBox3.TabIndex = 6;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Columns";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new System.Drawing.Point(37, 15);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(128, 13);
			this.label7.TabIndex = 9;
			this.label7.Text = "Include following columns";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new System.Drawing.Point(228, 15);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(76, 13);
			this.label6.TabIndex = 17;
			this.label6.Text = "Do not include";
			// 
			// btnIncludeAll
			// 
			this.btnIncludeAll.Location = new System.Drawing.Point(198, 111);
			this.btnIncludeAll.Name = "btnIncludeAll";
			this.btnIncludeAll.Size = new System.Drawing.Size(27, 23);
			this.btnIncludeAll.TabIndex = 16;
			this.btnIncludeAll.Text = "<<";
			this.btnIncludeAll.UseVisualStyleBackColor = true;
			this.btnIncludeAll.Click += new System.EventHandler(this.btnIncludeAll_Click);
			// 
			// btnRemoveAll
			// 
			this.btnRemoveAll.Location = new System.Drawing.Point(198, 88);
			this.btnRemoveAll.Name = "btnRemoveAll";
			this.btnRemoveAll.Size = new System.Drawing.Size(27, 23);
			this.btnRemoveAll.TabIndex = 15;
			this.btnRemoveAll.Text = ">>";
			this.btnRemoveAll.UseVisualStyleBackColor = true;
			this.btnRemoveAll.Click += new System.EventHandler(this.btnRemoveAll_Click);
			// 
			// btnIncludeOne
			// 
			this.btnIncludeOne.Location = new System.Drawing.Point(198, 55);
			this.btnIncludeOne.Name = "btnIncludeOne";
			this.btnIncludeOne.Size = new System.Drawing.Size(27, 23);
			this.btnIncludeOne.TabIndex = 14;
			this.btnIncludeOne.Text = "<";
			this.btnIncludeOne.UseVisualStyleBackColor = true;
			this.btnIncludeOne.Click += new System.EventHandler(this.btnIncludeOne_Click);
			// 
			// btnRemoveOne
			// 
			this.btnRemoveOne.Location = new System.Drawing.Point(198, 31);
			this.btnRemoveOne.Name = "btnRemoveOne";
			this.btnRemoveOne.Size = new System.Drawing.Size(27, 23);
			this.btnRemoveOne.TabIndex = 13;
			this.btnRemoveOne.Text = ">";
			this.btnRemoveOne.UseVisualStyleBackColor = true;
			this.btnRemoveOne.Click += new System.EventHandler(this.btnRemoveOne_Click);
			// 
			// btnDown
			// 
			this.btnDown.Location = new System.Drawing.Point(6, 77);
			this.btnDown.Name = "btnDown";
			this.btnDown.Size = new System.Drawing.Size(28, 23);
			this.btnDown.TabIndex = 13;
			this.btnDown.Text = "▼";
			this.btnDown.UseVisualStyleBackColor = true;
			this.btnDown.Click += new System.EventHandler(this.btnDown_Click);
			// 
			// btnUp
			// 
			this.btnUp.Location = new System.Drawing.Point(6, 48);
			this.btnUp.Name = "btnUp";
			this.btnUp.Size = new System.Drawing.Size(28, 23);
			this.btnUp.TabIndex = 12;
			this.btnUp.Text = "▲";
			this.btnUp.UseVisualStyleBackColor = true;
			this.btnUp.Click += new System.EventHandler(this.btnUp_Click);
			// 
			// chkDescending3
			// 
			this.chkDescending3.AutoSize = true;
			this.chkDescending3.Location = new System.Drawing.Point(443, 100);
			this.chkDescending3.Name = "chkDescending3";
			this.chkDescending3.Size = new System.Drawing.Size(83, 17);
			this.chkDescending3.TabIndex = 10;
			this.chkDescending3.Text = "Descending";
			this.chkDescending3.UseVisualStyleBackColor = true;
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new System.Drawing.Point(393, 100);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(46, 13);
			this.label5.TabIndex = 11;
			this.label5.Text = "Then by";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(391, 59);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(46, 13);
			this.label4.TabIndex = 10;
			this.label4.Text = "Then by";
			// 
			// chkDescending2
			// 
			this.chkDescending2.AutoSize = true;
			this.chkDescending2.Location = new System.Drawing.Point(443, 57);
			this.chkDescending2.Name = "chkDescending2";
			this.chkDescending2.Size = new System.Drawing.Size(83, 17);
			this.chkDescending2.TabIndex = 9;
			this.chkDescending2.Text = "Descending";
			this.chkDescending2.UseVisualStyleBackColor = true;
			// 
			// cmbSortBy3
			// 
			this.cmbSortBy3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSortBy3.FormattingEnabled = true;
			this.cmbSortBy3.Location = new System.Drawing.Point(396, 120);
			this.cmbSortBy3.Name = "cmbSortBy3";
			this.cmbSortBy3.Size = new System.Drawing.Size(125, 21);
			this.cmbSortBy3.TabIndex = 8;
			this.cmbSortBy3.SelectedIndexChanged += new System.EventHandler(this.cmbSortBy3_SelectedIndexChanged);
			// 
			// cmbSortBy2
			// 
			this.cmbSortBy2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSortBy2.FormattingEnabled = true;
			this.cmbSortBy2.Location = new System.Drawing.Point(396, 76);
			this.cmbSortBy2.Name = "cmbSortBy2";
			this.cmbSortBy2.Size = new System.Drawing.Size(125, 21);
			this.cmbSortBy2.TabIndex = 5;
			this.cmbSortBy2.SelectedIndexChanged += new System.EventHandler(this.cmbSortBy2_SelectedIndexChanged);
			// 
			// cmbSortBy1
			// 
			this.cmbSortBy1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSortBy1.FormattingEnabled = true;
			this.cmbSortBy1.Location = new System.Drawing.Point(396, 33);
			this.cmbSortBy1.Name = "cmbSortBy1";
			this.cmbSortBy1.Size = new System.Drawing.Size(125, 21);
			this.cmbSortBy1.TabIndex = 4;
			this.cmbSortBy1.SelectedIndexChanged += new System.EventHandler(this.cmbSortBy1_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(391, 15);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(40, 13);
			this.label3.TabIndex = 3;
			this.label3.Text = "Sort by";
			// 
			// chkDescending1
			// 
			this.chkDescending1.AutoSize = true;
			this.chkDescending1.Location = new System.Drawing.Point(443, 15);
			this.chkDescending1.Name = "chkDescending1";
			this.chkDescending1.Size = new System.Drawing.Size(83, 17);
			this.chkDescending1.TabIndex = 2;
			this.chkDescending1.Text = "Descending";
			this.chkDescending1.UseVisualStyleBackColor = true;
			// 
			// lstNotIncluded
			// 
			this.lstNotIncluded.FormattingEnabled = true;
			this.lstNotIncluded.Location = new System.Drawing.Point(231, 33);
			this.lstNotIncluded.Name = "lstNotIncluded";
			this.lstNotIncluded.Size = new System.Drawing.Size(154, 108);
			this.lstNotIncluded.TabIndex = 1;
			// 
			// lstIncluded
			// 
			this.lstIncluded.FormattingEnabled = true;
			this.lstIncluded.Location = new System.Drawing.Point(40, 33);
			this.lstIncluded.Name = "lstIncluded";
			this.lstIncluded.Size = new System.Drawing.Size(152, 108);
			this.lstIncluded.TabIndex = 0;
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBox4.Controls.Add(this.label2);
			this.groupBox4.Controls.Add(this.chkAutoFilter);
			this.groupBox4.Controls.Add(this.chkFillAdjacent);
			this.groupBox4.Controls.Add(this.chkRefreshOnOpen);
			this.groupBox4.Controls.Add(this.chkAdjustWidth);
			this.groupBox4.Controls.Add(this.chkShowHeader);
			this.groupBox4.Location = new System.Drawing.Point(4, 302);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(529, 104);
			this.groupBox4.TabIndex = 7;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Settings";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(10, 68);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(473, 32);
			this.label2.TabIndex = 8;
			this.label2.Text = "Additional settings can be applied to the query once it has been created by right" +
    " clicking the query range and selecting \'Data Range Properties...\'";
			// 
			// chkAutoFilter
			// 
			this.chkAutoFilter.AutoSize = true;
			this.chkAutoFilter.Location = new System.Drawing.Point(306, 20);
			this.chkAutoFilter.Name = "chkAutoFilter";
			this.chkAutoFilter.Size = new System.Drawing.Size(67, 17);
			this.chkAutoFilter.TabIndex = 4;
			this.chkAutoFilter.Text = "Autofilter";
			this.chkAutoFilter.UseVisualStyleBackColor = true;
			// 
			// chkFillAdjacent
			// 
			this.chkFillAdjacent.AutoSize = true;
			this.chkFillAdjacent.Checked = true;
			this.chkFillAdjacent.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkFillAdjacent.Location = new System.Drawing.Point(142, 43);
			this.chkFillAdjacent.Name = "chkFillAdjacent";
			this.chkFillAdjacent.Size = new System.Drawing.Size(128, 17);
			this.chkFillAdjacent.TabIndex = 3;
			this.chkFillAdjacent.Text = "Fill Adjacent Formulas";
			this.chkFillAdjacent.UseVisualStyleBackColor = true;
			// 
			// chkRefreshOnOpen
			// 
			this.chkRefreshOnOpen.AutoSize = true;
			this.chkRefreshOnOpen.Checked = true;
			this.chkRefreshOnOpen.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkRefreshOnOpen.Location = new System.Drawing.Point(142, 20);
			this.chkRefreshOnOpen.Name = "chkRefreshOnOpen";
			this.chkRefreshOnOpen.Size = new System.Drawing.Size(158, 17);
			this.chkRefreshOnOpen.TabIndex = 2;
			this.chkRefreshOnOpen.Text = "Refresh on Workbook open";
			this.chkRefreshOnOpen.UseVisualStyleBackColor = true;
			// 
			// chkAdjustWidth
			// 
			this.chkAdjustWidth.AutoSize = true;
			this.chkAdjustWidth.Checked = true;
			this.chkAdjustWidth.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkAdjustWidth.Location = new System.Drawing.Point(14, 43);
			this.chkAdjustWidth.Name = "chkAdjustWidth";
			this.chkAdjustWidth.Size = new System.Drawing.Size(124, 17);
			this.chkAdjustWidth.TabIndex = 1;
			this.chkAdjustWidth.Text = "Adjust Column Width";
			this.chkAdjustWidth.UseVisualStyleBackColor = true;
			// 
			// chkShowHeader
			// 
			this.chkShowHeader.AutoSize = true;
			this.chkShowHeader.Checked = true;
			this.chkShowHeader.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkShowHeader.Location = new System.Drawing.Point(14, 20);
			this.chkShowHeader.Name = "chkShowHeader";
			this.chkShowHeader.Size = new System.Drawing.Size(91, 17);
			this.chkShowHeader.TabIndex = 0;
			this.chkShowHeader.Text = "Show Header";
			this.chkShowHeader.UseVisualStyleBackColor = true;
			// 
			// btnDelete
			// 
			this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
			this.btnDelete.Location = new System.Drawing.Point(6, 412);
			this.btnDelete.Name = "btnDelete";
			this.btnDelete.Size = new System.Drawing.Size(75, 23);
			this.btnDelete.TabIndex = 8;
			this.btnDelete.Text = "Delete";
			this.btnDelete.UseVisualStyleBackColor = true;
			this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
			// 
			// tbxStartingCell
			// 
			this.tbxStartingCell.Location = new System.Drawing.Point(81, 98);
			this.tbxStartingCell.Name = "tbxStartingCell";
			this.tbxStartingCell.Size = new System.Drawing.Size(188, 20);
			this.tbxStartingCell.TabIndex = 9;
			this.tbxStartingCell.Enter += new System.EventHandler(this.textBox_Enter);
			this.tbxStartingCell.Leave += new System.EventHandler(this.textBox_Leave);
			// 
			// btnFreeze
			// 
			this.btnFreeze.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom)));
			this.btnFreeze.Location = new System.Drawing.Point(87, 412);
			this.btnFreeze.Name = "btnFreeze";
			this.btnFreeze.Size = new System.Drawing.Size(75, 23);
			this.btnFreeze.TabIndex = 10;
			this.btnFreeze.Text = "Freeze";
			this.btnFreeze.UseVisualStyleBackColor = true;
			this.btnFreeze.Click += new System.EventHandler(this.btnFreeze_Click);
			// 
			// Form_Query
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(540, 441);
			this.Controls.Add(this.btnFreeze);
			this.Controls.Add(this.tbxStartingCell);
			this.Controls.Add(this.btnDelete);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.grpParameters);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form_Query";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Query";
			this.TopMost = true;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblDescription;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox grpParameters;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.ListBox lstIncluded;
		private System.Windows.Forms.ListBox lstNotIncluded;
		private System.Windows.Forms.CheckBox chkDescending1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cmbSortBy3;
		private System.Windows.Forms.ComboBox cmbSortBy2;
		private System.Windows.Forms.ComboBox cmbSortBy1;
		private System.Windows.Forms.CheckBox chkDescending3;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.CheckBox chkDescending2;
		private System.Windows.Forms.Button btnDown;
		private System.Windows.Forms.Button btnUp;
		private System.Windows.Forms.Button btnRemoveOne;
		private System.Windows.Forms.Button btnIncludeOne;
		private System.Windows.Forms.Button btnIncludeAll;
		private System.Windows.Forms.Button btnRemoveAll;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox chkAutoFilter;
		private System.Windows.Forms.CheckBox chkFillAdjacent;
		private System.Windows.Forms.CheckBox chkRefreshOnOpen;
		private System.Windows.Forms.CheckBox chkAdjustWidth;
		private System.Windows.Forms.CheckBox chkShowHeader;
		private System.Windows.Forms.Button btnDelete;
		private System.Windows.Forms.TextBox tbxStartingCell;
		private System.Windows.Forms.Button btnFreeze;
	}
}
