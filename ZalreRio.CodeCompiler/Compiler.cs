/*
 * Builds a standalone executable by compiling a launcher template stored in the project resources,
 * not the given script, into a temporary assembly with the CodeDOM C# compiler. The options in
 * BuildOptions become csc switches, and two of them are written into the template source as
 * boolean literals. After a successful compile, the script, package info and resource files are
 * handed to Runner, which packages them in a second temporary file and then combines that with the
 * compiled launcher at the output path.
 */
using Microsoft.CSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.CodeDom.Compiler;
using ZalreRio.CodeCompiler.Properties;
namespace ZalreRio.CodeCompiler
{
    public static class Compiler
    {
        /// <summary>
        /// Returns true only when the launcher compiles and the package is merged. On a compiler
        /// error it deletes the temporary assembly and throws an Exception carrying the text of the
        /// first reported error.
        /// </summary>
        public static bool Compile(string script, string filepath, PackageInfo Info = null, List<string> ResourceFiles = null, BuildOptions buildOptions = null)
        {
            // The defaults are a console exe for AnyCPU, no error reporting, the non-debug
            // template, visual styles on and compatible text rendering off.
            if(buildOptions == null)
            {
                buildOptions = new BuildOptions();
            }
            string Manifest = buildOptions.Manifest;
            string Icon = buildOptions.Icon;
            Platform Platform = buildOptions.Platform;
            Target Target = buildOptions.Target;
            ErrorReport ErrorReport = buildOptions.ErrorReport;
            bool IsDebug = buildOptions.IsDebug;
            // GetTempFileName creates an empty file, and the compiler then writes the launcher
            // assembly over it.
            var TempAssemblyPath = Path.GetTempFileName();
            CSharpCodeProvider provider = new CSharpCodeProvider();
            ICodeCompiler icc = provider.CreateCompiler();
            CompilerParameters parameters = new CompilerParameters();
            parameters.GenerateExecutable = true;
            parameters.OutputAssembly = TempAssemblyPath;
            parameters.ReferencedAssemblies.Add("System.dll");
            parameters.ReferencedAssemblies.Add("System.ComponentModel.dll");
            parameters.ReferencedAssemblies.Add("System.Runtime.dll");
            parameters.ReferencedAssemblies.Add("System.Windows.Forms.dll");
            parameters.ReferencedAssemblies.Add("ZalreRio.dll");
            // With default options this appends "/target:exe -platform:anycpu -errorreport:none ".
            // The trailing space keeps the optional switches below apart.
            parameters.CompilerOptions = parameters.CompilerOptions + "/target:" + TargetAsString(Target) + " -platform:" + PlatformAsString(Platform) + " -errorreport:" + ErrorReportAsString(ErrorReport) + " ";
            // An empty Manifest or Icon leaves that switch out. The paths are quoted so that
            // folders containing spaces still reach csc as one argument.
            if(Manifest != "")
            {
                parameters.CompilerOptions = parameters.CompilerOptions + "-win32manifest:\"" + Manifest + "\" ";
            }
            if(Icon != "")
            {
                parameters.CompilerOptions = parameters.CompilerOptions + "-win32icon:\"" + Icon + "\"";
            }

            // ZalreRio.dll is referenced by the launcher, so it is copied beside the output when
            // the running assembly's folder has it and the target folder does not; an existing
            // copy is never overwritten.
            if (File.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ZalreRio.dll")) 
                && !File.Exists(Path.Combine(Path.GetDirectoryName(filepath), "ZalreRio.dll")))
            {
                File.Copy(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ZalreRio.dll"),
                    Path.Combine(Path.GetDirectoryName(filepath), "ZalreRio.dll"));
            }

            string code = Resources.Program_cs;
            if(IsDebug)
            {
                code = Resources.DebugProgram_cs;
            }
            code = code.Replace("/*EVS*/",buildOptions.EnableVisualStyles.ToString().ToLower());
            code = code.Replace("/*CTD*/", buildOptions.CompatibleTextRenderingDefault.ToString().ToLower());

            // Only the template is compiled here; the script reaches the output solely through the
            // package step below.
            CompilerResults results = icc.CompileAssemblyFromSource(parameters, code);
            if(results.Errors.Count > 0)
            {
                foreach (CompilerError CompErr in results.Errors)
                {
                    File.Delete(TempAssemblyPath);
                    throw new Exception(CompErr.ErrorText);
                }
                return false;
            }
            else
            {
                // The package is built in its own temporary file so that it can be combined with
                // the launcher at filepath.
                string tmpPackagePath = Path.GetTempFileName();
                Runner.CreatePackage(script, tmpPackagePath, Info, ResourceFiles, filepath, false, "");
                /* Merge the temp files into 1 file. */
                Runner.CreateEmbeddedPackageFromPackage(filepath, TempAssemblyPath, tmpPackagePath);
                // Both temporary files are removed after the merge, leaving the output file at
                // filepath.
                File.Delete(TempAssemblyPath);
                File.Delete(tmpPackagePath);
                return true;
            }
        }
        /// <summary>
        /// Converts the enum to the spelling that csc's -platform switch accepts; any value not
        /// listed falls back to anycpu.
        /// </summary>
        private static string PlatformAsString(Platform pf)
        {
            switch (pf)
            {
                case Platform.AnyCPU: return "anycpu";
                case Platform.AnyCPU32bitPreferred: return "anycpu32bitpreferred";
                case Platform.ARM: return "ARM";
                case Platform.ARM64: return "ARM64";
                case Platform.Itanium: return "Itanium";
                case Platform.x64: return "x64";
                case Platform.x86: return "x86";
                default: return "anycpu";
            }
        }
        /// <summary>
        /// Console maps to exe and WinEXE to winexe; any other value also yields exe.
        /// </summary>
        private static string TargetAsString(Target tg)
        {
            switch (tg)
            {
                case Target.WinEXE: return "winexe";
                case Target.Console: return "exe";
            }
            return "exe";
        }
        /// <summary>
        /// Converts the enum to an -errorreport value; values not listed fall back to none.
        /// </summary>
        private static string ErrorReportAsString(ErrorReport er)
        {
            switch (er)
            {
                case ErrorReport.None: return "none";
                case ErrorReport.Prompt: return "prompt";
                case ErrorReport.Queue: return "queue";
                case ErrorReport.Send: return "Send";
                default: return "none";
            }
        }
        /// <summary>
        /// Lowercases the name, strips spaces, and then tests substrings in a fixed order: any,
        /// arm, x, itanium. For example, "Any CPU 32" contains "any" and "32", so it gives
        /// AnyCPU32bitPreferred. "ARM64" matches arm before the x test, and "x86" gives x86 because
        /// it lacks "64". A null str throws from ToLower.
        /// </summary>
        public static Platform PlatformNameToPlatform(string str,Platform defaultplatform = Platform.AnyCPU)
        {
            string source = str.ToLower().Replace(" ", "");
            if (source.Contains("any"))
            {
                if(source.Contains("32") || source.Contains("86"))
                {
                    return Platform.AnyCPU32bitPreferred;
                }
                else
                {
                    return Platform.AnyCPU;
                }
            }
            else if (source.Contains("arm"))
            {
                if (source.Contains("64"))
                {
                    return Platform.ARM64;
                }
                else
                {
                    return Platform.ARM;
                }
            }
            else if (source.Contains("x"))
            {
                if (source.Contains("64"))
                {
                    return Platform.x64;
                }
                else
                {
                    return Platform.x86;
                }
            }
            else if (source.Contains("itanium"))
            {
                return Platform.Itanium;
            }
            else
            {
                return defaultplatform;
            }
        }
    }

    /// <summary>
    /// Options for executable generator
    /// </summary>
    public class BuildOptions
    {
        /// <summary>
        /// Manifest and Icon hold file paths; the empty string means the switch is omitted.
        /// </summary>
        public string Manifest = "";
        public string Icon = "";
        public Platform Platform = Platform.AnyCPU;
        public Target Target = Target.Console;
        public ErrorReport ErrorReport = ErrorReport.None;
        public bool IsDebug = false;
        /// <summary>
        /// These two values are written into the template as literals, not passed as compiler
        /// switches.
        /// </summary>
        public bool CompatibleTextRenderingDefault = false;
        public bool EnableVisualStyles = true;
    }
    /// <summary>
    /// Platform for compiler
    /// </summary>
    public enum Platform
    {
        AnyCPU,
        AnyCPU32bitPreferred,
        ARM,
        ARM64,
        x64,
        x86,
        Itanium
    }
    /// <summary>
    /// Target for compiler
    /// </summary>
    public enum Target
    {
        WinEXE,
        Console
    }
    /// <summary>
    /// Error report for compiler
    /// </summary>
    public enum ErrorReport
    {
        None,
        Prompt,
        Queue,
        Send
    }
}
