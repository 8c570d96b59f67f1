/*
 * Extension method that searches upward through the WPF visual tree for an element of a given
 * type.
 */
using System.Windows;
using System.Windows.Media;

namespace Shangri_la_Studio
{
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// 自身から親へビジュアルツリーをたどり、最初に見つかったTを返します
        /// </summary>
        public static T FindVisualAncestor<T>(this DependencyObject obj) where T : DependencyObject
        {
            // obj itself counts if it is a T. Reaching the root without a match returns null, as
            // does a null obj.
            while (obj != null && !(obj is T))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }
            return obj as T;
        }
    }
}
