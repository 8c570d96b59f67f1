/*
 * A window whose constructor only loads its XAML layout.
 */
using System.Windows;

namespace Shangri_la_Studio
{
    /// <summary>
    /// 読み込まれた拡張の一覧
    /// </summary>
    public partial class Extensions : Window
    {
        public Extensions()
        {
            InitializeComponent();
        }
    }
}
