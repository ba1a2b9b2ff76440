/*
 * Provides the editor panel for configuring an SPPivotViewerWP web part in SharePoint.
 * CreateChildControls builds the controls and fills a drop-down with the titles of the current
 * site's lists. Picking a list posts back, and ddlList_SelectedIndexChanged refills the field
 * controls from that list. ApplyChanges copies the editor's state into the web part's properties,
 * and SyncChanges loads those properties back. Both of those call EnsureChildControls first,
 * because every control field is null until CreateChildControls has run.
 */
using System;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint.WebPartPages; 
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using System.Web.UI;

namespace SPPivotViewer.SPPivotViewerWP
{
    /// <summary>
    /// The control fields are shared by all the methods below and are recreated on every request by
    /// CreateChildControls.
    /// </summary>
    public class EditorPivotViewer : EditorPart
    {
        DropDownList ddlList;
        ListBox lstAllField;
        ListBox lstSelectField;
        Button btnAddField;
        Button btnRemoveField;
        DropDownList ddlFieldUrl;
        DropDownList ddlItemOpen;
        CheckBox chkAuto;

        DropDownList ddlImageField;
        TextBox txtImageSubstitue;
        
        
        protected override void CreateChildControls()
        {
            Title = "Pivot Viewer Configuration";
            ddlList = new DropDownList();
            lstAllField = new ListBox();
            lstAllField.SelectionMode = ListSelectionMode.Multiple;
            lstAllField.Width = new Unit(100);
            lstSelectField = new ListBox();
            lstSelectField.SelectionMode = ListSelectionMode.Multiple;
            lstSelectField.Width = new Unit(100);
            btnAddField = new Button();
            btnAddField.Click += new EventHandler(btnAddField_Click);
            btnRemoveField = new Button();
            btnRemoveField.Click += new EventHandler(btnRemoveField_Click);
            ddlImageField = new DropDownList();
            txtImageSubstitue = new TextBox();
            ddlFieldUrl = new DropDownList();
            ddlItemOpen = new DropDownList();
            // ApplyChanges stores these values as integers in ItemOpen, and SyncChanges turns them
            // back into strings to reselect the item.
            ddlItemOpen.Items.Add(new ListItem("New Windows", "1"));
            ddlItemOpen.Items.Add(new ListItem("Same Windows", "2"));
            chkAuto = new CheckBox();

            ddlList.SelectedIndexChanged += new EventHandler(ddlList_SelectedIndexChanged);

            // With AutoPostBack set, choosing a list posts the page back and raises
            // SelectedIndexChanged, which is what fills the field controls.
            ddlList.AutoPostBack = true;
            // The empty value marks "no list chosen": the change handler stops early on it, and
            // ApplyChanges returns false on it.
            ddlList.Items.Add(new ListItem("Select List", ""));
            SPWeb web = SPContext.Current.Web;

           

            foreach (SPList list in web.Lists)
            {
                // Text and value are both the list title, so the selected value is the title. It
                // is used both to index web.Lists and as the stored ListName.
                ddlList.Items.Add(new ListItem(list.Title));
            }
                     
            Controls.Add(new LiteralControl("Choice List"));
            Controls.Add(ddlList);

            Table tblField= new Table();
            this.Controls.Add(tblField);
            tblField.ID = "FieldChoiceTbl";
            
            TableRow trField = new TableRow();
            trField.ID = "FieldChoiceHeader";
            tblField.Controls.Add(trField);
            TableCell tcField = new TableCell();
            tcField.ColumnSpan = 3;
            tcField.Controls.Add(new LiteralControl("Choice Field as Facet"));
            trField.Controls.Add(tcField);

            trField = new TableRow();
            trField.ID = "FieldChoiceTr";
            tblField.Controls.Add(trField);
            tcField = new TableCell();
            tcField.ID = "FieldChoiceTcAll";
            tcField.Controls.Add(lstAllField);
            trField.Controls.Add(tcField);
            tcField = new TableCell();
            tcField.ID = "FieldChoiceTcbtn";
            tcField.Controls.Add(btnAddField);
            tcField.Controls.Add(new LiteralControl("<br/>"));
            tcField.Controls.Add(btnRemoveField);
            trField.Controls.Add(tcField);
            tcField = new TableCell();
            tcField.ID = "FieldChoiceTcSelected";
            tcField.Controls.Add(lstSelectField);
            trField.Controls.Add(tcField);

            lstAllField.ID = "lstAllField";
            lstSelectField.ID = "lstSelectField";
            btnAddField.ID = "btnAddField";
            btnAddField.Text = ">";
            btnRemoveField.ID = "btnRemoveField";
            btnRemoveField.Text = "<";
            
            Controls.Add(new LiteralControl("Choice Field Image<br/>"));
            Controls.Add(ddlImageField);
            ddlImageField.Width = new Unit(250);
            Controls.Add(new LiteralControl("<br/>Url of Substitute Image<br/>"));
            Controls.Add(txtImageSubstitue);
            txtImageSubstitue.Width = new Unit(250);
            Controls.Add(new LiteralControl("<br/>Field URL<br/>"));
            Controls.Add(ddlFieldUrl);
            Controls.Add(new LiteralControl("<br/>How do you want to open Item<br/>"));
            Controls.Add(ddlItemOpen);
            Controls.Add(new LiteralControl("<br/>Auto generate Thumbnail<br/>"));
            Controls.Add(chkAuto);
            // The field controls stay disabled until a list is picked;
            // ddlList_SelectedIndexChanged enables them.
            EnableControl(false);
        }

        private void btnRemoveField_Click(object sender, EventArgs e)
        {
            if (lstSelectField.SelectedItem == null) return;
            // The loop runs backwards so that removing an item does not shift the items still to
            // be visited. For example, with A, B and C where A and C are selected, C is removed at
            // index 2 and then A at index 0.
            for (int i = lstSelectField.Items.Count - 1; i >= 0; i--)
            {
                if (lstSelectField.Items[i].Selected)
                    lstSelectField.Items.Remove(lstSelectField.Items[i]);
            }
            lstSelectField.SelectedIndex = -1;
        }

        private void btnAddField_Click(object sender, EventArgs e)
        {
            if (lstAllField.SelectedItem == null) return;
            // The same ListItem instance is added, so it stays in the left list as well. There is
            // no duplicate check, so adding a field twice lists it twice and saves it twice.
            foreach (ListItem item in lstAllField.Items)
                if (item.Selected)
                    lstSelectField.Items.Add(item);
            // Because the items are shared instances, clearing the selection here also deselects
            // them in lstAllField.
            lstSelectField.SelectedIndex = -1;
        }

        private void ddlList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The controls are enabled and reset before the empty check, so choosing "Select List"
            // leaves them enabled but empty.
            EnableControl(true);
            lstAllField.Items.Clear(); 
            lstSelectField.Items.Clear();
            ddlImageField.Items.Clear();
            txtImageSubstitue.Text = "";
            ddlFieldUrl.Items.Clear();
            chkAuto.Checked = false;
            if (ddlList.SelectedValue == "") return;
            // Keeping "Select" selected saves an empty FieldImage.
            ddlImageField.Items.Add(new ListItem("Select", ""));
  
            SPWeb web = SPContext.Current.Web;

            SPList list = web.Lists[ddlList.SelectedValue];

            // Here text and value are both "Item Url", so that string is saved as FieldImage. In
            // ddlFieldUrl the same label carries an empty value, so choosing it saves an empty
            // FieldUrl.
            ddlImageField.Items.Add(new ListItem("Item Url"));
            ddlFieldUrl.Items.Add(new ListItem("Item Url", ""));

            foreach (SPField field in list.Fields)
            {
                // This check runs before the Hidden test, so these two fields are offered as
                // facets even when they are hidden.
                if (field.InternalName == "File_x0020_Type" || (field.Type == SPFieldType.Computed && field.InternalName == "FileSizeDisplay"))
                    lstAllField.Items.Add(new ListItem(field.Title));
                if (field.Hidden)
                    continue;
                // Fields are skipped by display title, not by internal name.
                if (field.Title == "Name" || field.Title == "Title")
                    continue;
                // URL fields go to both link drop-downs and, through the test below, to the facet
                // list as well.
                if (field.Type == SPFieldType.URL)
                {
                    ddlImageField.Items.Add(new ListItem(field.Title));
                    ddlFieldUrl.Items.Add(new ListItem(field.Title));
                }
                if (field.Type == SPFieldType.Choice|| field.Type == SPFieldType.MultiChoice || field.Type == SPFieldType.DateTime
                    ||
                    field.Type == SPFieldType.URL ||
                    field.Type == SPFieldType.User ||
                    field.Type == SPFieldType.Number ||
                    field.Type == SPFieldType.Integer||
                    field.Type== SPFieldType.Currency)
                    lstAllField.Items.Add(new ListItem(field.Title));
            }
        }

        private void EnableControl(bool enable)
        {
            lstAllField.Enabled = enable;
            lstSelectField.Enabled = enable;
            txtImageSubstitue.Enabled = enable;
            btnAddField.Enabled = enable;
            btnRemoveField.Enabled = enable;
            ddlImageField.Enabled = enable;
            ddlFieldUrl.Enabled = enable;
            ddlItemOpen.Enabled = enable;
            chkAuto.Enabled = enable;
        }

        public override bool ApplyChanges()
	    {

            EnsureChildControls(); 
            SPPivotViewerWP webPart = (SPPivotViewerWP)this.WebPartToEdit;
            
		    // No property is written when no list is selected; returning false tells the web part
		    // framework that the changes were not applied.
		    if(string.IsNullOrEmpty(ddlList.SelectedValue) )
				return false;

            webPart.ListName = ddlList.SelectedValue;

            System.Collections.Generic.List<string> listField = new System.Collections.Generic.List<string>();
            foreach (ListItem item in lstSelectField.Items)
                listField.Add(item.Text);
            // Selected field titles are joined with '|', for example "Status|Created". SyncChanges
            // splits on the same character, so a title that contains '|' would come back as two
            // entries.
            webPart.FieldDisplay = string.Join("|", listField.ToArray());
            // SelectedItem is null when the drop-down has no items, for example before any list
            // has been chosen.
            if (ddlImageField.SelectedItem == null)
                webPart.FieldImage = "";
            else 
            webPart.FieldImage = ddlImageField.SelectedValue;
            webPart.URLImageSubstitue = txtImageSubstitue.Text;
            webPart.FieldUrl = ddlFieldUrl.SelectedValue;
            int itemOpen = 0;
            // Any value that cannot be parsed as an integer is stored as 0.
            if (int.TryParse(ddlItemOpen.SelectedValue, out itemOpen))
                webPart.ItemOpen = itemOpen;
            else
                webPart.ItemOpen = 0;
            webPart.Auto = chkAuto.Checked;
                    
		    return true;
	    }

	    public override void SyncChanges()
	    {
            EnsureChildControls();
            SPPivotViewerWP webPart = (SPPivotViewerWP)this.WebPartToEdit;
            
            // With no saved list, or one the site no longer has (renamed or deleted), the editor
            // keeps its initial state: "Select List" is chosen and the field controls are disabled.
            if (webPart.ListName == null || ddlList.Items.FindByValue(webPart.ListName) == null)
                return;

            // ddlList is filled with the site's list titles in CreateChildControls, so the saved
            // list name can be selected directly.
            ddlList.SelectedValue = webPart.ListName;
            // Calling the handler directly rebuilds the field controls for the saved list. It has
            // to run before the image and URL selections below, because it clears those
            // drop-downs.
            ddlList_SelectedIndexChanged(this, null);
            if (webPart.FieldImage!= null && ddlImageField.Items.FindByValue(webPart.FieldImage) != null)
                ddlImageField.SelectedValue = webPart.FieldImage;
            txtImageSubstitue.Text = webPart.URLImageSubstitue;

            // The handler has already cleared this list. The saved titles are then re-added as
            // they are, without being checked against the list's current fields.
            lstSelectField.Items.Clear(); 
            if (!string.IsNullOrEmpty(webPart.FieldDisplay))
            {
                String[] strListField = webPart.FieldDisplay.Split('|');
                foreach (string field in strListField)
                    lstSelectField.Items.Add(new ListItem(field));
            }

            // The saved URL field is reselected only if it is still among the list's URL fields;
            // otherwise the first entry, "Item Url", stays selected.
            if (ddlFieldUrl.Items.FindByValue(webPart.FieldUrl) != null)
                ddlFieldUrl.SelectedValue = webPart.FieldUrl;
            ddlItemOpen.SelectedValue = webPart.ItemOpen.ToString();
            chkAuto.Checked = webPart.Auto;
	    }
    }
}
