// Stand-in for AvalonEdit's TextEditor, which the registry does not serve: a plain TextBox, with
// only what Shangri-la Studio uses (Text, selection, cut, copy, paste, undo and redo come from it).
using System.Windows.Controls;

namespace ICSharpCode.AvalonEdit
{
    public class TextEditor : TextBox
    {
        public TextEditor()
        {
            AcceptsReturn = true;
            AcceptsTab = true;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Auto;
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        }
    }
}
