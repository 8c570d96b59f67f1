/*
 * Code-behind for the WSP control, which only loads its XAML-defined layout.
 */
using System.Windows;
using Shangri_la_Plugin;

namespace ZalreRioPackager
{
    /// <summary>
    /// wsp.xaml の相互作用ロジック
    /// </summary>
    public partial class WSP : WindowControl
    {
        public WSP()
        {
            InitializeComponent();
        }
    }
}
