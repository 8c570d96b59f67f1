/*
 * Built-in print: writes each argument's text with no separator, then a newline, so print("a", 1)
 * outputs a1. It returns a null value.
 */
using System;

namespace ZalreRio
{
    class print : FunctionBase
    {
        public print()
        {
            FunctionName = "print";

            Run += Print_Run;
        }

        private void Print_Run(object sender, FunctionBaseEventArgs e)
        {
            foreach (var i in e.Args)
            {
                Console.Write(i);
            }
            Console.WriteLine();
        }
    }
}
