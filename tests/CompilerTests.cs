/*
 * xUnit tests for Compiler. Build compiles a script into app.exe inside a fresh temporary folder.
 * Run starts it, directly on Windows and through mono elsewhere, and returns its standard output
 * with line ends turned into '\n'. The tests check script output, reading the script back from the
 * executable, the PE subsystem for each target, the debug launcher's exception output, failure on
 * a bad icon, and platform name parsing.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;
using ZalreRio.CodeCompiler;

public class CompilerTests
{
    static string Build(string script, BuildOptions options)
    {
        string dir = Path.Combine(Path.GetTempPath(), "zalrerio-tests", Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        string exe = Path.Combine(dir, "app.exe");
        options.EnableVisualStyles = false; // WinForms needs a display for visual styles
        Assert.True(Compiler.Compile(script, exe, null, null, options));
        return exe;
    }

    static string Run(string exe)
    {
        bool windows = Environment.OSVersion.Platform == PlatformID.Win32NT;
        // UseShellExecute must be false for output redirection. The working directory is the exe's
        // own folder.
        var p = Process.Start(new ProcessStartInfo(windows ? exe : "mono", windows ? "" : "\"" + exe + "\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            WorkingDirectory = Path.GetDirectoryName(exe)
        });
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return output.Replace("\r\n", "\n");
    }

    static int Subsystem(string exe)
    {
        byte[] bytes = File.ReadAllBytes(exe);
        // Offset 0x3C holds where the PE signature starts. Subsystem lies 92 bytes past it: a
        // 4-byte signature, a 20-byte file header, then 68 bytes into the optional header. A value
        // of 3 means console and 2 means Windows GUI.
        return BitConverter.ToUInt16(bytes, BitConverter.ToInt32(bytes, 0x3C) + 92);
    }

    [Fact]
    public void CompiledExeRunsItsScript()
    {
        // add(2, 3) returns the number 5, and + with a string operand concatenates through
        // Variable.ToString, so print writes 合計: 5 and a newline.
        string script = "function add(a, b) { return a + b; } print(\"合計: \" + add(2, 3));";
        string exe = Build(script, new BuildOptions());
        Assert.Equal("合計: 5\n", Run(exe));
        Assert.Equal(script, ZalreRio.Runner.ReadPackage(exe).data); // PackSpy opens a compiled exe
        Assert.Equal(3, Subsystem(exe));
        Assert.Equal(2, Subsystem(Build("print(1);", new BuildOptions { Target = Target.WinEXE })));
    }

    [Fact]
    public void DebugTemplateWritesScriptException()
    {
        // print(1) runs first and writes 1. missing() then throws in Interpreter.Call, and the
        // debug launcher writes the exception text with its stack trace.
        string output = Run(Build("print(1);\nmissing();", new BuildOptions { IsDebug = true }));
        Assert.StartsWith("1\n", output);
        Assert.Contains("missingは定義されていない関数です", output);
        Assert.Contains("at ZalreRio.", output);
    }

    [Fact]
    public void CompileErrorThrows()
    {
        // Passes whether Compile throws or returns false, because Assert.True in Build also throws
        // on false.
        Assert.ThrowsAny<Exception>(() => Build("print(1);", new BuildOptions { Icon = "/nonexistent/app.ico" }));
    }

    [Fact]
    public void PlatformNames()
    {
        // Names match regardless of case and spacing. Blank text gives AnyCPU, or the second
        // argument when one is given.
        Assert.Equal(Platform.AnyCPU, Compiler.PlatformNameToPlatform("AnyCPU"));
        Assert.Equal(Platform.AnyCPU32bitPreferred, Compiler.PlatformNameToPlatform("any cpu 32"));
        Assert.Equal(Platform.x86, Compiler.PlatformNameToPlatform("x86"));
        Assert.Equal(Platform.x64, Compiler.PlatformNameToPlatform("x64"));
        Assert.Equal(Platform.ARM, Compiler.PlatformNameToPlatform("ARM"));
        Assert.Equal(Platform.ARM64, Compiler.PlatformNameToPlatform("arm64"));
        Assert.Equal(Platform.Itanium, Compiler.PlatformNameToPlatform("itanium"));
        Assert.Equal(Platform.AnyCPU, Compiler.PlatformNameToPlatform(" "));
        Assert.Equal(Platform.x64, Compiler.PlatformNameToPlatform("", Platform.x64));
    }
}
