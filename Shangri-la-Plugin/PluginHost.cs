using System;
using System.Windows.Controls;

namespace Shangri_la_Plugin
{
    /// <summary>
    /// Where OpenWindowControl places the new tab: main frame, right side panel or bottom panel.
    /// </summary>
    public enum OpenLocation
    {
        MainFrame,
        RightSide,
        Bottom
    }

    /// <summary>
    /// メインアプリケーション
    /// </summary>
    public interface PluginHost
    {
        /// <summary>
        ///ログメッセージを表示します
        /// </summary>
        /// <param name="str"></param>
        void EchoLog(string str);

        /// <summary>
        /// 表示枠に新しいタブを開きます
        /// </summary>
        /// <param name="control">表示するユーザーコントロール</param>
        void OpenWindowControl(WindowControl control, OpenLocation location);

        /// <summary>
        /// 専用ビルダーを登録します
        /// </summary>
        /// <param name="builder"></param>
        void RegisterBuilder(BuilderBase builder);

        /// <summary>
        /// メインのGUIスレッドで指定された方法を実行します
        /// </summary>
        /// <param name="action"></param>
        void RunMainThread(System.Action action);

        /// <summary>
        /// メインのメニューにアイテムを登録します。
        /// </summary>
        /// <param name="menuItem"></param>
        void RegistarMenuItem(MenuItem menuItem);

        /// <summary>
        /// タスクメッセージを表示します。
        /// </summary>
        void ShowTaskMessage(string str);

        /// <summary>
        /// The title parameter defaults to the host's untitled label, so callers may pass text
        /// alone.
        /// </summary>
        void OpenText( string text, string title= "名称未設定" );
    }
}
