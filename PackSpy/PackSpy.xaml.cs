/*
 * A window that takes a package file, either picked in a dialog after clicking the rectangle or
 * dropped onto it, reads it through ZalreRio.Runner.ReadPackage and passes the package's data to
 * the host's OpenText. Both ways of choosing a file lead to GettedPath, which turns any read
 * failure into an error message box. The plugin passed in at construction supplies the host.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.IO;
using System.Windows.Threading;

using Shangri_la;
using Shangri_la_Plugin;
using System.Windows.Media.Animation;
using System.Media;

namespace Shangri_la
{
    public partial class PackSpy:Window
    {
        /// <summary>
        /// Gives Read access to the host; it is set only in the constructor.
        /// </summary>
        Main Plugin;

        public PackSpy(Main plugin)
        {
            Plugin = plugin;
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

        }
        private void Rectangle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var op = new System.Windows.Forms.OpenFileDialog();
            // Package files are listed first, so the dialog opens with that filter, and
            // executables or any file can still be chosen.
            op.Filter = "ZalreRio パッケージ|*.wsp|実行ファイル|*.exe|すべてのファイル|*.*";
            if (op.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                GettedPath(op.FileName);
            }
        }

        private void GettedPath(string path)
        {
            try
            {
                // ReadPackage finds the package in a .wsp or in an exe that Compile made; any
                // other file throws, and the error message below is shown.
                Read(ZalreRio.Runner.ReadPackage(path));
            }catch
            {
                System.Windows.Forms.MessageBox.Show("ファイルを読み込めませんでした。\r\n有効なZalreRioパッケージではない可能性があります。", "Shangrila PackSpy", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }
        }
        private void Read(ZalreRio.Package pkg)
        {
            Plugin.Host.OpenText(pkg.data, "PackSpy");
        }

        private void Rectangle_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Only file drops get the copy cursor; anything else is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                e.Effects = DragDropEffects.Copy;
            else
                e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void Rectangle_Drop(object sender, DragEventArgs e)
        {
            var files = e.Data.GetData(DataFormats.FileDrop) as string[];
            if (files == null)
                return;
            // Only the first dropped file is read, and any others are ignored.
            GettedPath(files[0]);
        }

        private void Label_DragOver(object sender, DragEventArgs e)
        {

        }
    }
}
