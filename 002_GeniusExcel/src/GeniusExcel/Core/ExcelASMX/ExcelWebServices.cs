/*
 * Models the server's metadata as a DataSet of four typed tables linked by relations: web services
 * to their web methods, and each web method to its input parameters and result columns. The
 * constructor builds the tables from name and type pairs, then adds the relations by name. Each
 * row class walks its relation with GetChildRows and ToRows to return typed child rows. On XML
 * deserialization the inline schema is ignored, so only data fitting these tables and columns is
 * kept.
 */
namespace GeniusExcel.Core.ExcelASMX {
    using System;
    using System.Data;
    using System.Reflection;
    using System.Xml;

    /// <summary>
    /// The server's metadata as a typed DataSet: web services, their web methods, and each
    /// method's input parameters and result columns.
    /// </summary>
    [Serializable]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlRootAttribute("ExcelWebServices")]
    public class ExcelWebServices : DataSet {
        /// <summary>
        /// These relation names are shared by the constructor, which adds the relations, and by the
        /// row classes, which look them up, so the two must stay equal.
        /// </summary>
        private const string WEBSERVICE_WEBMETHOD = "WebService_WebMethod";
        private const string WEBMETHOD_INPUTPARAMETER = "WebMethod_InputParameter";
        private const string WEBMETHOD_COLUMN = "WebMethod_Column";

        public ExcelWebServices() {
            this.DataSetName = "ExcelWebServices";
            // The tables must be added before the relations below, which find their columns
            // through the table properties.
            this.Tables.Add(new WebServiceDataTable());
            this.Tables.Add(new WebMethodDataTable());
            this.Tables.Add(new InputParameterDataTable());
            this.Tables.Add(new ColumnDataTable());
            // The final false creates no unique or foreign key constraints, so duplicate IDs or a
            // child with no parent load without error; such a child is returned by every parent
            // with the matching ID, or by none.
            this.Relations.Add(WEBSERVICE_WEBMETHOD, this.WebService.Columns["ID"], this.WebMethod.Columns["WebServiceID"], false);
            this.Relations.Add(WEBMETHOD_INPUTPARAMETER, this.WebMethod.Columns["ID"], this.InputParameter.Columns["WebMethodID"], false);
            this.Relations.Add(WEBMETHOD_COLUMN, this.WebMethod.Columns["ID"], this.Column.Columns["WebMethodID"], false);
        }

        public WebServiceDataTable WebService {
            // The table is looked up by name, which must equal the name passed to that table's
            // constructor; a mismatch gives null.
            get { return (WebServiceDataTable)this.Tables["WebService"]; }
        }

        public WebMethodDataTable WebMethod {
            get { return (WebMethodDataTable)this.Tables["WebMethod"]; }
        }

        public InputParameterDataTable InputParameter {
            get { return (InputParameterDataTable)this.Tables["InputParameter"]; }
        }

        public ColumnDataTable Column {
            get { return (ColumnDataTable)this.Tables["Column"]; }
        }

        /// <summary>
        /// The server sends the data set with its schema; the data goes into the typed tables.
        /// </summary>
        protected override void ReadXmlSerializable(XmlReader reader) {
            // IgnoreSchema skips the inline schema and discards elements that match no existing
            // table or column, so the typed tables and their row classes stay in place.
            this.ReadXml(reader, XmlReadMode.IgnoreSchema);
        }

        /// <summary>
        /// Each row is cast to TRow; this works because NewRowFromBuilder makes every row of a
        /// RowTable a TRow.
        /// </summary>
        private static TRow[] ToRows<TRow>(DataRow[] rows) where TRow : DataRow {
            return Array.ConvertAll(rows, row => (TRow)row);
        }

        /// <summary>
        /// A table whose rows are of type TRow.
        /// </summary>
        public abstract class RowTable<TRow> : TypedTableBase<TRow> where TRow : DataRow {
            /// <summary>
            /// The columns argument alternates name and type, so ("ID", typeof(string), "Name",
            /// typeof(string)) adds two string columns; i steps by 2 to take one pair at a time.
            /// </summary>
            protected RowTable(string name, params object[] columns) {
                this.TableName = name;
                for (int i = 0; i < columns.Length; i += 2) {
                    this.Columns.Add((string)columns[i], (Type)columns[i + 1]);
                }
            }

            protected override Type GetRowType() {
                return typeof(TRow);
            }

            /// <summary>
            /// The row constructors are internal, so the instance is created with the NonPublic
            /// flag; a row class without a constructor taking a DataRowBuilder fails here.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) {
                return (TRow)Activator.CreateInstance(typeof(TRow), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { builder }, null);
            }
        }

        public class WebServiceDataTable : RowTable<WebServiceRow> {
            public WebServiceDataTable() : base("WebService", "ID", typeof(string), "Name", typeof(string), "Description", typeof(string)) { }
        }

        public class WebMethodDataTable : RowTable<WebMethodRow> {
            public WebMethodDataTable() : base("WebMethod", "ID", typeof(string), "WebServiceID", typeof(string), "Name", typeof(string), "Description", typeof(string), "SystemType", typeof(string), "UseCache", typeof(bool), "CacheDuration", typeof(int)) { }
        }

        public class InputParameterDataTable : RowTable<InputParameterRow> {
            public InputParameterDataTable() : base("InputParameter", "WebMethodID", typeof(string), "Name", typeof(string), "Description", typeof(string), "SystemType", typeof(string), "Ordinal", typeof(int)) { }
        }

        public class ColumnDataTable : RowTable<ColumnRow> {
            public ColumnDataTable() : base("Column", "WebMethodID", typeof(string), "Name", typeof(string), "SystemType", typeof(string), "Ordinal", typeof(int)) { }
        }

        public class WebServiceRow : DataRow {
            internal WebServiceRow(DataRowBuilder builder) : base(builder) { }

            /// <summary>
            /// A cast getter throws InvalidCastException when its field is DBNull, while the
            /// Description getters use as and return null instead.
            /// </summary>
            public string ID { get { return (string)this["ID"]; } }
            public string Name { get { return (string)this["Name"]; } }
            public string Description { get { return this["Description"] as string; } }

            public WebMethodRow[] WebMethods() {
                return ToRows<WebMethodRow>(this.GetChildRows(WEBSERVICE_WEBMETHOD));
            }
        }

        public class WebMethodRow : DataRow {
            internal WebMethodRow(DataRowBuilder builder) : base(builder) { }

            public string ID { get { return (string)this["ID"]; } }
            public string Name { get { return (string)this["Name"]; } }
            public string Description { get { return this["Description"] as string; } }
            public string SystemType { get { return (string)this["SystemType"]; } }
            public bool UseCache { get { return (bool)this["UseCache"]; } }
            public int CacheDuration { get { return (int)this["CacheDuration"]; } }

            /// <summary>
            /// GetChildRows does not sort by Ordinal, so the returned order need not be the
            /// parameter order; the Ordinal field carries that position.
            /// </summary>
            public InputParameterRow[] GetInputParameterRows() {
                return ToRows<InputParameterRow>(this.GetChildRows(WEBMETHOD_INPUTPARAMETER));
            }

            public ColumnRow[] GetColumnRows() {
                return ToRows<ColumnRow>(this.GetChildRows(WEBMETHOD_COLUMN));
            }
        }

        public class InputParameterRow : DataRow {
            internal InputParameterRow(DataRowBuilder builder) : base(builder) { }

            public string Name { get { return (string)this["Name"]; } }
            public string Description { get { return this["Description"] as string; } }
            public string SystemType { get { return (string)this["SystemType"]; } }
            public int Ordinal { get { return (int)this["Ordinal"]; } }
        }

        public class ColumnRow : DataRow {
            internal ColumnRow(DataRowBuilder builder) : base(builder) { }

            public string Name { get { return (string)this["Name"]; } }
            public string SystemType { get { return (string)this["SystemType"]; } }
            public int Ordinal { get { return (int)this["Ordinal"]; } }
        }
    }
}
