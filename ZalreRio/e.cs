/*
 * Two script functions, "add" and "remove", are bound to one EventObject host. When run, each
 * walks its arguments, keeps those whose Object is a Delegate, and adds it to or removes it from
 * the host's Event. Other arguments are skipped without error.
 */
using System;

namespace ZalreRio
{
    class e_addFunc : FunctionBase
    {
        public EventObject Host;

        public e_addFunc(EventObject host)
        {
            Host = host;
            FunctionName = "add";

            Run += E_addFunc_Run;
        }

        private void E_addFunc_Run(object sender, FunctionBaseEventArgs e)
        {
            foreach (var i in e.Args)
            {
                if (i == null) continue;

                // A null entry and a non-delegate Object both fall through here and are ignored.
                var func = i.Object as Delegate;

                if (func != null)
                {
                    Host.Event.Add(func);
                }
            }
        }


    }

    class e_removeFunc : FunctionBase
    {
        public EventObject Host;

        public e_removeFunc(EventObject host)
        {
            Host = host;
            FunctionName = "remove";

            Run += E_removeFunc_Run;
        }

        private void E_removeFunc_Run(object sender, FunctionBaseEventArgs e)
        {
            foreach (var i in e.Args)
            {
                if (i == null) continue;

                var func = i.Object as Delegate;

                if (func != null)
                {
                    // Each matching argument is removed in argument order.
                    Host.Event.Remove(func);
                }
            }
        }


    }
}
