/*
 * A WPF user control base that plugins pass to the host's OpenWindowControl, carrying a tab title
 * and back and forward events that handlers subscribe to.
 */
using System.Windows.Controls;
using System;

namespace Shangri_la_Plugin
{
    public class WindowControl : UserControl
    {

        /// <summary>
        /// Starts empty rather than null; the setter stores any value, null included, and raises no
        /// change notice.
        /// </summary>
        private string m_Title = "";
        /// <summary>
        /// ウィンドウのタイトル
        /// </summary>
        public string Title
        {
            get
            {
                return m_Title;
            }
            set
            {
                m_Title = value;
            }
        }

        /// <summary>
        /// 現在のタブで戻る処理を実行します。
        /// </summary>
        public void OnGoBack()
        {
            // With no subscribers the null check makes this do nothing.
            GoBack?.Invoke(this, EventArgs.Empty) ;
        }

        /// <summary>
        /// 現在のタブで戻る
        /// </summary>
        public event EventHandler GoBack;

        /// <summary>
        /// 現在のタブで進む処理を実行します。
        /// </summary>
        public void OnGoFowerd()
        {
            // As with going back, nothing happens unless a handler is attached.
            GoFowerd?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// 現在のタブで進む
        /// </summary>
        public event EventHandler GoFowerd;

    }

}
