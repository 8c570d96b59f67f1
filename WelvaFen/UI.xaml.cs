/*
 * Supplies the builder's option panel. Two buttons fill the icon and manifest path boxes from file
 * dialogs, and the Options property turns the current selections into a new BuildOptions each time
 * it is read.
 */
using System.Windows;
using System.Windows.Controls;
using Shangri_la_Plugin;
using System.Windows.Forms;
using ZalreRio.CodeCompiler;
namespace WelvaFen
{
    /// <summary>
    /// UI.xaml の相互作用ロジック
    /// </summary>
    public partial class UI : WindowControl
    {
        public UI()
        {
            InitializeComponent();
            Title = "EXE";
        }

        /// <summary>
        /// Fills the icon path box only when the dialog is confirmed; cancelling keeps the previous
        /// text.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "アイコン|*.ico|すべてのファイル|*.*";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.textBox2.Text = ofd.FileName;
            }
        }

        /// <summary>
        /// Works like the icon button, but for the manifest path box.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "アプリケーションマニフェストファイル|*.manifest|すべてのファイル|*.*";
            if (ofd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.textBox3.Text = ofd.FileName;
            }
        }
        public BuildOptions Options
        {
            get
            {
                BuildOptions o = new BuildOptions();
                // Starts as AnyCPU, so an empty selection or an item matching none of the six
                // named entries still yields AnyCPU.
                Platform p = Platform.AnyCPU;
                if(this.comboBox1.SelectedItem == this.anycpuitem)
                {
                    p = Platform.AnyCPU;
                }else if (this.comboBox1.SelectedItem == this.anycpu32item)
                {
                    p = Platform.AnyCPU32bitPreferred;
                }
                else if (this.comboBox1.SelectedItem == this.x64item)
                {
                    p = Platform.x64;
                }
                else if (this.comboBox1.SelectedItem == this.x86item)
                {
                    p = Platform.x86;
                }else if (this.comboBox1.SelectedItem == this.armitem)
                {
                    p = Platform.ARM;
                }
                else if (this.comboBox1.SelectedItem == this.itaniumitem)
                {
                    p = Platform.Itanium;
                }

                Target t = Target.Console;
                // An unchecked or indeterminate box gives a console target; only a checked box
                // selects a windowed executable, which also decides how BuildAndRun starts the
                // output.
                if(this.checkBox1.IsChecked ?? false)
                {
                    t = Target.WinEXE;
                }
                // The path boxes are passed as typed, so an empty box gives an empty string.
                o.Manifest = this.textBox3.Text;
                o.Icon = this.textBox2.Text;
                o.Platform = p;
                o.Target = t;
                o.CompatibleTextRenderingDefault = this.checkBox2.IsChecked ?? false;

                o.EnableVisualStyles= this.checkBox3.IsChecked ?? false;

                return o;
            }
        }
    }
}
