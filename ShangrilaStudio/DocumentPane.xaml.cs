/*
 * Editor tab for one text. The constructor loads the XAML layout, then fills the text box, tab
 * title and file path from its arguments.
 */
using Shangri_la_Plugin;

namespace Shangri_la_Studio
{
    /// <summary>
    /// テキストを編集するタブ
    /// </summary>
    public partial class DocumentPane : WindowControl
    {
        /// <summary>
        /// 保存先のファイル名（未保存のときは空文字列）
        /// </summary>
        public string FilePath { get; set; }

        public DocumentPane(string text, string title, string filePath)
        {
            InitializeComponent();
            textBox.Text = text;
            Title = title;
            FilePath = filePath;
        }
    }
}
