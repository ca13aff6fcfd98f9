/*
 * Tests for queries that Excel pulls into the sheet as query tables. The add-in answers these
 * through a local HTTP server on port 7982: the server, service, operation, columns, sort and
 * parameters go in the URL, and the rows come back as an HTML table. The answers come from a query
 * cache when it has them and can fail over to a second server URL. The dialog tests work the modal
 * Form_Query through timers, in order to create, edit, refresh, freeze and delete a query table on
 * a sheet and then check the cells.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Dortedex.Genius.GeniusExcel;
using GeniusExcel.Forms;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace GeniusExcel.Tests
{
    public class QueryResultTests
    {
        internal static string[][] Rows(string html)
        {
            // Each tr element becomes an array of the texts in its td or th cells, in order; the
            // lazy patterns make each match end at the nearest closing tag.
            return Regex.Matches(html, "<tr>(.*?)</tr>").Cast<Match>()
                .Select(row => Regex.Matches(row.Groups[1].Value, "<t[dh]>(.*?)</t[dh]>").Cast<Match>().Select(c => c.Groups[1].Value).ToArray()).ToArray();
        }

        [Fact]
        public void LocalQueryServerAnswersTheQueryTablesConnection()
        {
            using (StandInServer stand = new StandInServer())
            {
                Server server;
                ThisAddIn addIn = AddInTests.StartExcel(stand, out server);
                try
                {
                    WebClient client = new WebClient { Proxy = null };
                    // cols=2,0 asks for Price, then Date, and sort orders the rows by Price
                    // descending. p0 sets the Currency parameter and pd1 gives From as the date
                    // serial 45000, so the rows start at 2023-03-15.
                    string url = "http://localhost:7982/GeniusExcel/Default.aspX?svr=" + stand.Namespace + "&svc=" + stand.Finance + "&op=Prices&cols=2,0&sort=Price%20Desc&p0=EUR&pd1=45000";
                    // The first row is the header, in the order that cols gives, and the five data
                    // rows follow by price, from highest to lowest.
                    string[][] expected =
                    {
                        new[] { "Price", "Date" }, new[] { "5.3", "2023-03-18" }, new[] { "4.3", "2023-03-16" },
                        new[] { "3.3", "2023-03-19" }, new[] { "2.3", "2023-03-17" }, new[] { "1.3", "2023-03-15" }
                    };
                    Assert.Equal(expected, Rows(client.DownloadString(url)));
                    // ShowHeader=False drops only the header row.
                    Assert.Equal(expected.Skip(1), Rows(client.DownloadString(url.Replace("&cols", "&ShowHeader=False&cols"))));

                    // Answered from the query cache: the server would now fail.
                    FunctionTests.SetCompute(stand, "103", "none");
                    Assert.Equal(expected, Rows(client.DownloadString(url)));
                    FunctionTests.SetCompute(stand, "103", "prices");

                    // This query uses other columns (1,2 gives Currency and Price) and USD, so it
                    // differs from the cached one, and it is asked after the server has forgotten
                    // its sessions.
                    stand.Server.ForgetSessions();
                    Assert.Equal(new[] { "Currency", "Price" }, Rows(client.DownloadString(url.Replace("cols=2,0", "cols=1,2").Replace("EUR", "USD")))[0]);

                    // An unknown operation is answered with HTTP 404.
                    WebException missing = Assert.Throws<WebException>(() => client.DownloadString(url.Replace("op=Prices", "op=Nothing")));
                    Assert.Equal(HttpStatusCode.NotFound, ((HttpWebResponse)missing.Response).StatusCode);

                    // Url1 stops answering: the query fails over to Url2.
                    using (StandInServer alternate = new StandInServer(c => c.Elements("service").First().SetAttributeValue("name", stand.Finance)))
                    {
                        server.Url2 = alternate.Url;
                        // Once stand is disposed, Url1 no longer answers. With eur in place of EUR
                        // the URL differs from the ones already asked, and the rows from Url2 must
                        // still match.
                        stand.Dispose();
                        Assert.Equal(expected, Rows(client.DownloadString(url.Replace("p0=EUR", "p0=eur"))));
                    }
                }
                finally
                {
                    addIn.Shutdown();
                }
            }
        }
    }

    public class QueryDialogTests
    {
        /// <summary>
        /// Opens a modal dialog and works it step by step, as a user would: each step acts on the
        /// top form once it is of the step's kind (the query dialog, or a message box).
        /// </summary>
        private static void Drive(Action open, params KeyValuePair<bool, Action<Form>>[] steps)
        {
            // open shows the dialog modally and blocks, while the timers tick inside its message
            // loop. Each tick looks at the top visible form and runs the next step once that form
            // is of the right kind. When open returns, the timers stop, a failed step is thrown
            // again, and every step must have run.
            Queue<KeyValuePair<bool, Action<Form>>> queue = new Queue<KeyValuePair<bool, Action<Form>>>(steps);
            List<Timer> timers = new List<Timer>();
            Exception failure = null;
            Action arm = null;
            arm = () =>
            {
                // A timer does not tick again while its own handler runs, so each step gets a
                // fresh one for the message box it may open.
                Timer timer = new Timer { Interval = 100 };
                timers.Add(timer);
                timer.Tick += (sender, e) =>
                {
                    // The last visible form in OpenForms is taken as the one on top.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                    // A step keyed true runs only on a Form_Query, and a step keyed false runs
                    // only on any other form.
                    if (queue.Count > 0 && top != null && (top is Form_Query) == queue.Peek().Key)
                    {
                        timer.Stop();
                        Action<Form> step = queue.Dequeue().Value;
                        // The next timer is started before the step runs, because the step may
                        // block in a message box that only a new timer can answer.
                        arm();
                        try
                        {
                            step(top);
                        }
                        catch (Exception ex)
                        {
                            // A failed step closes the dialogs, and the test fails below.
                            failure = failure ?? ex;
                            Application.OpenForms.Cast<Form>().ToList().ForEach(form => form.Close());
                        }
                    }
                };
                timer.Start();
            };
            arm();
            open();
            timers.ForEach(timer => timer.Stop());
            if (failure != null)
            {
                throw new Exception("A step of the dialog failed", failure);
            }
            Assert.Empty(queue);
        }

        private static KeyValuePair<bool, Action<Form>> OnDialog(Action<Form> action)
        {
            return new KeyValuePair<bool, Action<Form>>(true, action);
        }

        private static KeyValuePair<bool, Action<Form>> OnMessage(string button)
        {
            // The button is matched with & accelerator marks removed, so a caption of "&Yes"
            // matches "Yes".
            return new KeyValuePair<bool, Action<Form>>(false, form => ((Button)Controls(form).First(c => c is Button && c.Text.Replace("&", "") == button)).PerformClick());
        }

        private static IEnumerable<Control> Controls(Control parent)
        {
            // Flattens the control tree depth first, with each control listed before its children.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));
        }

        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        private static TextBox[] ParameterBoxes(Form form)
        {
            // The parameter boxes are ordered from top to bottom, so index 0 is Currency and index
            // 1 is From.
            return Find<GroupBox>(form, "grpParameters").Controls.OfType<TextBox>().OrderBy(b => b.Top).ToArray();
        }

        private static object Cell(Excel.Worksheet sheet, string address)
        {
            return sheet.get_Range(address, Type.Missing).Value2;
        }

        [Fact]
        public void NewEditRefreshFreezeAndDelete()
        {
            using (StandInServer stand = new StandInServer())
            {
                Server server;
                ThisAddIn addIn = AddInTests.StartExcel(stand, out server);
                try
                {
                    Excel.Worksheet sheet = (Excel.Worksheet)addIn.Application.ActiveSheet;
                    // D1 holds a date, and the second step points the From parameter at this cell.
                    sheet.get_Range("D1", Type.Missing).Value2 = 45000.0;
                    sheet.get_Range("D1", Type.Missing).NumberFormat = "dd/mm/yyyy";
                    // The selected cell becomes the default starting cell, which the first step
                    // expects as Sheet1!$B$2.
                    sheet.get_Range("B2", Type.Missing).Select();
                    Operation prices = server.GetOperation(stand.Finance, "Prices");

                    Drive(() => addIn.NewQuery(prices),
                        OnDialog(form =>
                        {
                            Assert.Equal("Sheet1!$B$2", Find<TextBox>(form, "tbxStartingCell").Text);
                            ParameterBoxes(form)[0].Text = "EUR";
                            ParameterBoxes(form)[1].Text = "Sheet1!$D$1";
                            // An invalid starting cell makes OK show a message instead of adding a
                            // query table. Once that message is closed, the dialog comes back with
                            // no query table added.
                            Find<TextBox>(form, "tbxStartingCell").Text = "not a cell";
                            Find<Button>(form, "btnOK").PerformClick();
                        }),
                        OnMessage("OK"),
                        OnDialog(form =>
                        {
                            Assert.Equal(0, sheet.QueryTables.Count);
                            Find<TextBox>(form, "tbxStartingCell").Text = "Sheet1!$B$2";
                            ListBox included = Find<ListBox>(form, "lstIncluded");
                            // The included columns start as Date, Currency, Price. Removing index
                            // 1 leaves Date, Price, and moving index 1 up gives Price, Date, as B2
                            // and C2 then show.
                            included.SelectedIndex = 1;
                            Find<Button>(form, "btnRemoveOne").PerformClick();
                            included.SelectedIndex = 1;
                            Find<Button>(form, "btnUp").PerformClick();
                            ComboBox sort = Find<ComboBox>(form, "cmbSortBy1");
                            sort.SelectedIndex = sort.FindStringExact("Price");
                            Find<CheckBox>(form, "chkDescending1").Checked = true;
                            Find<Button>(form, "btnOK").PerformClick();
                        }));

                    Assert.Equal(1, sheet.QueryTables.Count);
                    Assert.Equal("Price", Cell(sheet, "B2"));
                    Assert.Equal("Date", Cell(sheet, "C2"));
                    Assert.Equal(true, sheet.get_Range("C2", Type.Missing).Font.Bold);
                    Assert.Equal(new object[] { 5.3, 4.3, 3.3, 2.3, 1.3 }, new[] { "B3", "B4", "B5", "B6", "B7" }.Select(a => Cell(sheet, a)));
                    Assert.Equal("2023-03-18", Cell(sheet, "C3"));
                    // Only two columns were kept, so D3 stays empty.
                    Assert.Null(Cell(sheet, "D3"));

                    sheet.get_Range("C4", Type.Missing).Select();
                    // C4 lies inside the query table, so EditQuery finds it and returns true. The
                    // dialog must show the saved settings, and Cancel leaves everything unchanged.
                    Drive(() => Assert.True(addIn.EditQuery()), OnDialog(form =>
                    {
                        Assert.Equal(new[] { "Price", "Date" }, Find<ListBox>(form, "lstIncluded").Items.Cast<Column>().Select(c => c.Name));
                        Assert.Equal("Price", Find<ComboBox>(form, "cmbSortBy1").SelectedItem);
                        Assert.True(Find<CheckBox>(form, "chkDescending1").Checked);
                        Assert.Equal(new[] { "EUR", "Sheet1!$D$1" }, ParameterBoxes(form).Select(b => b.Text));
                        Assert.True(Find<CheckBox>(form, "chkShowHeader").Checked);
                        Assert.Equal("Sheet1!$B$2", Find<TextBox>(form, "tbxStartingCell").Text);
                        Find<Button>(form, "btnCancel").PerformClick();
                    }));

                    // A new date in the parameter cell, and Excel's refresh.
                    sheet.get_Range("D1", Type.Missing).Value2 = 45010.0;
                    // Refresh(false) runs the query synchronously. With the parameter date moved
                    // on by 10, the highest-priced row moves from 2023-03-18 to 2023-03-28.
                    sheet.QueryTables.Cast<Excel.QueryTable>().Single().Refresh(false);
                    Assert.Equal("2023-03-28", Cell(sheet, "C3"));

                    // Freeze, confirmed with Yes, removes the query table but keeps its values, so
                    // after it EditQuery finds no query and returns false.
                    Drive(() => addIn.EditQuery(), OnDialog(form => Find<Button>(form, "btnFreeze").PerformClick()), OnMessage("Yes"));
                    Assert.Equal(0, sheet.QueryTables.Count);
                    Assert.Equal(5.3, Cell(sheet, "B3"));
                    Assert.False(addIn.EditQuery());

                    sheet.get_Range("F2", Type.Missing).Select();
                    Drive(() => addIn.NewQuery(prices), OnDialog(form =>
                    {
                        ParameterBoxes(form)[0].Text = "USD";
                        // A date typed as text rather than a cell reference. With the columns left
                        // alone, all three appear in their default order.
                        ParameterBoxes(form)[1].Text = "2024-01-01";
                        Find<Button>(form, "btnOK").PerformClick();
                    }));
                    Assert.Equal(new object[] { "Date", "Currency", "Price" }, new[] { "F2", "G2", "H2" }.Select(a => Cell(sheet, a)));
                    Assert.Equal("2024-01-01", Cell(sheet, "F3"));

                    // Delete, confirmed with Yes, removes the query table and clears its cells,
                    // from the header at F2 down to H7.
                    Drive(() => addIn.EditQuery(), OnDialog(form => Find<Button>(form, "btnDelete").PerformClick()), OnMessage("Yes"));
                    Assert.Equal(0, sheet.QueryTables.Count);
                    Assert.Null(Cell(sheet, "F2"));
                    Assert.Null(Cell(sheet, "H7"));
                }
                finally
                {
                    addIn.Shutdown();
                }
            }
        }
    }
}
