/*
 * Runs each test on a fresh package file: Runner.CreatePackage writes the script, then Runner
 * reads it back, loads and runs it, or embeds it in an executable. Output captures console text.
 * The event test also puts a host function in the shared static ParserFunction.s_functions, and
 * the last test checks the messages from CodeClass.Dignostics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZalreRio;
using ZalreRio.CodeAnalysis;

public class RuntimeTests
{
    static string Temp(string name)
    {
        // Each call makes its own GUID folder, so tests never share or overwrite each other's
        // files.
        string dir = Path.Combine(Path.GetTempPath(), "zalrerio-tests", Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, name);
    }

    static string Output(Action action)
    {
        var old = Console.Out;
        var writer = new StringWriter();
        Console.SetOut(writer);
        // The finally block puts the old writer back even if the action throws, so a failing
        // script does not leave Console redirected for later tests.
        try { action(); } finally { Console.SetOut(old); }
        // Line endings become "\n", so the expected strings hold on any platform.
        return writer.ToString().Replace("\r\n", "\n");
    }

    const string Script = @"// 計算
function area(w, h) {
    s = w * h; /* 局所変数 */
    return s + 1 - 2 / 2;
}
s = ""外"";
print(""面積: "" + area(3, 4 + 1), "" "", s);
";

    [Fact]
    public void PackageReadsBackAndRuns()
    {
        string wsp = Temp("a.wsp");
        Runner.CreatePackage(Script, wsp, new PackageInfo { Name = "a" }, null, "", false, "");
        Assert.Equal(Script, Runner.ReadPackage(wsp).data);
        // area(3, 5) gives s = 15, then 15 + 1 - 2 / 2 = 15. The global s still prints "外", so the
        // s set inside the function did not replace it.
        Assert.Equal("面積: 15 外\n", Output(() => Runner.LoadPackage(wsp)));
    }

    [Fact]
    public void ImportedPackageFunctionsAreCallable()
    {
        string lib = Temp("lib.wsp");
        Runner.CreatePackage("function twice(x) { return x * 2; }", lib, null, null, "", false, "");
        string main = Temp("main.wsp");
        // The last four characters, ".wsp", are cut off, so the import names the package without
        // its extension.
        Runner.CreatePackage("import \"" + lib.Substring(0, lib.Length - 4) + "\"; print(twice(21));", main, null, null, "", false, "");
        Assert.Equal("42\n", Output(() => Runner.LoadPackage(main)));
    }

    [Fact]
    public void ScriptAddsAndRemovesOnEventObject()
    {
        var ev = new EventObject();
        var host = new FunctionBase { FunctionName = "testEvent" };
        // Every call returns the same ev. One add through each of two calls, then one remove,
        // should leave exactly one handler.
        host.Run += (s, e) => e.Return = new Variable(ev);
        ParserFunction.s_functions["testEvent"] = host;
        try
        {
            string wsp = Temp("e.wsp");
            Runner.CreatePackage("function h(x) { print(\"h\" + x); } testEvent().add(h); e = testEvent(); e.add(h); e.remove(h);", wsp, null, null, "", false, "");
            Runner.LoadPackage(wsp);
            var handler = Assert.Single(ev.Event);
            Assert.Equal("h1\n", Output(() => handler.DynamicInvoke(new object[] { new[] { new Variable(1.0) } })));
        }
        finally
        {
            // The registry is static, so removing the entry here keeps it from leaking into other
            // tests.
            ParserFunction.s_functions.Remove("testEvent");
        }
    }

    [Fact]
    public void EmbeddedPackageIsFoundInExe()
    {
        string wsp = Temp("p.wsp"), assembly = Temp("launcher.exe"), exe = Temp("out.exe");
        File.WriteAllBytes(assembly, new byte[] { 0x4D, 0x5A, 1, 2, 3 });
        Runner.CreatePackage("print(1);", wsp, null, null, "", false, "");
        Runner.CreateEmbeddedPackageFromPackage(exe, assembly, wsp);
        Assert.Equal("print(1);", Runner.ReadPackage(exe).data);
    }

    [Fact]
    public void ErrorsThrow()
    {
        string text = Temp("x.txt");
        File.WriteAllText(text, "not a package");
        Assert.ThrowsAny<Exception>(() => Runner.ReadPackage(text));

        string wsp = Temp("u.wsp");
        Runner.CreatePackage("print(1);\nnothing(2);", wsp, null, null, "", false, "");
        // The message has to name the unknown function from the second line.
        Assert.Contains("nothing", Assert.ThrowsAny<Exception>(() => Output(() => Runner.LoadPackage(wsp))).Message);
        Runner.CreatePackage("print(1;", wsp, null, null, "", false, "");
        Assert.Contains("構文エラー(1行8文字目)", Assert.ThrowsAny<Exception>(() => Runner.LoadPackage(wsp)).Message);
    }

    [Fact]
    public void DignosticsSkipsCommentsAndIndentation()
    {
        string script = "print(\"a\");\nfunction f(x) {\n    print(x);\n}\n// note f(\nprint(\"b\" \"c\");\n/* g( */ print(1;\n  foo(2); // \"x\nprint(3;";
        var problems = new CodeClass { Script = script }.Dignostics();
        Assert.Equal(new[] {
            "2:15 function fは標準では定義されていない関数です",
            "6:11 文字列は連結されていません",
            "7:17 )が必要です",
            "8:9 fooは標準では定義されていない関数です",
            "9:8 )が必要です" }, problems.ConvertAll(p => p.StackLine + ":" + p.StackCharCount + " " + p.Message));
    }
}
