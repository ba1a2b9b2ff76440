/*
 * The fixture runs the example page on port 8095 by starting the bash script example/start, and it
 * waits until a first GET of the page succeeds. xUnit shares that one server across the class's
 * tests and kills it afterwards. Each test works the editor form the way a browser would, through
 * Form: it chooses a list, picks options, clicks buttons, and then asserts on the options that are
 * offered or chosen in the latest response. Only the server keeps state between tests, so one test
 * can read back what another saved.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

namespace SPPivotViewer.Tests
{
    /// <summary>Serves example/Default.aspx with example/start on port 8095 while the tests run.</summary>
    public sealed class ExamplePage : IDisposable
    {
        private Process start;

        public ExamplePage()
        {
            // BaseDirectory is the folder of the test binaries; going four folders up from it must
            // reach the folder that holds example/start.
            string root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", ".."));
            // The quotes keep a path with spaces as one argument to bash.
            ProcessStartInfo info = new ProcessStartInfo("bash", "\"" + Path.Combine(root, "example", "start") + "\"");
            info.UseShellExecute = false;
            // This must match the port in Form.Url.
            info.EnvironmentVariables["PORT"] = "8095";
            start = Process.Start(info);
            // Each failed GET sleeps one second and tries again. The exception filter lets the
            // WebException escape, and fail the fixture, once 300 tries have failed or the script
            // has already exited.
            for (int second = 0; ; second++)
            {
                try
                {
                    Form.Get();
                    return;
                }
                catch (WebException) when (second < 300 && !start.HasExited)
                {
                    Thread.Sleep(1000);
                }
            }
        }

        public void Dispose()
        {
            // This sends kill's default signal to the bash process, then waits for that process to
            // end.
            Process.Start("kill", start.Id.ToString()).WaitForExit();
            start.WaitForExit();
        }
    }

    /// <summary>
    /// The web part keeps its settings between tests, in any order: "Tasks" is only ever saved
    /// without facets, so each test finds the list it picks as it needs it.
    /// </summary>
    public class EditorPivotViewerTests : IClassFixture<ExamplePage>
    {
        /// <summary>
        /// These are indexes into Form.Selects, which lists only the select elements, in page
        /// order.
        /// </summary>
        private const int List = 0, AllFields = 1, SelectedFields = 2, ImageField = 3, FieldUrl = 4, ItemOpen = 5;

        [Fact]
        public void ChoosingAListOffersItsFacetColumnsAndMovesThem()
        {
            Form form = Form.Get();
            // The first option is the placeholder entry.
            Assert.Equal(new[] { "Select List", "Tasks", "Documents" }, form.Texts(List));
            Assert.Contains(">Choice Field as Facet<", form.Html);
            form = form.Choose(List, "Tasks");
            // The column select carries no disabled attribute once a list is chosen, so Post sends
            // its picks.
            Assert.Null(form.Selects[AllFields]["disabled"]);
            Assert.Equal(new[] { "Status", "Categories", "Due Date", "Assigned To" }, form.Texts(AllFields));
            form.Pick(AllFields, "Status", "Due Date", "Assigned To");
            // The response holds the moved columns; the earlier form is not updated.
            form = form.Click("EditorPivotViewer$btnAddField");
            Assert.Equal(new[] { "Status", "Due Date", "Assigned To" }, form.Texts(SelectedFields));
            // Pick replaces the choice, so "Due Date" is now unpicked and stays selected.
            form.Pick(SelectedFields, "Status", "Assigned To");
            form = form.Click("EditorPivotViewer$btnRemoveField");
            Assert.Equal(new[] { "Due Date" }, form.Texts(SelectedFields));
        }

        [Fact]
        public void ColumnRulesOnTheShippedData()
        {
            Form form = Form.Get().Choose(List, "Documents");
            // Hidden "Thumbnail", "Name" and "Title" are skipped; the hidden file type and size are offered.
            Assert.Equal(new[] { "Type", "File Size", "Preview", "Source", "Pages", "Rating", "Price" }, form.Texts(AllFields));
            // The image select begins with a placeholder that the link select lacks.
            Assert.Equal(new[] { "Select", "Item Url", "Preview", "Source" }, form.Texts(ImageField));
            Assert.Equal(new[] { "Item Url", "Preview", "Source" }, form.Texts(FieldUrl));
        }

        [Fact]
        public void OkSavesEverySettingAndReopeningRestoresThem()
        {
            Form form = Form.Get().Choose(List, "Documents");
            form.Pick(AllFields, "File Size", "Price");
            form = form.Click("EditorPivotViewer$btnAddField");
            form.Pick(ImageField, "Preview");
            // Input("text") is the first text box on the page.
            form.Input("text").Value = "http://localhost/no-image.png";
            form.Pick(FieldUrl, "Source");
            form.Pick(ItemOpen, "Same Windows");
            form.Input("checkbox").Checked = true;
            // The OK button's name is not prefixed, since ToolPane gives it the ID btnOK. The
            // response is dropped.
            form.Click("btnOK");

            // A fresh GET is not a postback, so ToolPane syncs the editors from the saved web
            // part, and these values show what was stored.
            form = Form.Get();
            Assert.Equal(new[] { "Documents" }, form.Chosen(List));
            Assert.Equal(new[] { "File Size", "Price" }, form.Texts(SelectedFields));
            Assert.Equal(new[] { "Preview" }, form.Chosen(ImageField));
            Assert.Equal("http://localhost/no-image.png", form.Input("text").Value);
            Assert.Equal(new[] { "Source" }, form.Chosen(FieldUrl));
            Assert.Equal(new[] { "Same Windows" }, form.Chosen(ItemOpen));
            Assert.True(form.Input("checkbox").Checked);
        }

        [Fact]
        public void OkWithNoListChosenLeavesTheSavedSettings()
        {
            // Saving "Tasks" first sets a known baseline, which saved then captures.
            Form.Get().Choose(List, "Tasks").Click("btnOK");
            Form saved = Form.Get();
            Form.Get().Choose(List, "Select List").Click("btnOK");

            Form form = Form.Get();
            Assert.Equal(new[] { "Tasks" }, form.Chosen(List));
            // This covers the five selects after the list, checking both their offered and chosen
            // options.
            for (int select = AllFields; select <= ItemOpen; select++)
            {
                Assert.Equal(saved.Texts(select), form.Texts(select));
                Assert.Equal(saved.Chosen(select), form.Chosen(select));
            }
        }
    }
}
