/*
 * Welcome tab whose constructor loads its XAML layout and sets the tab title.
 */
using Shangri_la_Plugin;

namespace Shangri_la_Studio
{
    /// <summary>
    /// ようこそタブ
    /// </summary>
    public partial class Welcome : WindowControl
    {
        public Welcome()
        {
            InitializeComponent();
            Title = "ようこそ";
        }
    }
}
