/*
 * Command-line sample. Given a script file and an output folder, it prints the script's
 * diagnostics and packs the script into a .wsp named after the file. It then runs that package in
 * this process and finally compiles an .exe into the same folder. Any exception, including one the
 * script throws while running, ends the program before the executable is built.
 */
using System;
using System.IO;
using ZalreRio;
using ZalreRio.CodeAnalysis;
using ZalreRio.CodeCompiler;

namespace ZalreRioExample
{
    /// <summary>
    /// スクリプトを診断し、パッケージにして実行し、実行ファイルにビルドします
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("使い方: ZalreRioExample.exe スクリプト 出力フォルダー");
                return 1;
            }
            string script = File.ReadAllText(args[0]);
            string name = Path.GetFileNameWithoutExtension(args[0]);
            string outputDir = Path.GetFullPath(args[1]);
            Directory.CreateDirectory(outputDir);

            // The ?? treats a null diagnostics result as no problems.
            foreach (var problem in new CodeClass { Script = script }.Dignostics() ?? new System.Collections.Generic.List<ScriptProbrem>())
            {
                Console.WriteLine($"{problem.StackLine}:{problem.StackCharCount} {problem.Message}");
            }

            string wsp = Path.Combine(outputDir, name + ".wsp");
            Runner.CreatePackage(script, wsp, new PackageInfo { Name = name }, null, "", false, "");
            Console.WriteLine("パッケージを作成しました: " + wsp);
            Runner.LoadPackage(wsp);

            string exe = Path.Combine(outputDir, name + ".exe");
            Compiler.Compile(script, exe);
            Console.WriteLine("実行ファイルを作成しました: " + exe);
            return 0;
        }
    }
}
