/*
 * Dialog for building or editing an Excel web query that pulls an Operation's results into a
 * worksheet. One constructor sets up a new query with every column included; the other restores
 * the columns, sort order, parameter values and settings of an existing QueryTable. The user picks
 * the included columns and their order, up to three sort keys, and a value or cell address for
 * each input parameter. While a parameter or starting-cell box has focus, cells selected in Excel
 * are written into it through QueryManager. On OK, SaveQuery deletes any old table, builds a
 * connection string from the form, adds a new QueryTable at the starting cell, binds its
 * parameters and refreshes it.
 */
using Microsoft.Office.Interop.Excel;

using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Code;
using GeniusExcel.Core.Logging;
using Logger = GeniusExcel.Core.Logging.Logger;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using _Excel = Microsoft.Office.Interop.Excel;
using TextBox = System.Windows.Forms.TextBox;
using Label = System.Windows.Forms.Label;

namespace GeniusExcel.Forms
{
	public partial class Form_Query : Form
	{
		/// <summary>
		/// Vertical pitch in pixels of one parameter row. AddParameter uses it to place each row
		/// and SetSize uses it to grow the form, so both stay in step.
		/// </summary>
		private int parameterHeight = 42;
		/// <summary>
		/// Holds one box per added parameter, in the order they were added. SaveQuery binds the
		/// boxes to table.Parameters by this position, and GetParameters numbers its placeholders
		/// by it, so the order must not change.
		/// </summary>
		private List<TextBox> parameterBoxes = new List<TextBox>();
		/// <summary>
		/// Null when creating a new query; set only by Initialize when editing an existing one.
		/// SaveQuery deletes it and sets it back to null.
		/// </summary>
		private QueryTable table;
		private Operation operation;
		
		/// <summary>
		/// The box currently receiving cell addresses from Excel, or null when no tracked box has
		/// focus.
		/// </summary>
		private TextBox activeBox;
		/// <summary>
		/// Counts the parameter rows laid out so far, so the next row goes below the last one.
		/// </summary>
		private int numberOfParameters = 0;

		private QueryManager queryManager = new QueryManager();

		public Form_Query()
		{
			InitializeComponent();

			// The lists hold Column objects, so they show each column's Name property.
			this.lstIncluded.ValueMember = "Name";
			this.lstIncluded.DisplayMember = "Name";
			this.lstNotIncluded.ValueMember = "Name";
			this.lstNotIncluded.DisplayMember = "Name";
		}

		#region For Creating a new Query

		public Form_Query(Operation operation)
			: this()
		{
			// No table exists yet, so there is nothing to delete or freeze.
			this.btnDelete.Visible = false;
			this.btnFreeze.Visible = false;
			this.operation = operation;

			lblDescription.Text = operation.Description;
			lblName.Text = operation.Name;

			// Index 0 of every sort combo is "(none)", so column k of Columns.Values sits at index
			// k+1 and any SelectedIndex above 0 means a real column.
			cmbSortBy1.Items.Add("(none)");
			cmbSortBy2.Items.Add("(none)");
			cmbSortBy3.Items.Add("(none)");

			// A new query starts with every column included, in the Operation's own order.
			foreach (Column column in operation.Columns.Values)
			{
				lstIncluded.Items.Add(column);
				
				cmbSortBy1.Items.Add(column.Name);
				cmbSortBy2.Items.Add(column.Name);
				cmbSortBy3.Items.Add(column.Name);
			}

			foreach (InputParameter parameter in operation.InputParameters.Values)
			{
				AddParameter(parameter);
			}

			if (this.parameterBoxes.Count > 0)
			{
				this.parameterBoxes[0].Select();
			}

			// Called after all rows are added, so the form grows by exactly one row height per
			// parameter.
			this.SetSize(operation.InputParameters.Count);
			// Starts with only the first sort combo enabled and nothing selected.
			InitializeSorts();

			// Pre-fills the starting cell with Excel's active cell, when QueryManager reports one.
			LoadStartingCell();
		}

		#endregion For Creating a new Query

		#region For Updating an Existing Query
	
		public Form_Query(Operation operation, QueryInfo info, QueryTable table)
			: this()
		{
			Initialize(operation, info, table);
		}

		private void Initialize(Operation operation, QueryInfo info, QueryTable table)
		{
			this.operation = operation;
			this.table = table;

			lblDescription.Text = operation.Description;
			lblName.Text = operation.Name;

			cmbSortBy1.Items.Add("(none)");
			cmbSortBy2.Items.Add("(none)");
			cmbSortBy3.Items.Add("(none)");

			foreach (Column column in operation.Columns.Values)
			{
				cmbSortBy1.Items.Add(column.Name);
				cmbSortBy2.Items.Add(column.Name);
				cmbSortBy3.Items.Add(column.Name);

				// Columns left out of the saved query go to the right-hand list in the Operation's
				// order.
				if (!info.ColumnIndexes.Contains(column.Ordinal))
				{
					this.lstNotIncluded.Items.Add(column);
				}
			}

			// Included columns are added in the saved order of info.ColumnIndexes, so the output
			// column order set earlier is kept. Each one is looked up by its ordinal.
			foreach (int ordinal in info.ColumnIndexes)
			{
				Column column = operation.Columns[ordinal];
				lstIncluded.Items.Add(column);
			}
			
			// Resets and disables all sort controls before the saved sorts re-enable the ones in
			// use.
			InitializeSorts();

			if (info.SortInfos.Count > 0)
			{
				// Only the first three SortInfos fill the three sort rows; any further entries are
				// ignored. If FindStringExact does not find the saved name, it returns -1 and the
				// combo stays blank.
				for (int i = 0; i < info.SortInfos.Count; i++)
				{
					SortInfo sortInfo = info.SortInfos[i];

					if (i == 0)
					{
						cmbSortBy1.SelectedIndex = cmbSortBy1.FindStringExact(sortInfo.ColumnName);
						this.chkDescending1.Enabled = true;
						if (sortInfo.Descending)
						{
							this.chkDescending1.Checked = true;
						}
					}

					if (i == 1)
					{
						cmbSortBy2.Enabled = true;
						cmbSortBy2.SelectedIndex = cmbSortBy2.FindStringExact(sortInfo.ColumnName);
						this.chkDescending2.Enabled = true;
						if (sortInfo.Descending)
						{
							this.chkDescending2.Checked = true;
						}
					}

					if (i == 2)
					{
						cmbSortBy3.Enabled = true;
						cmbSortBy3.SelectedIndex = cmbSortBy3.FindStringExact(sortInfo.ColumnName);
						this.chkDescending3.Enabled = true;
						if (sortInfo.Descending)
						{
							this.chkDescending3.Checked = true;
						}

					}
				}
			}

			this.SetSize(operation.InputParameters.Count);

			// A box is added only for parameters whose name matches one on the table, so an
			// unmatched parameter gets no row. SetSize above has already grown the form for every
			// input parameter.
			if (table != null)
			{
				foreach (InputParameter parameter in operation.InputParameters.Values)
				{
					foreach (_Excel.Parameter tableParameter in table.Parameters)
					{
						if (tableParameter.Name == parameter.Name)
						{
							string value = string.Empty;

							// A range parameter is shown as "Sheet!address" so GetRange can
							// resolve it again on save; a constant is shown as its value's text.
							if (tableParameter.Type == XlParameterType.xlRange)
							{
								Range range = tableParameter.SourceRange as _Excel.Range;
								value = range.Worksheet.Name + "!" + range.get_Address(Type.Missing, Type.Missing, _Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing);
							}
							else if (tableParameter.Type == XlParameterType.xlConstant)
							{
								value = tableParameter.Value.ToString();
							}

							AddParameter(parameter, value);
						}
					}
				}

				// The existing table's destination becomes the starting cell, written in the same
				// "Sheet!address" form.
				LoadStartingCell(table.Destination.Worksheet.Name + "!" + table.Destination.get_Address(Type.Missing, Type.Missing, _Excel.XlReferenceStyle.xlA1, Type.Missing, Type.Missing));
			}
            
			if (this.parameterBoxes.Count > 0)
			{
				this.parameterBoxes[0].Focus();
			}
			
			if (table.RefreshOnFileOpen)
			{
				this.chkRefreshOnOpen.Checked = true;
			}
			
			if (table.FillAdjacentFormulas)
			{
				this.chkFillAdjacent.Checked = true;
			}

			// Header visibility is copied both ways, because the header checkbox starts checked in
			// the designer.
			if (table.FieldNames)
			{
				this.chkShowHeader.Checked = true;
			}
			else
			{
				this.chkShowHeader.Checked = false;
			}

			if (table.AdjustColumnWidth)
			{
				this.chkAdjustWidth.Checked = true;
			}
		}

		#endregion For Updating an Existing Query


		public void AddParameter(InputParameter parameter)
		{
			AddParameter(parameter, string.Empty);
		}

		public void AddParameter(InputParameter parameter, string value)
		{
			// Each row is offset by parameterHeight. For example, the third parameter
			// (numberOfParameters = 2) gets top = 84, so its name label sits at 103 and its text
			// box at 119.
			int top = this.numberOfParameters * this.parameterHeight;
			
			Label label = new Label();
			label.Top = 19 + top;
			label.Left = 11;
			label.Height = 13;
			label.Text = parameter.Name;

			TextBox textBox = new TextBox();
			textBox.Width = 171;
			textBox.Top = 35 + top;
			textBox.Left = 13;
			// The Tag holds the InputParameter, which GetParameters reads back to name the
			// placeholder.
			textBox.Tag = parameter;
			textBox.Text = value;
			// Parameter boxes share the starting-cell box's focus handlers, so each can pick up
			// cell addresses from Excel.
			textBox.Enter += new EventHandler(textBox_Enter);
			textBox.Leave += new EventHandler(textBox_Leave);
			this.parameterBoxes.Add(textBox);

			Label descriptionLabel = new Label();
			descriptionLabel.AutoSize = false;
			descriptionLabel.Height = 36;
			descriptionLabel.Width = 349;
			descriptionLabel.Top = 19 + top;
			descriptionLabel.Left = 190;
			descriptionLabel.Text = parameter.Description;
			descriptionLabel.TextAlign = ContentAlignment.MiddleLeft;

			this.grpParameters.Controls.Add(label);
			this.grpParameters.Controls.Add(descriptionLabel);
			this.grpParameters.Controls.Add(textBox);

			this.numberOfParameters++;
		}
		
		private void textBox_Enter(object sender, EventArgs e)
		{
			TextBox box = sender as TextBox;

			if (box != null)
			{
				ConnectTextbox(box);
			}
		}

		private void textBox_Leave(object sender, EventArgs e)
		{
			TextBox box = sender as TextBox;

			if (box != null)
			{
				DisconnectTextbox(box);
			}
		}

		/// <summary>
		/// When the box already holds an address, that range is selected in Excel first. The box
		/// then listens for active-cell changes until it loses focus.
		/// </summary>
		private void ConnectTextbox(TextBox box)
		{
			this.activeBox = box;

			if (this.queryManager.IsExcelAddress(this.activeBox.Text))
			{
				this.queryManager.Select(this.activeBox.Text);
			}

			queryManager.ActiveCellChanged += new Action<string>(queryManager_ActiveCellChanged);
		}

		private void DisconnectTextbox(TextBox box)
		{
			// Removing a new delegate for the same method and target detaches the handler added in
			// ConnectTextbox, because delegates with the same target and method compare equal.
			queryManager.ActiveCellChanged -= new Action<string>(queryManager_ActiveCellChanged);
			this.activeBox = null;
		}
		
		private	void queryManager_ActiveCellChanged(string address)
		{
			// An empty address is ignored, so the box keeps its current text.
			if (!string.IsNullOrEmpty(address))
			{
				this.activeBox.Text = address;
			}
		}

		private void LoadStartingCell()
		{
			string address = queryManager.ActiveCellAddressString;

			if (!string.IsNullOrEmpty(address))
			{
				this.tbxStartingCell.Text = address;
			}
		}

		private void LoadStartingCell(string address)
		{
			this.tbxStartingCell.Text = address;
		}

		private void SetSize(int parameterCount)
		{
			// For example, three parameters add 126 pixels to both the form and the Parameters
			// group box, which starts at 21 pixels high.
			int addedHeight = parameterCount * this.parameterHeight;

			this.Height += addedHeight;

			this.grpParameters.Height = this.grpParameters.Height + addedHeight;
		}

		#region Events

		private void CloseForm()
		{
			Cleanup();
			Close();
		}
		
		/// <summary>
		/// Unhooks the focused box so ActiveCellChanged no longer writes into the form after it
		/// closes.
		/// </summary>
		private void Cleanup()
		{
			if (activeBox != null)
			{
				DisconnectTextbox(activeBox);
			}
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// The form stays open when saving fails, so the user can correct the inputs.
			if (SaveQuery())
			{
				Cleanup();
				Close();
			}
		}

		private void btnCancel_Click(object sender, EventArgs e)
		{
			CloseForm();
		}

		private void btnDelete_Click(object sender, EventArgs e)
		{
			if (table != null)
			{
				if (MessageBox.Show("You are about to delete this Genius Query. This will clear all query values and delete the query. Do you want to continue", "Delete Query", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					// Only the query was being deleted, so its result cells are cleared first to
					// remove the data too.
					table.ResultRange.ClearContents();
					table.Delete();
					Close();
				}
			}
		}

		private void btnFreeze_Click(object sender, EventArgs e)
		{
			if (table != null)
			{
				if (MessageBox.Show("You are about to freeze this Genius Query. After doing this you will no longer be able to refresh value. Do you want to continue", "Freeze Query", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					// Deleting the QueryTable without clearing leaves its last results in the
					// cells as plain values.
					table.Delete();
					Close();
				}
			}
		}

		#endregion Events
		
		#region Save

		private bool IsStartingCellACell()
		{
			return this.queryManager.IsCellAddress(this.tbxStartingCell.Text.Trim());
		}

		private _Excel.Range GetStartingCell()
		{
			return GetRange(this.tbxStartingCell.Text.Trim());
		}

		/// <summary>
		/// Splits at the first '!'. For example, "Data!B2:C4" looks up sheet "Data" in the active
		/// workbook and range "B2:C4"; text without '!' is resolved on the active sheet. Any
		/// failure, including an unknown sheet, returns null.
		/// </summary>
		private _Excel.Range GetRange(string address)
		{
			try
			{
				Worksheet worksheet = null;
				string addressWithoutSheet = "";

				if (address.Contains("!"))
				{
					string sheetName = address.Substring(0, address.IndexOf("!"));
					addressWithoutSheet = address.Substring(address.IndexOf("!") + 1);

					worksheet = Globals.ThisAddIn.Application.ActiveWorkbook.Worksheets[sheetName] as Worksheet;
				}
				else
				{
					addressWithoutSheet = address;
					worksheet = Globals.ThisAddIn.Application.ActiveSheet as Worksheet;
				}

				return worksheet.get_Range(addressWithoutSheet, Type.Missing);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Excel's Value2 returns dates as doubles, so a numeric cell counts as a date by its
		/// number format. For example, "dd/mm/yyyy" and "m/d" are dates, while "0.00" and "mm:ss"
		/// (no "d") are not. An empty cell or any error gives false.
		/// </summary>
		private bool IsDate(_Excel.Range range)
		{
			try
			{
				object value = range.Value2;

				if (value == null)
				{
					return false;
				}
				
				if (value is double)
				{
					string numberFormat = range.NumberFormat.ToString();

					if (numberFormat.Contains("yy"))
					{
						return true;
					}
					else if (numberFormat.Contains("m") && numberFormat.Contains("d"))
					{
						return true;
					}
				}
				return false;
			}
			catch { return false; }
		}

		public bool SaveQuery()
		{
			try
			{
				if (!IsStartingCellACell())
				{
					MessageBox.Show("Starting cell is not an Excel range");
					return false;
				}

				// An existing table is replaced rather than changed: its results are cleared and
				// it is deleted, then a new one is built from the form.
				if (this.table != null)
				{
					this.table.ResultRange.ClearContents();
					this.table.Delete();
					this.table = null;
				}

				string connection = GetConnection();
				_Excel.Range startingCell = GetStartingCell();

				// The table is created from the connection string built by GetConnection, with its
				// output starting at the starting cell.
				QueryTable table = startingCell.Worksheet.QueryTables.Add(connection, startingCell, Type.Missing);

				table.Name = "GeniusQuery";
				// With BackgroundQuery off and Refresh(false), the refresh finishes before the
				// header row is formatted below.
				table.BackgroundQuery = false;
				table.SaveData = true;
				table.PreserveFormatting = true;
				table.WebFormatting = XlWebFormatting.xlWebFormattingNone;
				table.WebSelectionType = XlWebSelectionType.xlAllTables;
				table.WebSingleBlockTextImport = true;
				table.WebDisableDateRecognition = false;
				table.RefreshOnFileOpen = chkRefreshOnOpen.Checked;
				table.AdjustColumnWidth = chkAdjustWidth.Checked;
				table.FillAdjacentFormulas = chkFillAdjacent.Checked;
				table.FieldNames = chkShowHeader.Checked;

				// Excel's Parameters collection is 1-based, while parameterBoxes is 0-based. The
				// placeholders from GetParameters create these parameters in box order, so box n
				// binds to Item(n+1).
				int parameterCounter = 1;
				foreach (TextBox parameterBox in parameterBoxes)
				{
					string text = parameterBox.Text.Trim();

					if (this.queryManager.IsExcelAddress(text))
					{
						// A cell reference makes the parameter follow that range; RefreshOnChange
						// reruns the query whenever the cell changes.
						Range range = GetRange(text);

						table.Parameters.Item(parameterCounter).SetParam(XlParameterType.xlRange, range);
						table.Parameters.Item(parameterCounter).RefreshOnChange = true;

						if (IsDate(range))
						{
							table.Parameters.Item(parameterCounter).DataType = XlParameterDataType.xlParamTypeDate;
						}
						else
						{
							table.Parameters.Item(parameterCounter).DataType = XlParameterDataType.xlParamTypeVarChar;
						}
					}
					else
					{
						// Any text that is not an address is sent as a fixed constant.
						table.Parameters.Item(parameterCounter).SetParam(XlParameterType.xlConstant, text);
					}

					parameterCounter++;
				}

				table.Refresh(false);

				// The first row of the results is the header row when FieldNames is on, so it is
				// bolded only in that case.
				_Excel.Range resultRange = table.ResultRange.Rows.get__Default(1, Type.Missing) as _Excel.Range;

				if (chkShowHeader.Checked)
				{
					resultRange.Font.Bold = true;
				}
				else
				{
					resultRange.Font.Bold = false;
				}
                
				if (chkAutoFilter.Checked)
				{
					table.ResultRange.AutoFilter(Type.Missing, Type.Missing, XlAutoFilterOperator.xlAnd, Type.Missing, Type.Missing);
				}

				return true;
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				return false;
			}
		}

		private string GetConnection()
		{
			StringBuilder sb = new StringBuilder();

			// The base URL names the server, service and operation. Column, sort and parameter
			// query-string parts are appended in that order.
			sb.Append("URL;http://localhost:7982/GeniusExcel/Default.aspX?svr=" + operation.ServerID +
												"&svc=" + operation.ServiceID +
												"&op=" + operation.Name);
			if (!this.chkShowHeader.Checked)
			{
				sb.Append("&ShowHeader=False");
			}
			sb.Append(GetColumns());
			sb.Append(GetSort());
			sb.Append(GetParameters());

			return sb.ToString();
		}
		
		/// <summary>
		/// Joins the ordinals of the included columns in list order. For example, ordinals 2, 0 and
		/// 5 give "&amp;cols=2,0,5", and an empty list adds nothing.
		/// </summary>
		private string GetColumns()
		{
			string columns = "";

			foreach (Dortedex.Genius.GeniusExcel.Column column in lstIncluded.Items)
			{
				if (columns.Length > 0)
				{
					columns = columns + "," + column.Ordinal;
				}
				else
				{
					columns = columns + "&cols=" + column.Ordinal;
				}
			}

			return columns;
		}

		/// <summary>
		/// Each box adds a placeholder of the form ["Name"], which an Excel web query turns into a
		/// parameter. The key is "pd" plus the index for a cell holding a date and "p" plus the
		/// index otherwise. For example: &amp;p0=["Start"]&amp;pd1=["End"].
		/// </summary>
		private string GetParameters()
		{
			string text = string.Empty;
			int counter = 0;

			foreach (TextBox box in this.parameterBoxes)
			{
				InputParameter parameter = box.Tag as InputParameter;

				if (this.queryManager.IsExcelCellWithDateValue(box.Text))
				{
					text = text + "&pd" + counter + "=[\"" + parameter.Name + "\"]";
				}
				else
				{
					text = text + "&p" + counter + "=[\"" + parameter.Name + "\"]";
				}

				counter++;
			}

			return text;
		}

		/// <summary>
		/// Builds one comma-separated sort list. For example, Name descending then Date gives
		/// "&amp;sort=Name Desc, Date". Only the column names are URL-encoded. The later keys are
		/// appended without "&amp;sort=", which relies on the enabling chain that turns on the
		/// second and third combos only after the one before them is set.
		/// </summary>
		private string GetSort()
		{
			string output = "";

			if (cmbSortBy1.SelectedIndex > 0)
			{
				output = output + "&sort=" + UrlUtility.UrlEncode(cmbSortBy1.SelectedItem.ToString());
				if (chkDescending1.Checked)
				{
					output = output + " Desc";
				}
			}

			if (cmbSortBy2.SelectedIndex > 0)
			{
				output = output + ", " + UrlUtility.UrlEncode(cmbSortBy2.SelectedItem.ToString());
				if (chkDescending2.Checked)
				{
					output = output + " Desc";
				}
			}

			if (cmbSortBy3.SelectedIndex > 0)
			{
				output = output + ", " + UrlUtility.UrlEncode(cmbSortBy3.SelectedItem.ToString());
				if (chkDescending3.Checked)
				{
					output = output + " Desc";
				}
			}

			return output;
		}
		#endregion Save

		#region Columns
		
		private void btnUp_Click(object sender, EventArgs e)
		{
			// This check rules out both "no selection" (-1) and the top item.
			if (this.lstIncluded.SelectedIndex > 0)
			{
				int currentIndex = this.lstIncluded.SelectedIndex;
				int newIndex = currentIndex - 1;

				Replace(currentIndex, newIndex);
			}
		}

		private void btnDown_Click(object sender, EventArgs e)
		{
			// This allows only a selected item that is not the last.
			if (this.lstIncluded.SelectedIndex >= 0 && this.lstIncluded.SelectedIndex < this.lstIncluded.Items.Count - 1)
			{
				int currentIndex = this.lstIncluded.SelectedIndex;
				int newIndex = currentIndex + 1;

				Replace(currentIndex, newIndex);
			}
		}
		
		/// <summary>
		/// Swaps two adjacent items and moves the selection with the item that moved, so repeated
		/// clicks keep moving the same column.
		/// </summary>
		private void Replace(int currentIndex, int newIndex)
		{
			Column column1 = this.lstIncluded.Items[newIndex] as Column;
			Column column2 = this.lstIncluded.Items[currentIndex] as Column;

			this.lstIncluded.Items[newIndex] = column2;
			this.lstIncluded.Items[currentIndex] = column1;

			this.lstIncluded.SelectedIndex = newIndex;
		}

		private void btnRemoveOne_Click(object sender, EventArgs e)
		{
			if (this.lstIncluded.Items.Count == 0)
			{
				return;
			}

			// When nothing is selected (-1), the first item is moved.
			int selectedIndex = 0;

			if (this.lstIncluded.SelectedIndex > 0)
			{
				selectedIndex = this.lstIncluded.SelectedIndex;
			}

			Column column = this.lstIncluded.Items[selectedIndex] as Column;

			this.lstIncluded.Items.RemoveAt(selectedIndex);

			this.lstNotIncluded.Items.Add(column);

			// After the removal, the selection stays at the same position, or moves to the new
			// last item if the removed item was at the end.
			if (lstIncluded.Items.Count == 0)
			{
				this.lstIncluded.SelectedIndex = -1;
			}
			else if (lstIncluded.Items.Count > selectedIndex)
			{
				this.lstIncluded.SelectedIndex = selectedIndex;
			}
			else
			{
				this.lstIncluded.SelectedIndex = selectedIndex - 1;
			}
		}

		private void btnIncludeOne_Click(object sender, EventArgs e)
		{
			if (this.lstNotIncluded.Items.Count == 0)
			{
				return;
			}

			// As with removal, no selection means the first excluded column is moved, and it is
			// appended to the end of the included list.
			int selectedIndex = 0;

			if (this.lstNotIncluded.SelectedIndex > 0)
			{
				selectedIndex = this.lstNotIncluded.SelectedIndex;
			}

			Column column = this.lstNotIncluded.Items[selectedIndex] as Column;

			this.lstNotIncluded.Items.RemoveAt(selectedIndex);

			this.lstIncluded.Items.Add(column);

			if (this.lstNotIncluded.Items.Count == 0)
			{
				this.lstNotIncluded.SelectedIndex = -1;
			}
			else if (this.lstNotIncluded.Items.Count > selectedIndex)
			{
				this.lstNotIncluded.SelectedIndex = selectedIndex;
			}
			else
			{
				this.lstNotIncluded.SelectedIndex = selectedIndex - 1;
			}
		}

		private void btnRemoveAll_Click(object sender, EventArgs e)
		{
			if (this.lstIncluded.Items.Count == 0)
			{
				return;
			}

			// Every item is copied in order to the end of the other list before the source list is
			// cleared.
			int count = this.lstIncluded.Items.Count;

			for (int i = 0; i < count; i++)
			{
				Column column = this.lstIncluded.Items[i] as Column;
				this.lstNotIncluded.Items.Add(column);
			}

			this.lstIncluded.Items.Clear();
		}

		private void btnIncludeAll_Click(object sender, EventArgs e)
		{
			if (this.lstNotIncluded.Items.Count == 0)
			{
				return;
			}

			int count = this.lstNotIncluded.Items.Count;

			for (int i = 0; i < count; i++)
			{
				Column column = this.lstNotIncluded.Items[i] as Column;
				this.lstIncluded.Items.Add(column);
			}

			this.lstNotIncluded.Items.Clear();
		}
		#endregion Columns

		#region Sorting

		private void InitializeSorts()
		{
			// Setting -1 fires the change handlers, but each one returns at once on -1, so this
			// reset does not cascade.
			this.cmbSortBy1.SelectedIndex = -1;
			this.chkDescending1.Enabled = false;
			this.chkDescending1.Checked = false;

			this.cmbSortBy2.Enabled = false;
			this.cmbSortBy2.SelectedIndex = -1;
			this.chkDescending2.Checked = false;
			this.chkDescending2.Enabled = false;

			this.cmbSortBy3.Enabled = false;
			this.cmbSortBy3.SelectedIndex = -1;
			this.chkDescending3.Checked = false;
			this.chkDescending3.Enabled = false;
		}

		private void cmbSortBy1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbSortBy1.SelectedIndex == -1)
			{
				return;
			}

			// Picking a real column enables its Descending box and the next sort combo.
			if (cmbSortBy1.SelectedIndex > 0)
			{
				this.chkDescending1.Enabled = true;
				this.cmbSortBy2.Enabled = true;
			}
			else
			{
				// Choosing "(none)" clears this key and every later one. Setting -1 here raises
				// the event again, and the -1 check above stops it from recursing.
				this.cmbSortBy1.SelectedIndex = -1;
				this.chkDescending1.Enabled = false;
				this.chkDescending1.Checked = false;

				this.cmbSortBy2.Enabled = false;
				this.cmbSortBy2.SelectedIndex = -1;
				this.chkDescending2.Checked = false;
				this.chkDescending2.Enabled = false;

				this.cmbSortBy3.Enabled = false;
				this.cmbSortBy3.SelectedIndex = -1;
				this.chkDescending3.Checked = false;
				this.chkDescending3.Enabled = false;
			}
		}

		private void cmbSortBy2_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbSortBy2.SelectedIndex == -1)
			{
				return;
			}

			if (cmbSortBy2.SelectedIndex > 0)
			{
				this.chkDescending2.Enabled = true;
				this.cmbSortBy3.Enabled = true;
			}
			else
			{
				this.cmbSortBy2.SelectedIndex = -1;
				this.chkDescending2.Enabled = false;
				this.chkDescending2.Checked = false;

				this.cmbSortBy3.Enabled = false;
				this.cmbSortBy3.SelectedIndex = -1;
				this.chkDescending3.Checked = false;
				this.chkDescending3.Enabled = false;
			}
		}

		private void cmbSortBy3_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (cmbSortBy3.SelectedIndex == -1)
			{
				return;
			}

			if (cmbSortBy3.SelectedIndex > 0)
			{
				this.chkDescending3.Enabled = true;
			}
			else
			{
				this.cmbSortBy3.SelectedIndex = -1;
				this.chkDescending3.Enabled = false;
				this.chkDescending3.Checked = false;
			}
		}

		/// <summary>
		/// Setting a later combo to index 0 runs its change handler, which treats it as "(none)"
		/// and clears it to -1 along with the keys after it.
		/// </summary>
		private void SetSortingControls()
		{
			if (cmbSortBy1.SelectedIndex > 0)
			{
				cmbSortBy2.Enabled = true;
			}
			else
			{
				cmbSortBy2.Enabled = false;
				cmbSortBy2.SelectedIndex = 0;
			}
			if (cmbSortBy2.SelectedIndex > 0)
			{
				cmbSortBy3.Enabled = true;
			}
			else
			{
				cmbSortBy3.Enabled = false;
				cmbSortBy3.SelectedIndex = 0;
			}
		}
		#endregion Sorting
	}
}
