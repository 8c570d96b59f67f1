/*
 * Defines what scripts can call: each callable implements Evaluate over a list of already
 * evaluated arguments. s_functions is a static table shared by every Interpreter; it holds the
 * built-in print, and Interpreter.Call looks there after its own functions. FunctionBase evaluates
 * by raising its Run event, so handlers can read Args and set Return.
 */
using System;
using System.Collections.Generic;

namespace ZalreRio
{
    /// <summary>
    /// スクリプトから呼び出せる関数
    /// </summary>
    public abstract class ParserFunction
    {
        /// <summary>
        /// 標準関数（名前をキーとする）
        /// </summary>
        public static Dictionary<string, ParserFunction> s_functions = new Dictionary<string, ParserFunction>()
        {
            { "print", new print() }
        };

        internal abstract Variable Evaluate(List<Variable> args);
    }

    /// <summary>
    /// Runイベントで処理を行う関数
    /// </summary>
    public class FunctionBase : ParserFunction
    {
        /// <summary>
        /// スクリプトから呼び出す名前
        /// </summary>
        public string FunctionName { get; set; }

        /// <summary>
        /// 関数が呼び出されたときに発生します
        /// </summary>
        public event EventHandler<FunctionBaseEventArgs> Run;

        internal override Variable Evaluate(List<Variable> args)
        {
            var e = new FunctionBaseEventArgs();
            e.Args = args;
            // With no handler attached, or none setting Return, the call gives a null value. With
            // several handlers, all share one args object and the last Return set wins.
            Run?.Invoke(this, e);
            return e.Return ?? new Variable(null);
        }
    }

    public class FunctionBaseEventArgs : EventArgs
    {
        /// <summary>
        /// 評価済みの引数
        /// </summary>
        public List<Variable> Args { get; set; }

        /// <summary>
        /// 呼び出しの戻り値
        /// </summary>
        public Variable Return { get; set; }
    }
}
