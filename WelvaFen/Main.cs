/*
 * Registers an executable builder with the host. The builder pulls quoted import names out of the
 * source, compiles it with the ZalreRio code compiler using options read from the UI panel, and
 * copies the runtime library and resolved import files next to the output. BuildAndRun reuses
 * Build, then starts the produced file and sends console output back into the host log.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Shangri_la_Plugin;
using System.Text.RegularExpressions;
using ZalreRio;
using System.IO;
using ZalreRio.CodeCompiler;
using System.Diagnostics;
using System.Reflection;
namespace WelvaFen
{
    public class Main :PluginBase
    {
        public override void Init()
        {
            Name = "WelvaFen";
            Description = "ZalreRioを実行可能形式でビルドするプラグインです";
            // The back-reference must be set before any build, because Build and BuildAndRun log
            // through Plugin.Host.
            ExeBuilder b = new ExeBuilder();
            b.Plugin = this;
            this.Host.RegisterBuilder(b);
            this.Host.OpenWindowControl(b.UI, OpenLocation.RightSide);
        }
    }
    public class ExeBuilder:BuilderBase{
        public Main Plugin;
        /// <summary>
        /// Options are read from this panel at every build, so a change in the panel applies to the
        /// next build.
        /// </summary>
        public UI UI = new UI();

        public ExeBuilder()
        {
            Name = "WelvaFen";
            Extension = ".exe";
        }
        public override bool Build(string text, string filename)
        {
            string fname = Path.GetFileName(filename);
            try
            {
                List<string> dependencyList = new List<string>();

                Plugin.Host.EchoLog("依存関係の情報を収集しています");

                MatchCollection mc =
                    new Regex("import.\"(.+?).\"").Matches(text);

                for (int i = 0; i < mc.Count; i++)
                {
                    string tname = mc[i].Value;
                    // Worked example: import "abc" matches whole. Removing "import" leaves a space
                    // and "abc" in quotes, Substring(2) drops the space and the opening quote, and
                    // the next line drops the closing quote, giving abc.
                    tname = tname.Replace("import", "").Substring(2);
                    tname = tname.Substring(0, tname.Length - 1);
                    if (!string.IsNullOrEmpty(tname))
                    {
                        dependencyList.Add(tname);
                    }
                }
                Plugin.Host.EchoLog("'" + fname + "' のビルドを実行しています");
                // Dependency files are copied only after a successful compile. A false result or
                // any exception, including one thrown while copying, logs a failure and returns
                // false.
                if (Compiler.Compile(text, filename, null, null, this.UI.Options))
                {
                    Plugin.Host.EchoLog("成功:'" + fname + "' のビルドに成功しました");
                    Plugin.Host.EchoLog("依存関係にあるファイルをコピーしています");
                    CopyFiles(dependencyList, Path.GetDirectoryName(filename));
                    Plugin.Host.EchoLog("ビルドに成功しました");
                }
                else
                {
                    Plugin.Host.EchoLog("失敗:'" + fname + "' のビルドに失敗しました");
                    return false;
                }
            }
            catch (Exception ex)
            {
                Plugin.Host.EchoLog("WelvaFen CodeCompilerからの例外:" + ex.Message);
                Plugin.Host.EchoLog("失敗:'" + fname + "' のビルドに失敗しました");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the output only when Build returns true; any exception while starting the process
        /// is swallowed and returns false.
        /// </summary>
        public override bool BuildAndRun(string text, string filename)
        {
            try
            {
                if (Build(text, filename))
                {
                   
                    if(this.UI.Options.Target == Target.WinEXE)
                    {
                        Process.Start(filename); //実行
                        Plugin.Host.EchoLog("'" + Path.GetFileName(filename) + "'を実行しました");
                        return true;
                    }
                    else
                    {
                        Process p = new Process();
                        p.StartInfo.FileName = filename;
                        p.StartInfo.CreateNoWindow = true;
                        // Shell execution is turned off because redirecting standard output
                        // requires it; the console window is hidden and its output goes to the
                        // host log.
                        p.StartInfo.UseShellExecute = false;
                        p.StartInfo.RedirectStandardInput = false;
                        p.StartInfo.RedirectStandardOutput = true;
                        p.Start();
                        Plugin.Host.EchoLog("'" + Path.GetFileName(filename) + "'を実行しました");
                        // Reading runs on a background task so this method returns at once. Each
                        // line is handed to the host's main thread for logging, and after exit the
                        // remaining output is logged in one piece.
                        Task.Run(() => {
                            while (!p.HasExited)
                            {
                                string line = p.StandardOutput.ReadLine();
                                Plugin.Host.RunMainThread(() =>
                                {
                                    Plugin.Host.EchoLog(line);
                                });
                            }
                            Plugin.Host.RunMainThread(() =>
                            {
                                Plugin.Host.EchoLog(p.StandardOutput.ReadToEnd());
                            });
                            p.Dispose();
                        
                        });

                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
        }

        private void CopyFiles(List<string> list, string toDir)
        {
            //ZalreRioランタイムのコピー
            string runtimePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ZalreRio.dll");
            // The runtime is looked for beside the plugin assembly and overwrites any existing
            // copy; if it is absent, it is skipped without a message.
            if (File.Exists(runtimePath))
            {
                File.Copy(runtimePath,
                    Path.Combine(toDir, "ZalreRio.dll"), true);
            }
            //依存関係にあるファイルの取得
            foreach (var tname in list)
            {
                string fileName = GetFileName(tname);


                // Names that don't exist as files are skipped without a message; relative names
                // are checked against the process's current directory. Existing files are copied
                // under their bare file name.
                if (File.Exists(fileName))
                {
                    File.Copy(fileName, Path.Combine(toDir, Path.GetFileName(fileName)), true);
                }
            }
        }
        /// <summary>
        /// A name already ending in .wsp or .dll is kept; otherwise .wsp is preferred over .dll, so
        /// "lib" with only lib.dll present gives lib.dll. If neither exists, lib.wsp is returned
        /// and CopyFiles skips it.
        /// </summary>
        private string GetFileName(string tname)
        {
            if (tname.EndsWith(".wsp") || tname.EndsWith(".dll"))
            {
                return tname;
            }
            else
            {
                if (File.Exists(tname + ".wsp"))
                {
                    return tname + ".wsp";
                }
                else if (File.Exists(tname + ".dll"))
                {
                    return tname + ".dll";
                }
                else
                {
                    return tname + ".wsp";
                }
            }
        }
    }
}
