/*
 * Creates, reads and runs script packages. A package is a zip archive whose "script" entry holds
 * the UTF-8 script, with an optional "name" entry and files under "resources/".
 * CreateEmbeddedPackageFromPackage appends a package to an executable, followed by its 8-byte
 * length and the 8-byte mark. ReadPackage recognises that trailer and opens only the zip part, so
 * the same call reads plain .wsp files and built executables. LoadPackage runs the script in a
 * fresh Interpreter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace ZalreRio
{
    /// <summary>
    /// パッケージ（.wsp、zip形式）の作成、読み込み、実行
    /// </summary>
    public static class Runner
    {
        /// <summary>
        /// 実行ファイルに埋め込まれたパッケージの末尾に付く印。その前の8バイトがパッケージの長さです
        /// </summary>
        private const string EmbeddedMark = "ZalreRio";

        /// <summary>
        /// スクリプト、パッケージ名、リソースファイルをパッケージにします
        /// </summary>
        public static void CreatePackage(string script, string filename, PackageInfo info, List<string> resourceFiles, string target, bool option, string optionText)
        {
            // File.Create replaces an existing file. Disposing the archive writes the zip
            // directory and closes the file stream.
            using (var zip = new ZipArchive(File.Create(filename), ZipArchiveMode.Create))
            {
                WriteEntry(zip, "script", Encoding.UTF8.GetBytes(script));
                if (info != null)
                {
                    // The name entry exists only when info is passed; a null Name is stored as
                    // empty text.
                    WriteEntry(zip, "name", Encoding.UTF8.GetBytes(info.Name ?? ""));
                }
                foreach (var file in resourceFiles ?? new List<string>())
                {
                    // Resources are stored by file name alone, so their folders are dropped.
                    WriteEntry(zip, "resources/" + Path.GetFileName(file), File.ReadAllBytes(file));
                }
            }
        }

        private static void WriteEntry(ZipArchive zip, string name, byte[] data)
        {
            using (var stream = zip.CreateEntry(name).Open())
            {
                stream.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// パッケージ、またはパッケージを埋め込んだ実行ファイルを読み込みます
        /// </summary>
        public static Package ReadPackage(string filename)
        {
            byte[] bytes = File.ReadAllBytes(filename);
            int start = 0;
            int length = bytes.Length;
            // Example: a 1000-byte assembly plus a 300-byte package makes a 1316-byte file, so
            // length is 300 and start is 1316 - 16 - 300 = 1000.
            if (length >= 16 && Encoding.ASCII.GetString(bytes, length - 8, 8) == EmbeddedMark)
            {
                // Read in BitConverter's byte order, the same order used when writing it. A length
                // larger than the file makes start negative, and the MemoryStream constructor then
                // throws.
                length = (int)BitConverter.ToInt64(bytes, bytes.Length - 16);
                start = bytes.Length - 16 - length;
            }
            using (var zip = new ZipArchive(new MemoryStream(bytes, start, length), ZipArchiveMode.Read))
            {
                // A readable zip without a script entry is rejected here. Data that is not a zip
                // at all makes the ZipArchive constructor throw first.
                var entry = zip.GetEntry("script");
                if (entry == null)
                {
                    throw new InvalidDataException("ZalreRioパッケージではありません");
                }
                using (var reader = new StreamReader(entry.Open(), Encoding.UTF8))
                {
                    return new Package { data = reader.ReadToEnd() };
                }
            }
        }

        /// <summary>
        /// パッケージを読み込んで実行します
        /// </summary>
        public static void LoadPackage(string filename)
        {
            // Each load gets a new Interpreter, so globals and script functions never carry over
            // between packages; the built-ins in ParserFunction.s_functions are static and shared.
            new Interpreter().Run(ReadPackage(filename).data);
        }

        /// <summary>
        /// アセンブリの後ろにパッケージを付けた実行ファイルを作ります
        /// </summary>
        public static void CreateEmbeddedPackageFromPackage(string filename, string assemblyPath, string packagePath)
        {
            byte[] assembly = File.ReadAllBytes(assemblyPath);
            byte[] package = File.ReadAllBytes(packagePath);
            using (var output = File.Create(filename))
            {
                // Writes, in this order, the assembly bytes, the package bytes, the package length
                // as 8 bytes and the 8 ASCII bytes of EmbeddedMark, which is the order ReadPackage
                // expects.
                output.Write(assembly, 0, assembly.Length);
                output.Write(package, 0, package.Length);
                output.Write(BitConverter.GetBytes((long)package.Length), 0, 8);
                output.Write(Encoding.ASCII.GetBytes(EmbeddedMark), 0, 8);
            }
        }
    }
}
