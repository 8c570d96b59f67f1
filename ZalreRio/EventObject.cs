/*
 * Script-side event object. Event holds the registered delegates, and Functions maps member names
 * to the two function objects built in the constructor, which Interpreter.Member looks up for
 * calls such as obj.name(...).
 */
using System;
using System.Collections.Generic;

namespace ZalreRio
{
    /// <summary>
    /// スクリプトが関数を登録するイベント。スクリプトからは add と remove で操作します
    /// </summary>
    public class EventObject
    {
        /// <summary>
        /// 登録された関数
        /// </summary>
        public List<Delegate> Event = new List<Delegate>();

        internal Dictionary<string, FunctionBase> Functions = new Dictionary<string, FunctionBase>();

        public EventObject()
        {
            // Each instance gets its own pair, bound to this object. Dictionary.Add throws if both
            // report the same FunctionName.
            foreach (var func in new FunctionBase[] { new e_addFunc(this), new e_removeFunc(this) })
            {
                Functions.Add(func.FunctionName, func);
            }
        }
    }
}
