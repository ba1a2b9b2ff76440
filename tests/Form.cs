/*
 * The class parses one HTML response with regular expressions into Field objects for each input
 * and select; options hang under their select. Tests change Value, Checked or option choices on
 * those objects. Post then builds a urlencoded body from them, the way a browser would, and wraps
 * the response in a new Form. This way each step carries the hidden fields of the response before
 * it. Selects holds the same objects as Fields, so a pick made through Selects is posted.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;

namespace SPPivotViewer.Tests
{
    /// <summary>
    /// The page's form as a browser holds it: posted with every enabled field, the hidden fields of
    /// the last response and only the button clicked.
    /// </summary>
    public class Form
    {
        public const string Url = "http://127.0.0.1:8095/Default.aspx";

        /// <summary>
        /// Group 1 holds an input's attributes, group 2 a select's, and group 3 the select's inner
        /// HTML. Singleline lets the lazy .*? span lines, and it stops at the first closing tag.
        /// </summary>
        private static readonly Regex Element = new Regex("<input\\b([^>]*)>|<select\\b([^>]*)>(.*?)</select>", RegexOptions.Singleline);
        private static readonly Regex OptionElement = new Regex("<option\\b([^>]*)>(.*?)</option>");

        public string Html;
        public List<Field> Fields = new List<Field>();
        public List<Field> Selects = new List<Field>();

        public Form(string html)
        {
            Html = html;
            foreach (Match match in Element.Matches(html))
            {
                // Only one of the two groups matches, and the other is empty, so the concatenation
                // gives just the matched element's attributes.
                Field field = new Field(match.Groups[1].Value + match.Groups[2].Value);
                if (match.Groups[2].Success)
                {
                    field.Options = new List<Field>();
                    foreach (Match optionMatch in OptionElement.Matches(match.Groups[3].Value))
                    {
                        Field option = new Field(optionMatch.Groups[1].Value);
                        // The text is decoded so that tests compare plain text, for example
                        // "&amp;" becomes "&".
                        option.Text = WebUtility.HtmlDecode(optionMatch.Groups[2].Value);
                        field.Options.Add(option);
                    }
                    Selects.Add(field);
                }
                Fields.Add(field);
            }
        }

        public static Form Get()
        {
            return new Form(new WebClient().DownloadString(Url));
        }

        public Field Input(string type)
        {
            // This returns the first input of that type, or null if there is none.
            return Fields.Find(field => field["type"] == type);
        }

        public string[] Texts(int select)
        {
            return Selects[select].Options.ConvertAll(option => option.Text).ToArray();
        }

        public string[] Chosen(int select)
        {
            return Selects[select].Options.FindAll(option => option.Checked).ConvertAll(option => option.Text).ToArray();
        }

        public void Pick(int select, params string[] texts)
        {
            // Every option is reset, so the call replaces the earlier choice. For example, picking
            // "Status" and "Assigned To" among three options unchecks "Due Date". Texts that match
            // no option are ignored.
            foreach (Field option in Selects[select].Options)
                option.Checked = Array.IndexOf(texts, option.Text) >= 0;
        }

        /// <summary>Picks an option of a drop-down that posts back when it changes.</summary>
        public Form Choose(int select, string text)
        {
            Pick(select, text);
            // The select's name becomes __EVENTTARGET with no button posted, as an auto-posting
            // drop-down's script sends.
            return Post(Selects[select]["name"], null);
        }

        public Form Click(string button)
        {
            // The button's name is posted with an empty event target, so the server raises its
            // click.
            return Post("", button);
        }

        private Form Post(string eventTarget, string button)
        {
            List<string> pairs = new List<string>();
            foreach (Field field in Fields)
            {
                string name = field["name"];
                if (field["disabled"] != null)
                    continue;
                if (field.Options != null)
                {
                    List<Field> chosen = field.Options.FindAll(option => option.Checked);
                    // A single select with nothing chosen posts its first option, as a browser
                    // would; a multiple select posts nothing.
                    if (chosen.Count == 0 && field["multiple"] == null && field.Options.Count > 0)
                        chosen.Add(field.Options[0]);
                    foreach (Field option in chosen)
                        pairs.Add(Pair(name, option.Value));
                }
                else if (field["type"] == "checkbox")
                {
                    // An unchecked box is left out; a checked one sends "on" and ignores any value
                    // attribute.
                    if (field.Checked)
                        pairs.Add(Pair(name, "on"));
                }
                else if (field["type"] != "submit" || name == button)
                {
                    pairs.Add(Pair(name, name == "__EVENTTARGET" ? eventTarget : field.Value));
                }
            }
            WebClient client = new WebClient();
            client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
            return new Form(client.UploadString(Url, string.Join("&", pairs.ToArray())));
        }

        private static string Pair(string name, string value)
        {
            // Both parts are percent-encoded, so "EditorPivotViewer$btnAddField" goes out as
            // "EditorPivotViewer%24btnAddField".
            return Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value);
        }
    }

    /// <summary>An input, select or option: its attributes, and its value, text and check as the test sets them.</summary>
    public class Field
    {
        private string attributes;
        public string Value;
        public string Text;
        public bool Checked;
        public List<Field> Options;

        public Field(string attributes)
        {
            this.attributes = attributes;
            // A missing value attribute becomes "", so the field still posts.
            Value = this["value"] ?? "";
            // An input is checked by "checked" and an option by "selected", but only in the
            // name="..." form that the indexer matches.
            Checked = this["checked"] != null || this["selected"] != null;
        }

        public string this[string name]
        {
            get
            {
                // The first name="..." pair wins. For example, name "type" in ' type="checkbox"
                // name="x"' gives "checkbox", after HTML decoding.
                Match match = Regex.Match(attributes, "\\b" + name + "=\"([^\"]*)\"");
                return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value) : null;
            }
        }
    }
}
