/*
 * Checks a script's text for likely mistakes and returns them as a list of ScriptProbrem entries.
 * Dignostics reads the script line by line and character by character, tracking brace and
 * parenthesis balance, whether it is inside a string or a block comment, and the text seen since
 * the last '{', '}' or ';'. At each of those three characters, SplitOnArg cuts that pending text
 * at its first '(' to get a name, which is checked against ParserFunction.s_functions and paired
 * with the parenthesis balance. Unbalanced braces are reported once, after the whole script has
 * been read.
 */
using System.Collections.Generic;
using System.IO;

namespace ZalreRio.CodeAnalysis
{
    public class CodeClass
    {
        /// <summary>
        /// スクリプトコード
        /// </summary>
        public string Script { get; set; }
        /// <summary>
        /// 文字をセパレート
        /// </summary>
        private string SplitOnArg(string str)
        {
            // Collects characters until the first '(' and returns them, so "print(a)" gives
            // "print"; text with no '(' gives "", which Dignostics treats as nothing to check.
            string returnText = "";
            foreach (var item in str)
            {
                if (item == '(')
                {
                    return returnText;
                }
                else
                {
                    returnText += item;
                }
            }
            return "";
        }
        /// <summary>
        /// スクリプトを解析して結果を返す
        /// </summary>
        public List<ScriptProbrem> Dignostics()
        {
            // A null or empty script yields null rather than an empty list, so callers must test
            // for null.
            if(string.IsNullOrEmpty(Script))
            {
                return null;
            }

            List<ScriptProbrem> ScriptProbrems = new List<ScriptProbrem>();

            StringReader reader = new StringReader(Script);
            char LastChar = ' ';

            // Net count of '{' minus '}' over the whole script; it can go negative and is only
            // checked after the last line.
            long BraceCount = 0;
            bool InString = false;

            // Net count of '(' minus ')' since the last reset; it is reset only after a non-empty
            // name was checked.
            long ParenCount = 0;
            long ColumnCount = 0;
            // Line and column are 1-based; a column is the position of the current character in
            // its line.
            long LineCount = 0;
            bool MultiLineComment = false;
            // Text gathered since the last '{', '}' or ';' outside strings and comments, joined
            // across lines with no separator.
            string Stopper = "";

            while (reader.Peek() > -1)
            {
                // ReadLine strips line endings, so newlines never reach the character checks
                // below.
                string line = reader.ReadLine();
                LineCount++;
                ColumnCount = 0;
                foreach (char item in line)
                {
                    ColumnCount++;
                    // Each '"' flips InString. The opening quote is not added to the pending text,
                    // but the closing one is.
                    if (item == '"')
                    {
                        // Two string literals in a row, such as "a" "b", are reported: after the
                        // first closes, LastChar is '"' because spaces are not stored, and the
                        // next quote opens a string.
                        if (!InString && LastChar == '"')
                        {
                            ScriptProbrem scriptProbrem = new ScriptProbrem();
                            scriptProbrem.Message = "文字列は連結されていません";
                            scriptProbrem.StackCharCount = ColumnCount;
                            scriptProbrem.StackLine = LineCount;
                            ScriptProbrems.Add(scriptProbrem);
                        }

                        if (InString)
                        {
                            InString = false;
                        }
                        else
                        {
                            InString = true;
                        }
                    }
                    // Inside a string every character, braces and ';' included, is skipped.
                    if (!InString)
                    {
                        if (!MultiLineComment)
                        {
                            // '{', '}' and ';' end a statement and are never added to the pending
                            // text.
                            bool SettingStopper = false;
                            switch (item)
                            {
                                case '{':
                                    BraceCount++;
                                    SettingStopper = true;
                                    break;
                                case '}':
                                    SettingStopper = true;
                                    BraceCount--;
                                    break;
                                case ';':
                                    SettingStopper = true;
                                    break;
                                case '(':
                                    ParenCount++;
                                    Stopper += item;
                                    break;
                                case ')':
                                    ParenCount--;
                                    Stopper += item;
                                    break;
                                default:
                                    Stopper += item;
                                    break;
                            }

                            if (SettingStopper)
                            {
                                // For "print(x);" the pending text is "print(x)", giving the name
                                // "print" with ParenCount at 0, so only the function lookup can
                                // report.
                                string name = SplitOnArg(Stopper).Trim();

                                if (name != "")
                                {
                                    // For "print(x;" ParenCount is 1 here, so a missing ')' is
                                    // reported at the ';' column.
                                    if (ParenCount >= 1)
                                    {
                                        ScriptProbrem scriptProbrem = new ScriptProbrem();
                                        scriptProbrem.StackCharCount = ColumnCount;
                                        scriptProbrem.StackLine = LineCount;
                                        scriptProbrem.Message = ")が必要です";
                                        ScriptProbrems.Add(scriptProbrem);
                                    }
                                    if (ParenCount <= -1)
                                    {
                                        ScriptProbrem scriptProbrem = new ScriptProbrem();
                                        scriptProbrem.StackCharCount = ColumnCount;
                                        scriptProbrem.StackLine = LineCount;
                                        scriptProbrem.Message = " ( が必要です";
                                        ScriptProbrems.Add(scriptProbrem);
                                    }
                                    ParenCount = 0;

                                    // Names not found as keys of ParserFunction.s_functions are
                                    // reported; the name has no white space around it.
                                    if (ParserFunction.s_functions.ContainsKey(name))
                                    {
                                    }
                                    else
                                    {
                                        ScriptProbrem scriptProbrem = new ScriptProbrem();
                                        scriptProbrem.StackCharCount = ColumnCount;
                                        scriptProbrem.StackLine = LineCount;
                                        scriptProbrem.Message = $"{name}は標準では定義されていない関数です";
                                        ScriptProbrems.Add(scriptProbrem);
                                    }
                                }
                                // The pending text is cleared at every '{', '}' or ';', whether or
                                // not a name was found.
                                Stopper = "";
                            }

                            if (item == '/' && LastChar == '/')
                            {
                                // The rest of the line is a comment: both slashes leave the
                                // pending text, the line is not scanned further, and no previous
                                // character is kept.
                                Stopper = Stopper.Remove(Stopper.LastIndexOf('/', Stopper.Length - 2));
                                LastChar = ' ';
                                break;
                            }
                            if (item == '*' && LastChar == '/')
                            {
                                // The switch has already added both '/' and '*', and removing from
                                // the last '/' drops both.
                                Stopper = Stopper.Remove(Stopper.LastIndexOf('/'));
                                MultiLineComment = true;
                            }
                        }
                        else
                        {
                            // Inside a block comment only a '*' followed by '/' matters; LastChar
                            // keeps updating so the pair can span spaces.
                            if (item == '/' && LastChar == '*')
                            {
                                MultiLineComment = false;
                            }
                        }
                    }

                    // Spaces never become LastChar, so "/ /" also starts a line comment, while
                    // tabs do become LastChar.
                    if (item != ' ')
                    {
                        LastChar = item;
                    }


                }
            }
            // Brace problems carry no position: StackLine and StackCharCount keep their default of
            // 0.
            if (BraceCount > 0)
            {
                ScriptProbrem scriptProbrem = new ScriptProbrem();
                scriptProbrem.Message = "}が必要です";
                ScriptProbrems.Add(scriptProbrem);
            }

            if (BraceCount < 0)
            {
                ScriptProbrem scriptProbrem = new ScriptProbrem();
                scriptProbrem.Message = "{は不要です";
                ScriptProbrems.Add(scriptProbrem);
            }
            return ScriptProbrems;
        }
    }
}
