/*
 * Code-behind for a XAML user control; it only loads its markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.SharePoint.Client;

namespace SLPivotViewer
{
    public partial class pivotLoading : UserControl
    {
        public pivotLoading()
        {
            // Builds the control's content from its XAML; it has no content before this.
            InitializeComponent();
        }
    }
}
