/*
 * Runs the editor's main window: editing tabs live in a docking layout, and plugin assemblies are
 * loaded from a Plugin folder at startup. Plugins reach the window only through the nested
 * HostClass, which lets them add tabs, menu items, log text and builders. Builders are keyed by
 * the ListBoxItem shown for them in buildProviders, so the selected list entry picks the builder
 * for build-and-run and the extension for the output path. File commands act on the selected tab
 * when its content is a DocumentPane, and its FilePath decides between a direct write and a save
 * dialog. The window hooks its own message loop so that a borderless window still gets native
 * resize edges and a draggable caption.
 */
using ICSharpCode.AvalonEdit;
using Microsoft.VisualBasic;
using Microsoft.Win32;
using Shangri_la_Plugin;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Layout;

namespace Shangri_la_Studio
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Given to every plugin before its Init runs, so plugins can call back into this window
        /// while they initialize.
        /// </summary>
        public HostClass Host; // 拡張のホスト
        /// <summary>
        /// Only plugins whose assembly loaded and produced an instance are added, in file
        /// enumeration order; the Extensions window lists them in this order.
        /// </summary>
        public List<PluginBase> plugins = new List<PluginBase>(); // 読み込まれた拡張のリスト
        /// <summary>
        /// Maps each builder's entry in buildProviders to the builder itself; keys are the item
        /// objects, so two builders with the same name stay separate.
        /// </summary>
        public Dictionary<System.Windows.Controls.ListBoxItem, BuilderBase> Builders = new Dictionary<System.Windows.Controls.ListBoxItem, BuilderBase>();
        public MainWindow()
        {
            // The order matters: controls must exist before plugins load, because plugin Init may
            // call RegisterBuilder or RegistarMenuItem, which add to buildProviders and
            // extensionMenu.
            InitializeComponent();
            Host = new HostClass(this);
            LoadPlugins(); // 拡張を読み込む

            // Selecting index 0 after loading makes the first registered builder active; with no
            // builders registered the list stays unselected and BuildAndRun does nothing.
            if (buildProviders.Items.Count > 0)
                buildProviders.SelectedIndex = 0;
        }
        public void LoadPlugins()
        {
            // "Plugin" is relative, so it resolves against the process's current directory; on a
            // first run the folder is only created and no plugin loads.
            if (!Directory.Exists("Plugin"))
            {
                Directory.CreateDirectory("Plugin");
            }
            else
            {
                // Subfolders are searched too, so a plugin may ship in its own directory together
                // with its dependencies.
                foreach (var filename in Directory.GetFiles("Plugin", "*.dll", SearchOption.AllDirectories))
                {
                    // A substring test on the whole path, so any path containing this name is
                    // skipped, in any folder.
                    if (filename.Contains("Shangri-la-Plugin.dll")) continue; // 親dllにあるプラグイン情報は無視

                    Console.WriteLine(filename);

                    string guid;
                    Assembly dll;
                    var plugin = GetPlugin(filename, out guid, out dll); // 拡張情報を取得
                    if (plugin == null) continue; // 拡張情報が無効な場合はスキップ
                    // Host is set before Init so the plugin can register builders and menu items
                    // during Init.
                    plugin.Host = Host;
                    plugins.Add(plugin);
                    plugin.Init();
                }
            }
        }
        /// <summary>
        /// Returns the first concrete PluginBase subtype found in the file, or null; dll receives
        /// the loaded assembly, and guid receives the chosen type's GUID text or stays empty.
        /// </summary>
        public PluginBase GetPlugin(string filename, out string guid, out Assembly dll) // 拡張情報取得メソッド
        {
            PluginBase plg = null;
            guid = "";

            Assembly assembly;
            try
            {
                // A file that is not a valid assembly throws here and is skipped.
                assembly = Assembly.LoadFrom(filename); // ファイルからアセンブリを取得
                // Only concrete PluginBase types are instantiated; the first one in an assembly is
                // used. A plugin type whose constructor throws leaves the assembly with no plugin.
                foreach (var t in assembly.GetTypes()) // 型一覧を取得
                {
                    // A type must be a non-abstract class assignable to PluginBase; Activator then
                    // needs a public parameterless constructor, or it throws and the catch below
                    // discards the whole file.
                    if (t.IsInterface || t.IsAbstract || !typeof(PluginBase).IsAssignableFrom(t)) continue; // インターフェースや拡張でない型はスキップ
                    plg = Activator.CreateInstance(t) as PluginBase; // インスタンスを作成
                    if (plg != null) // 拡張の基となるクラスである場合
                    {
                        guid = t.GUID.ToString();
                        dll = assembly;
                        break;
                    }
                }
            }
            catch (System.Exception)
            {
                dll = null;
                return null;
            }
            dll = assembly;
            return plg;
        }
        private void logo_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// The HWND only exists from this point, so the style change and the message hook cannot be
        /// done in the constructor.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            var handle = new WindowInteropHelper(this).Handle;
            if (handle != IntPtr.Zero)
            {
                // WindowStyle="None" での WS_CAPTION の再度追加
                int style = Win32.GetWindowLong(handle, -16); // GWL_STYLE
                // The style is OR-ed, so bits already set are kept and only the caption bits are
                // added.
                style |= 0xC00000; // WS_CAPTION
                Win32.SetWindowLong(handle, -16, style);

                var source = HwndSource.FromHwnd(handle);
                // Windows メッセージ（メッセージ（数値）ごとに飛んできた引数 wParam、lParam がある）のハンドルを取得
                source.AddHook(WindowProc);
            }
        }

        /// <summary>
        /// The hook is removed before base.OnClosing, so no messages reach WindowProc while the
        /// window is being torn down.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            var handle = new WindowInteropHelper(this).Handle;
            if (handle != IntPtr.Zero)
            {
                var source = HwndSource.FromHwnd(handle);
                source.RemoveHook(WindowProc);
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Handles only WM_NCHITTEST and WM_SIZE; for every other message it returns zero and
        /// leaves handled false, so default processing still runs.
        /// </summary>
        private IntPtr WindowProc(
                    IntPtr handle,
                    int msg,
                    IntPtr wParam,
                    IntPtr lParam,
                    ref bool handled)
        {
            switch (msg)
            {
                case 0x0084: // WM_NCHITTEST
                    // マウス位置の WPF 座標の取得
                    var hitTestResult = OnNcHitTest(handle, wParam, lParam);
                    // A null result means the point is neither an edge nor a caption area, so
                    // default hit testing decides, which lets WPF controls receive the click.
                    if (hitTestResult != null)
                    {
                        handled = true;
                        return hitTestResult.Value;
                    }
                    break;

                case 0x0005: // WM_SIZE
                    // The low bits of wParam hold the resize type; any value other than maximized,
                    // such as restored or minimized, clears the margin.
                    var windowSizeType = (int)wParam;
                    if (windowSizeType == 2) // SIZE_MAXIMIZED
                    {
                        // The window content is inset by 8 units while maximized, and the inset is
                        // removed on the next non-maximized resize.
                        Margin = new Thickness(8.0);
                    }
                    else
                    {
                        Margin = new Thickness(0.0);
                    }
                    break;
            }

            return IntPtr.Zero;
        }

        private IntPtr? OnNcHitTest(IntPtr handle, IntPtr wParam, IntPtr lParam)
        {
            // lParam packs screen x in the low word and y in the high word, both signed 16-bit.
            // For lParam 0xFFF60020, x = 0x0020 = 32 and y = (short)0xFFF6 = -10; the short casts
            // keep negative coordinates on monitors left of or above the primary one.
            var screenPoint = new Point((short)((long)lParam & 0xFFFF), (short)(((long)lParam >> 16) & 0xFFFF));
            var point = this.PointFromScreen(screenPoint);

            // Edges are tested before the chrome, so a point on the top 5-unit band resizes even
            // where it lies over the caption area.
            var borderHitTestResult = GetBorderHitTest(point);
            if (borderHitTestResult != null)
            {
                return new IntPtr((int)borderHitTestResult.Value);
            }

            var chromeHitTestResult = GetChromeHitTest(point);
            if (chromeHitTestResult != null)
            {
                return new IntPtr((int)chromeHitTestResult.Value);
            }

            return null;
        }

        private Win32.HitTestResult? GetBorderHitTest(Point point)
        {
            // The window has resize edges only in the Normal state; maximized or minimized windows
            // fall through to the chrome test.
            if (WindowState != WindowState.Normal)
            {
                return null;
            }

            // Each band is 5 units deep, measured against the window's Width and Height. In an
            // 800-wide window, point (3, 2) sets hitTop and hitLeft and gives HTTOPLEFT, while
            // (400, 2) gives HTTOP.
            bool hitTop = point.Y <= 5;
            bool hitBottom = point.Y >= Height - 5;
            bool hitLeft = point.X <= 5;
            bool hitRight = point.X >= Width - 5;

            // Corners are checked inside the top and bottom cases, so a corner point is never
            // reported as a plain side.
            if (hitTop)
            {
                if (hitLeft)
                {
                    return Win32.HitTestResult.HTTOPLEFT;
                }
                if (hitRight)
                {
                    return Win32.HitTestResult.HTTOPRIGHT;
                }
                return Win32.HitTestResult.HTTOP;
            }

            if (hitBottom)
            {
                if (hitLeft)
                {
                    return Win32.HitTestResult.HTBOTTOMLEFT;
                }
                if (hitRight)
                {
                    return Win32.HitTestResult.HTBOTTOMRIGHT;
                }
                return Win32.HitTestResult.HTBOTTOM;
            }

            if (hitLeft)
            {
                return Win32.HitTestResult.HTLEFT;
            }
            if (hitRight)
            {
                return Win32.HitTestResult.HTRIGHT;
            }

            return null;
        }

        /// <summary>
        /// Any point over Chrome that is not inside a Button or MenuItem counts as caption, so
        /// Windows drags the window from it; buttons and menus return null so WPF still handles
        /// their clicks.
        /// </summary>
        private Win32.HitTestResult? GetChromeHitTest(Point point)
        {
            var hitTestResult = VisualTreeHelper.HitTest(Chrome, point);
            if (hitTestResult != null)
            {
                // ボタンの領域
                var button = hitTestResult.VisualHit.FindVisualAncestor<System.Windows.Controls.Button>();
                if (button == null)
                {
                    var menu = hitTestResult.VisualHit.FindVisualAncestor<System.Windows.Controls.MenuItem>();
                    if (menu == null)
                        return Win32.HitTestResult.HTCAPTION;
                }
            }

            return null;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            Close();
        }
        /// <summary>
        /// Opens an empty untitled tab, the same as Button_Click_6.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            Open(text: "");
        }

        /// <summary>
        /// The whole file is read as text and any read error propagates to the caller; setting
        /// FilePath makes later Save calls write back to this file without a dialog.
        /// </summary>
        public void OpenFromFile(string filename)
        {
            var doc = new DocumentPane(File.ReadAllText(filename), "名称未設定", "");
            doc.FilePath = filename;
            OpenTab(doc);
        }
        public void OpenFromFile()
        {
            var openFileDialog = new OpenFileDialog()
            {
                Filter = "すべてのファイル|*.*",
                Title = "開く",
            };

            if (openFileDialog.ShowDialog() == true)
            {
                OpenFromFile(openFileDialog.FileName);
            }
        }

        public void Open(string text = "", string title = "名称未設定") // 新規テキストを編集できる状態に編集タブを開く
        {
            // The Title set on the next line replaces the constructor's title, so the caller's
            // title is the one shown.
            var doc = new DocumentPane(text, "名称未設定", "");
            doc.Title = title;
            OpenTab(doc);
        }

        /// <summary>
        /// Both branches add the control to the main pane; isAnchorable only chooses
        /// LayoutAnchorable over LayoutDocument. A fresh GUID ContentId is given to each tab, so
        /// tabs with the same title stay distinct.
        /// </summary>
        public void OpenTab(WindowControl wc, bool isAnchorable = false, bool moveto = true) // タブを開くメソッド
        {
            if (isAnchorable)
            {
                var doc = new LayoutAnchorable();
                doc.Title = wc.Title;
                doc.ContentId = Guid.NewGuid().ToString();
                doc.Content = wc;

                pane.Children.Add(doc);

                if (moveto)
                    pane.SelectedContentIndex = pane.IndexOfChild(doc);
            }
            else
            {
                var doc = new LayoutDocument();
                doc.Title = wc.Title;
                doc.ContentId = Guid.NewGuid().ToString();
                doc.Content = wc;

                pane.Children.Add(doc);

                if (moveto)
                    pane.SelectedContentIndex = pane.IndexOfChild(doc);
            }
        }
        public void OpenRightTab(WindowControl wc, bool moveto = true) // タブを開くメソッド
        {
            var doc = new LayoutAnchorable();
            doc.Title = wc.Title;
            doc.ContentId = Guid.NewGuid().ToString();
            doc.Content = wc;

            rightpane.Children.Add(doc);
            if (moveto)
                rightpane.SelectedContentIndex = rightpane.IndexOfChild(doc);
        }
        public void OpenBottomTab(WindowControl wc, bool moveto = true) // タブを開くメソッド
        {
            var doc = new LayoutAnchorable();
            doc.Title = wc.Title;
            doc.ContentId = Guid.NewGuid().ToString();
            doc.Content = wc;

            bottompane.Children.Add(doc);

            if (moveto)
                bottompane.SelectedContentIndex = bottompane.IndexOfChild(doc);
        }

        /// <summary>
        /// Null when the main pane has no selection or its content is not a WindowControl; every
        /// editing command below relies on this.
        /// </summary>
        public WindowControl SelectedTab// 選択されているタブのコントロールを返す
        {
            get
            {
                if (pane.SelectedContent != null)
                {
                    var doc = pane.SelectedContent.Content as WindowControl;
                    if (doc != null)
                    {
                        return doc;
                    }
                }
                return null;
            }
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Moves one tab back and stops at the first tab. For example, at index 0 nothing
            // changes.
            if (pane.SelectedContentIndex > 0)
                pane.SelectedContentIndex--;
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            // Moves one tab forward and stops at the last tab. For example, with 3 tabs at index 2
            // nothing changes.
            if (pane.SelectedContentIndex < pane.Children.Count - 1)
                pane.SelectedContentIndex++;
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            Open(text: "");
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            OpenFromFile();
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            Save();
        }


        /// <summary>
        /// Tabs whose content is not a DocumentPane are ignored. A tab with a path is written at
        /// once; otherwise the dialog asks for one, and cancelling leaves FilePath empty and writes
        /// nothing.
        /// </summary>
        public void Save()
        {
            if (SelectedTab != null)
            {
                var doc = (SelectedTab as DocumentPane);
                if (doc != null)
                {
                    if (doc.FilePath != "")
                    {
                        // File.WriteAllText replaces the whole file with the editor text, creating
                        // the file if it does not exist.
                        File.WriteAllText(doc.FilePath, doc.textBox.Text);
                    }
                    else
                    {
                        var saveFileDialog = new SaveFileDialog
                        {
                            Filter = "すべてのファイル|*.*",
                        };

                        if (saveFileDialog.ShowDialog() == true)
                        {
                            doc.FilePath = saveFileDialog.FileName;
                            File.WriteAllText(doc.FilePath, doc.textBox.Text);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Always shows the dialog, whatever FilePath holds; cancelling keeps the tab bound to its
        /// old path.
        /// </summary>
        public void SaveAnotherName()
        {
            if (SelectedTab != null)
            {
                var doc = (SelectedTab as DocumentPane);
                if (doc != null)
                {
                    // Save As moves the tab to the new file, so later saves go there.
                    if (doc.FilePath != "")
                    {
                        var saveFileDialog = new SaveFileDialog
                        {
                            Filter = "すべてのファイル|*.*",
                        };
                        if (saveFileDialog.ShowDialog() == true)
                        {
                            doc.FilePath = saveFileDialog.FileName;
                            File.WriteAllText(saveFileDialog.FileName, doc.textBox.Text);
                        }
                    }
                    else
                    {
                        var saveFileDialog = new SaveFileDialog
                        {
                            Filter = "すべてのファイル|*.*",
                        };
                        if (saveFileDialog.ShowDialog() == true)
                        {
                            doc.FilePath = saveFileDialog.FileName;
                            File.WriteAllText(doc.FilePath, doc.textBox.Text);
                        }
                    }
                }
            }
        }

        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            Cut();
        }
        public void Cut()
        {
            var doc = (SelectedTab as DocumentPane);
            if (doc != null)
                doc.textBox.Cut();
        }

        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            Copy();
        }
        public void Copy()
        {
            var doc = (SelectedTab as DocumentPane);
            if (doc != null)
                doc.textBox.Copy();
        }

        private void Button_Click_11(object sender, RoutedEventArgs e)
        {
            Paste();
        }

        public void Paste()
        {
            var doc = (SelectedTab as DocumentPane);
            if (doc != null)
                doc.textBox.Paste();
        }

        private void Button_Click_12(object sender, RoutedEventArgs e)
        {
            var doc = (SelectedTab as DocumentPane);
            if (doc != null)
                doc.textBox.Undo();
        }

        private void Button_Click_13(object sender, RoutedEventArgs e)
        {
            var doc = (SelectedTab as DocumentPane);
            if (doc != null)
                doc.textBox.Redo();
        }

        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            OpenTab(new Welcome());
        }

        private void Button_Click_14(object sender, RoutedEventArgs e) // 実行ボタン
        {
            BuildAndRun();
        }

        public void BuildAndRun()
        {
            // Needs both an editing tab and a selected builder; the builder gets the editor text
            // and the output path from the filepath box.
            var doc = (SelectedTab as DocumentPane);
            if (doc != null && buildProviders.SelectedItem != null)
            {
                // The selected ListBoxItem is the key into Builders. With no builder selected,
                // nothing is built.
                if (!Builders[(System.Windows.Controls.ListBoxItem)buildProviders.SelectedItem].BuildAndRun(doc.textBox.Text, filepath.Text))
                {
                    // A false result from the builder shows an error box captioned with the
                    // builder's Name.
                    System.Windows.MessageBox.Show("ビルドして実行に失敗しました", Builders[(System.Windows.Controls.ListBoxItem)buildProviders.SelectedItem].Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }
            }
        }

        private void Button_Click_15(object sender, RoutedEventArgs e) // 保存場所を指定
        {
            var saveFileDialog = new SaveFileDialog
            {
                Filter = $"{GetExtension()}ファイル|*{GetExtension()}|すべてのファイル|*.*",
            };

            if (saveFileDialog.ShowDialog() == true)
            {
                filepath.Text = saveFileDialog.FileName;
            }
        }
        /// <summary>
        /// The catch covers no selection, where the null key makes the lookup throw, and an item
        /// missing from Builders; both give ".*".
        /// </summary>
        public string GetExtension()
        {
            try
            {
                return Builders[(System.Windows.Controls.ListBoxItem)buildProviders.SelectedItem].Extension;
            }
            catch
            {
                return ".*";
            }
        }

        private void buildProviders_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Keeps the output path in step with the builder: "app.txt" becomes "app.cs" for
            // ".cs", and becomes "app.*" when GetExtension falls back to ".*".
            filepath.Text = System.IO.Path.ChangeExtension(filepath.Text, GetExtension());
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e) // 拡張窓を開く
        {
            // A new window is created on every click, so repeated clicks open separate copies
            // showing the plugin list at that moment.
            Extensions Extensions = new Extensions();
            foreach (PluginBase plugin in plugins)
            {
                Extensions.list1.Items.Add(plugin.Name + " " + plugin.Description);
            }

            Extensions.Show();
        }

        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            OpenFromFile();
        }

        private void MenuItem_Click_4(object sender, RoutedEventArgs e)
        {
            // With no selected tab SelectedContent is null, and the exception from calling Close
            // on it is swallowed, so the command does nothing.
            try
            {
                pane.SelectedContent.Close();
            }
            catch { }
        }
        private void MenuItem_Click_5(object sender, RoutedEventArgs e)
        {
            Save();
        }

        private void MenuItem_Click_6(object sender, RoutedEventArgs e)
        {
            SaveAnotherName();
        }

        private void MenuItem_Click_7(object sender, RoutedEventArgs e)
        {
            // Saves every tab in the main pane in order; tabs with no path each open their own
            // dialog, and anchorable tabs with non-document content are skipped.
            foreach (var item in pane.Children)
            {
                if (item != null)
                {
                    var doc = (item.Content as DocumentPane);
                    if (doc != null)
                    {
                        if (doc.FilePath != "")
                        {
                            File.WriteAllText(doc.FilePath, doc.textBox.Text);
                        }
                        else
                        {
                            var saveFileDialog = new SaveFileDialog
                            {
                                Filter = "すべてのファイル|*.*",
                            };

                            if (saveFileDialog.ShowDialog() == true)
                            {
                                doc.FilePath = saveFileDialog.FileName;
                                File.WriteAllText(doc.FilePath, doc.textBox.Text);
                            }
                        }
                    }
                }
            }
        }

        private void MenuItem_Click_8(object sender, RoutedEventArgs e)
        {
            if (SelectedTab != null)
            {
                var doc = (SelectedTab as DocumentPane);
                if (doc != null)
                {
                    // すべての出現箇所を置換する
                    string text = Interaction.InputBox("置換する文字列を入力してください", "置換", "");
                    // InputBox returns an empty string on cancel, so cancelling stops here; this
                    // also keeps an empty search string away from String.Replace, which throws on
                    // it.
                    if (text != "")
                    {
                        string replacement = Interaction.InputBox("置換後の文字列を入力してください", "置換", "");
                        // An empty replacement deletes every match; the whole Text is reassigned
                        // rather than edited in place.
                        doc.textBox.Text = doc.textBox.Text.Replace(text, replacement);
                    }
                }
            }
        }
        public void Search()
        {
            if (SelectedTab != null)
            {
                var doc = (SelectedTab as DocumentPane);
                if (doc != null)
                {
                    // キャレットより後ろの次の出現箇所を選択し、無ければ先頭から探す
                    string text = Interaction.InputBox("検索する文字列を入力してください", "検索", "");
                    if (text != "")
                    {
                        var box = doc.textBox;
                        // The search starts just past the current selection, so repeating it moves
                        // forward. For text "abcabc" with the first "abc" selected it starts at 3
                        // and finds 3; the next search starts at 6, finds nothing, and wraps back
                        // to 0.
                        int index = box.Text.IndexOf(text, box.SelectionStart + box.SelectionLength);
                        if (index < 0)
                            index = box.Text.IndexOf(text);
                        if (index >= 0)
                        {
                            // Focus comes before Select so the new selection is visible in the
                            // editor.
                            box.Focus();
                            box.Select(index, text.Length);
                        }
                    }
                }
            }
        }

        private void MenuItem_Click_9(object sender, RoutedEventArgs e)
        {
            Search();
        }

        /// <summary>
        /// Plugins reach the window only through this bridge, and every call acts on the single
        /// MainWindow passed in.
        /// </summary>
        public class HostClass : PluginHost // 拡張から呼び出されるホスト
        {
            public MainWindow Host;
            public HostClass(MainWindow host)
            {
                Host = host;
            }

            /// <summary>
            /// MainFrame opens the control as an anchorable tab in the main pane; any location
            /// value not listed here opens nothing.
            /// </summary>
            public void OpenWindowControl(WindowControl control, OpenLocation location)
            {
                switch (location)
                {
                    case OpenLocation.MainFrame:
                        Host.OpenTab(control, true);
                        break;
                    case OpenLocation.RightSide:
                        Host.OpenRightTab(control);
                        break;
                    case OpenLocation.Bottom:
                        Host.OpenBottomTab(control);
                        break;
                }
            }

            public void EchoLog(string str) // 出力欄に追記
            {
                // Each call appends one line ending in CRLF; the whole Text string is rebuilt
                // every time.
                Host.outputbox.Text += str + "\r\n";
            }

            public void RunMainThread(Action action)
            {
                // Dispatcher.Invoke is synchronous: a plugin on a worker thread waits until the
                // action has run on the UI thread.
                Host.Dispatcher.Invoke(action);
            }

            public void RegisterBuilder(BuilderBase builder) // ビルダーを登録
            {
                // A new item is created on each call, so Builders.Add never sees a duplicate key;
                // registering the same builder twice shows it twice.
                var item = new System.Windows.Controls.ListBoxItem();
                item.Foreground = Brushes.White;
                item.Content = builder.Name;
                Host.buildProviders.Items.Add(item);
                Host.Builders.Add(item, builder);
            }

            public void RegistarMenuItem(System.Windows.Controls.MenuItem menuItem) // 拡張メニューに項目を追加
            {
                Console.WriteLine("MENUITEMEN");
                Host.extensionMenu.Items.Add(menuItem);
            }

            public void ShowTaskMessage(string str)
            {
                // Replaces the status text rather than appending to it, so only the latest message
                // is shown.
                Host.taskmessage.Text = str;
            }

            public void OpenText(string text, string title = "名称未設定")
            {
                // Opens the text in a new tab in the main document pane, the same as the user's
                // new-tab command.
                Host.Open(text, title);
            }
        }
    }
}
