<%@ Page Language="C#" %>
<%@ Import Namespace="System.Xml" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.WebPartPages" %>
<%@ Import Namespace="SPPivotViewer.SPPivotViewerWP" %>
<script runat="server">
    // Does the host's part: the site's lists, the web part kept between requests, its tool pane.
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        if (SPContext.Current == null)
        {
            SPContext context = new SPContext();
            XmlDocument site = new XmlDocument();
            site.Load(Server.MapPath("site.xml"));
            foreach (XmlElement listElement in site.SelectNodes("/Web/List"))
            {
                SPList list = new SPList();
                list.Title = listElement.GetAttribute("Title");
                foreach (XmlElement fieldElement in listElement.SelectNodes("Field"))
                {
                    SPField field = new SPField();
                    field.InternalName = fieldElement.GetAttribute("InternalName");
                    field.Title = fieldElement.GetAttribute("Title");
                    field.Type = (SPFieldType)Enum.Parse(typeof(SPFieldType), fieldElement.GetAttribute("Type"));
                    field.Hidden = fieldElement.GetAttribute("Hidden") == "true";
                    list.Fields.Add(field);
                }
                context.Web.Lists.Add(list);
            }
            SPContext.Current = context;
        }
        SPPivotViewerWP webPart = (SPPivotViewerWP)Application["SPPivotViewerWP"];
        if (webPart == null)
        {
            webPart = new SPPivotViewerWP();
            Application["SPPivotViewerWP"] = webPart;
        }
        form1.Controls.Add(new ToolPane(webPart));
    }
</script>
<html>
<head><title>SPPivotViewer</title></head>
<body>
    <form id="form1" runat="server"></form>
</body>
</html>
