/*
 * Declares a web part that holds seven personalizable settings and supplies one editor part
 * through which edit mode changes them.
 */
using System.Web.UI.WebControls.WebParts;

namespace SPPivotViewer.SPPivotViewerWP
{
    /// <summary>
    /// The web part whose settings EditorPivotViewer edits. It renders nothing of its own.
    /// </summary>
    public class SPPivotViewerWP : WebPart
    {
        /// <summary>
        /// Personalizable makes the web part framework save and restore this value with the page's
        /// personalization data.
        /// </summary>
        [Personalizable]
        public string ListName { get; set; }

        [Personalizable]
        public string FieldDisplay { get; set; }

        [Personalizable]
        public string FieldImage { get; set; }

        [Personalizable]
        public string URLImageSubstitue { get; set; }

        [Personalizable]
        public string FieldUrl { get; set; }

        [Personalizable]
        public int ItemOpen { get; set; }

        [Personalizable]
        public bool Auto { get; set; }

        public override EditorPartCollection CreateEditorParts()
        {
            EditorPivotViewer editor = new EditorPivotViewer();
            // The web part framework requires each editor part returned here to have an ID set.
            editor.ID = "EditorPivotViewer";
            return new EditorPartCollection(new EditorPart[] { editor });
        }
    }
}
