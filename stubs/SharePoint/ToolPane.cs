// Stand-in for SharePoint's ToolPane, the editor zone that hands a web part to its editor parts.
// Mono's System.Web has no EditorZone, so this control does the zone's part itself.
using System;
using System.Reflection;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint.WebPartPages
{
    public class ToolPane : Panel
    {
        private const BindingFlags PrivateField = BindingFlags.NonPublic | BindingFlags.Instance;

        private WebPart webPart;
        private EditorPartCollection editorParts;

        public ToolPane(WebPart webPart)
        {
            this.webPart = webPart;
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // Mono's WebPart has no CreateEditorParts, so a compiled call would not bind to the
            // web part's own method.
            editorParts = (EditorPartCollection)webPart.GetType().GetMethod("CreateEditorParts").Invoke(webPart, null);
            foreach (EditorPart editorPart in editorParts)
            {
                typeof(EditorPart).GetField("webPartToEdit", PrivateField).SetValue(editorPart, webPart);
                typeof(EditorPart).GetField("zone", PrivateField).SetValue(editorPart, this);
                Controls.Add(editorPart);
                // Builds the editor's child controls before view state is loaded, as an editor
                // zone does.
                editorPart.FindControl(editorPart.ID);
            }
            Button btnOK = new Button();
            btnOK.ID = "btnOK";
            btnOK.Text = "OK";
            btnOK.Click += new EventHandler(btnOK_Click);
            Controls.Add(btnOK);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Page.IsPostBack)
                SyncChanges();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            bool applied = true;
            foreach (EditorPart editorPart in editorParts)
                applied &= editorPart.ApplyChanges();
            if (applied)
                SyncChanges();
        }

        private void SyncChanges()
        {
            foreach (EditorPart editorPart in editorParts)
                editorPart.SyncChanges();
        }
    }
}
