// Stand-in for the Genius server: computes each operation's result from its inputs. The catalog
// names the computation of each operation in its compute attribute.
using System;
using System.Data;
using System.Globalization;

namespace GeniusServer
{
    public static class Operations
    {
        public static object Compute(string computation, object[] parameters)
        {
            switch (computation)
            {
                case "divide":
                    decimal divisor = Convert.ToDecimal(parameters[1], CultureInfo.InvariantCulture);
                    // A zero divisor fails the call, as a server error does.
                    return (double)(Convert.ToDecimal(parameters[0], CultureInfo.InvariantCulture) / divisor);
                case "greeting":
                    return "Hello, " + parameters[0] + "!";
                case "isodate":
                    return ToDate(parameters[0]).ToString("yyyy-MM-dd");
                case "none":
                    return null;
                case "prices":
                    return Prices(Convert.ToString(parameters[0]), ToDate(parameters[1]));
                default:
                    throw new InvalidOperationException("No computation named " + computation);
            }
        }

        private static DateTime ToDate(object value)
        {
            return value is DateTime ? (DateTime)value : DateTime.Parse(Convert.ToString(value), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Five days of prices of a currency from a date on; the prices go up and down.
        /// </summary>
        private static DataSet Prices(string currency, DateTime from)
        {
            DataSet dataSet = new DataSet("Prices");
            DataTable table = dataSet.Tables.Add("Prices");
            table.Columns.Add("Date", typeof(DateTime));
            table.Columns.Add("Currency", typeof(string));
            table.Columns.Add("Price", typeof(double));
            for (int i = 0; i < 5; i++)
            {
                table.Rows.Add(from.Date.AddDays(i), currency, (i * 3) % 5 + 1 + currency.Length / 10.0);
            }
            return dataSet;
        }
    }
}
