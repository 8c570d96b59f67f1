/*
 * Wraps one script value of any type. ToString gives the text that + concatenation and print use.
 */
using System.Globalization;

namespace ZalreRio
{
    /// <summary>
    /// スクリプトの値（数値、文字列、関数、オブジェクト）
    /// </summary>
    public class Variable
    {
        /// <summary>
        /// 値の本体。数値はdouble、文字列はstring、関数はDelegate
        /// </summary>
        public object Object { get; set; }

        public Variable(object obj)
        {
            Object = obj;
        }

        /// <summary>
        /// 値を文字列として返します
        /// </summary>
        public override string ToString()
        {
            if (Object is double)
            {
                // The invariant culture keeps '.' as the decimal point on any locale; 5.0 prints
                // as 5 and 1.5 as 1.5.
                return ((double)Object).ToString(CultureInfo.InvariantCulture);
            }
            // null prints as an empty string.
            return Object == null ? "" : Object.ToString();
        }
    }
}
