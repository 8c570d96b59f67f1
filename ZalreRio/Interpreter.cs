/*
 * Runs script text in two stages: Tokenize turns it into tokens that carry line and column, and it
 * ends the list with a token whose Text is null. Statement and the expression methods then walk
 * that list by recursive descent, each calling the next tighter level: Expression for + and -,
 * Term for * and /, Member for .name(...), and Primary for literals, names and calls. A Scope
 * carries the token list, the read position, the variables and the return flag, and top-level code
 * uses Globals as its variables. A function definition only records where its body starts, and
 * ScriptFunction later runs that body with a new Scope over the same tokens.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ZalreRio
{
    /// <summary>
    /// スクリプトの字句
    /// </summary>
    class Token
    {
        /// <summary>
        /// Names, including the keywords function, return and import, set IsName. Literals set
        /// IsString or IsNumber, and one-character symbols set none of the three.
        /// </summary>
        public bool IsName;
        public bool IsString;
        public bool IsNumber;
        public string Text;
        public int Line;
        public int Column;
    }

    /// <summary>
    /// 実行中の位置と変数
    /// </summary>
    class Scope
    {
        public List<Token> Tokens;
        public int Position;
        public Dictionary<string, Variable> Locals;
        public bool Returned;
        public Variable ReturnValue;

        /// <summary>
        /// There is no bounds check here. Next never moves past the final Text-null token, so
        /// Position stays inside the list.
        /// </summary>
        public Token Peek { get { return Tokens[Position]; } }

        /// <summary>
        /// 次の字句が記号またはキーワードtextかどうか
        /// </summary>
        public bool PeekIs(string text)
        {
            // String literals are excluded, so a literal "}" or ";" is never taken for the symbol.
            return !Peek.IsString && Peek.Text == text;
        }
    }

    /// <summary>
    /// スクリプトで定義された関数
    /// </summary>
    class ScriptFunction : ParserFunction
    {
        private Interpreter Owner;
        private List<Token> Tokens;
        private List<string> Parameters;
        /// <summary>
        /// The index of the first token after the body's opening brace in Tokens, which is the
        /// whole token list of the script that defined the function.
        /// </summary>
        private int BodyStart;

        /// <summary>
        /// この関数を呼び出すデリゲート（関数名を値として使うときの中身）
        /// </summary>
        public readonly Func<Variable[], Variable> Delegate;

        public ScriptFunction(Interpreter owner, List<Token> tokens, List<string> parameters, int bodyStart)
        {
            Owner = owner;
            Tokens = tokens;
            Parameters = parameters;
            BodyStart = bodyStart;
            // Lets the function travel as a value (see Primary) and be called from host code with
            // an array of arguments.
            Delegate = args => Evaluate(args.ToList());
        }

        internal override Variable Evaluate(List<Variable> args)
        {
            // Each call gets fresh locals. Names not found there fall back to Globals in Primary,
            // but an assignment in the body writes only to these locals.
            var scope = new Scope { Tokens = Tokens, Position = BodyStart, Locals = new Dictionary<string, Variable>() };
            for (int i = 0; i < Parameters.Count; i++)
            {
                // Missing arguments become null values and extra ones are ignored: f(a, b) called
                // as f(2) sets b to null, so using b in arithmetic then fails in Number.
                scope.Locals[Parameters[i]] = i < args.Count ? args[i] : new Variable(null);
            }
            // Braces inside a body only come from nested function definitions, which Statement
            // skips whole, so the first '}' seen here closes this body.
            while (!scope.Returned && !scope.PeekIs("}"))
            {
                Owner.Statement(scope);
            }
            return scope.ReturnValue ?? new Variable(null);
        }
    }

    /// <summary>
    /// ZalreRioスクリプトを実行します
    /// </summary>
    class Interpreter
    {
        /// <summary>
        /// Run's top-level Scope uses this dictionary as its Locals, so top-level assignments
        /// become globals. Imported .wsp scripts run on the same interpreter and share them.
        /// </summary>
        private Dictionary<string, Variable> Globals = new Dictionary<string, Variable>();
        /// <summary>
        /// Holds script functions and functions imported from DLLs, keyed by name. A later
        /// definition or import under the same name replaces the earlier one.
        /// </summary>
        private Dictionary<string, ParserFunction> Functions = new Dictionary<string, ParserFunction>();

        public void Run(string script)
        {
            var scope = new Scope { Tokens = Tokenize(script), Locals = Globals };
            // Stops at the end token or after a top-level return. A return in an imported script
            // ends only that script's Run, since Import starts a new Scope.
            while (!scope.Returned && scope.Peek.Text != null)
            {
                Statement(scope);
            }
        }

        private static List<Token> Tokenize(string script)
        {
            var tokens = new List<Token>();
            // Line and column are 1-based. lineStart is the index just after the last newline, so
            // Column is i - lineStart + 1.
            int line = 1, lineStart = 0, i = 0;
            while (i < script.Length)
            {
                char c = script[i];
                int start = i;
                // Created before the character is consumed, so the token and any error report
                // where it starts.
                var token = new Token { Line = line, Column = i - lineStart + 1 };
                // '\r' falls to the whitespace branch, so a CRLF line end is counted once, at the
                // '\n'.
                if (c == '\n')
                {
                    line++;
                    lineStart = ++i;
                    continue;
                }
                else if (char.IsWhiteSpace(c))
                {
                    i++;
                    continue;
                }
                else if (c == '/' && i + 1 < script.Length && script[i + 1] == '/')
                {
                    while (i < script.Length && script[i] != '\n') i++;
                    // The '\n' is left for the next pass, so the newline branch still counts the
                    // line.
                    continue;
                }
                else if (c == '/' && i + 1 < script.Length && script[i + 1] == '*')
                {
                    int end = script.IndexOf("*/", i + 2);
                    if (end < 0) throw SyntaxError(token, "コメントが閉じられていません");
                    for (; i < end + 2; i++)
                    {
                        if (script[i] == '\n') { line++; lineStart = i + 1; }
                    }
                    continue;
                }
                else if (c == '"')
                {
                    // Strings have no escapes and end at the next quote. A newline before that
                    // quote is an error, even if a later line has one. Text keeps only what lies
                    // between the quotes.
                    int end = script.IndexOf('"', i + 1);
                    if (end < 0 || script.IndexOf('\n', i + 1, end - i - 1) >= 0) throw SyntaxError(token, "文字列が閉じられていません");
                    token.IsString = true;
                    token.Text = script.Substring(i + 1, end - i - 1);
                    i = end + 1;
                }
                else if (char.IsDigit(c))
                {
                    while (i < script.Length && (char.IsDigit(script[i]) || script[i] == '.')) i++;
                    // Digits and dots are taken greedily, so 1.2.3 becomes one token that Primary
                    // later rejects. .5 starts with a symbol and is not a number.
                    token.IsNumber = true;
                    token.Text = script.Substring(start, i - start);
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < script.Length && (char.IsLetterOrDigit(script[i]) || script[i] == '_')) i++;
                    // char.IsLetter also accepts non-Latin letters, so Japanese names are valid.
                    // Keywords are told apart in Statement, not here.
                    token.IsName = true;
                    token.Text = script.Substring(start, i - start);
                }
                else if ("(){};,.=+-*/".IndexOf(c) >= 0)
                {
                    token.Text = c.ToString();
                    i++;
                }
                else
                {
                    // Any other character, such as '<' or '!', stops tokenizing with a syntax
                    // error.
                    throw SyntaxError(token, $"'{c}'は使用できない文字です");
                }
                tokens.Add(token);
            }
            // This end token's null Text stops every parsing loop, and its position is used for
            // errors at the end of input.
            tokens.Add(new Token { Line = line, Column = i - lineStart + 1 });
            return tokens;
        }

        /// <summary>
        /// Only builds the exception, with the token's line and column in the message; callers
        /// throw it.
        /// </summary>
        private static Exception SyntaxError(Token token, string message)
        {
            return new Exception($"構文エラー({token.Line}行{token.Column}文字目): {message}");
        }

        private static Token Next(Scope scope)
        {
            var token = scope.Peek;
            // Never moves past the end token, so repeated reads at the end keep returning it and
            // errors point there.
            if (token.Text != null) scope.Position++;
            return token;
        }

        /// <summary>
        /// A string literal with the same text does not satisfy the expected symbol.
        /// </summary>
        private static void Expect(Scope scope, string text)
        {
            var token = Next(scope);
            if (token.IsString || token.Text != text)
            {
                throw SyntaxError(token, $"{text}が必要です");
            }
        }

        private static string ExpectName(Scope scope)
        {
            var token = Next(scope);
            if (!token.IsName) throw SyntaxError(token, "名前が必要です");
            return token.Text;
        }

        /// <summary>
        /// Runs one statement: a function definition, which takes no trailing ';', or a return,
        /// import, assignment or expression, each of which must end in ';'.
        /// </summary>
        internal void Statement(Scope scope)
        {
            var token = scope.Peek;
            var tokens = scope.Tokens;
            if (token.IsName && token.Text == "function")
            {
                scope.Position++;
                string name = ExpectName(scope);
                var parameters = new List<string>();
                Expect(scope, "(");
                // Reads comma-separated names up to ')'. If the input ends first, ExpectName fails
                // on the end token.
                while (!scope.PeekIs(")"))
                {
                    if (parameters.Count > 0) Expect(scope, ",");
                    parameters.Add(ExpectName(scope));
                }
                scope.Position++;
                Expect(scope, "{");
                int bodyStart = scope.Position;
                // Skips the body without running it by counting braces outside strings. The
                // increment also runs after the matching '}', so Position ends just past it. For
                // function f() { function g() { } } depth goes 1, 2, 1, 0.
                for (int depth = 1; depth > 0; scope.Position++)
                {
                    var t = scope.Peek;
                    if (t.Text == null) throw SyntaxError(t, "}が必要です");
                    if (!t.IsString && t.Text == "{") depth++;
                    if (!t.IsString && t.Text == "}") depth--;
                }
                // The function is registered only when this statement runs, so a call placed
                // earlier in the script fails. A definition inside a body is registered
                // interpreter-wide each time that body runs.
                Functions[name] = new ScriptFunction(this, tokens, parameters, bodyStart);
                return;
            }
            if (token.IsName && token.Text == "return")
            {
                scope.Position++;
                // return; gives null. Returned stops the loops in Run and ScriptFunction.Evaluate
                // once this statement's ';' has been read.
                scope.ReturnValue = scope.PeekIs(";") ? new Variable(null) : Expression(scope);
                scope.Returned = true;
            }
            else if (token.IsName && token.Text == "import")
            {
                scope.Position++;
                var name = Next(scope);
                // Only a string literal names the file, as in import "lib";.
                if (!name.IsString) throw SyntaxError(name, "ファイル名の文字列が必要です");
                Import(name.Text);
            }
            else if (token.IsName && tokens[scope.Position + 1].Text == "=" && !tokens[scope.Position + 1].IsString)
            {
                scope.Position += 2;
                // Writes to the current scope's Locals: Globals at top level, and the call's own
                // locals inside a function body.
                scope.Locals[token.Text] = Expression(scope);
            }
            else
            {
                Expression(scope);
            }
            Expect(scope, ";");
        }

        /// <summary>
        /// .wspはこのインタプリタで実行し、.dllはFunctionBaseの派生クラスを関数として登録します
        /// </summary>
        private void Import(string name)
        {
            string filename = name;
            // A name without .wsp or .dll picks .wsp when that file exists or when neither exists,
            // and picks .dll only when just the DLL exists. With both lib.wsp and lib.dll present,
            // import "lib" loads lib.wsp. Paths are resolved against the current directory.
            if (!name.EndsWith(".wsp") && !name.EndsWith(".dll"))
            {
                filename = File.Exists(name + ".wsp") || !File.Exists(name + ".dll") ? name + ".wsp" : name + ".dll";
            }
            if (filename.EndsWith(".dll"))
            {
                foreach (var type in Assembly.LoadFrom(Path.GetFullPath(filename)).GetExportedTypes())
                {
                    // Creates only public, non-abstract FunctionBase subclasses that have a
                    // parameterless constructor. Each one replaces any function with the same
                    // FunctionName.
                    if (type.IsSubclassOf(typeof(FunctionBase)) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
                    {
                        var func = (FunctionBase)Activator.CreateInstance(type);
                        Functions[func.FunctionName] = func;
                    }
                }
            }
            else
            {
                // A .wsp is a zip package, not plain text. Its script runs on this interpreter and
                // shares Globals and Functions with the importer.
                Run(Runner.ReadPackage(filename).data);
            }
        }

        private Variable Expression(Scope scope)
        {
            var left = Term(scope);
            // Evaluates left to right, with Term binding tighter: 2 + 3 * 4 gives 14, and 10 - 2 -
            // 3 gives 5.
            while (scope.PeekIs("+") || scope.PeekIs("-"))
            {
                var op = Next(scope);
                var right = Term(scope);
                // '+' concatenates through Variable.ToString when either side is a string: "n=" +
                // 1.5 gives "n=1.5", and a null side adds nothing. Every other case needs two
                // numbers.
                if (op.Text == "+" && (left.Object is string || right.Object is string))
                {
                    left = new Variable(left.ToString() + right.ToString());
                }
                else
                {
                    left = new Variable(op.Text == "+" ? Number(left, op) + Number(right, op) : Number(left, op) - Number(right, op));
                }
            }
            return left;
        }

        private Variable Term(Scope scope)
        {
            var left = Member(scope);
            while (scope.PeekIs("*") || scope.PeekIs("/"))
            {
                var op = Next(scope);
                var right = Member(scope);
                // Division by zero raises no error; it follows double arithmetic and gives
                // infinity or NaN.
                left = new Variable(op.Text == "*" ? Number(left, op) * Number(right, op) : Number(left, op) / Number(right, op));
            }
            return left;
        }

        private static double Number(Variable value, Token op)
        {
            // Null, string and function values are rejected, with the operator's position in the
            // message.
            if (!(value.Object is double)) throw new Exception($"'{op.Text}'は数値にしか使えません({op.Line}行{op.Column}文字目)");
            return (double)value.Object;
        }

        private Variable Member(Scope scope)
        {
            var value = Primary(scope);
            // Only an EventObject has members, and each member use must be a call. ev.add(f)
            // evaluates to that function's result, which may be followed by another member call.
            while (scope.PeekIs("."))
            {
                scope.Position++;
                var token = scope.Peek;
                string name = ExpectName(scope);
                var target = value.Object as EventObject;
                FunctionBase func = null;
                if (target == null || !target.Functions.TryGetValue(name, out func))
                {
                    throw new Exception($"{name}は定義されていないメンバーです({token.Line}行{token.Column}文字目)");
                }
                value = func.Evaluate(Arguments(scope));
            }
            return value;
        }

        private List<Variable> Arguments(Scope scope)
        {
            var args = new List<Variable>();
            Expect(scope, "(");
            while (!scope.PeekIs(")"))
            {
                // A comma is required only between arguments, so f(,1) fails in Primary on the
                // ','.
                if (args.Count > 0) Expect(scope, ",");
                args.Add(Expression(scope));
            }
            scope.Position++;
            return args;
        }

        private Variable Primary(Scope scope)
        {
            // There is no unary minus: -1 reaches here as the symbol '-' and is rejected below, so
            // write 0 - 1.
            var token = Next(scope);
            if (token.IsString)
            {
                return new Variable(token.Text);
            }
            if (token.IsNumber)
            {
                double number;
                // The invariant culture makes '.' the decimal point under any locale; 1.2.3 fails
                // here.
                if (!double.TryParse(token.Text, NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
                {
                    throw SyntaxError(token, $"{token.Text}は数値ではありません");
                }
                return new Variable(number);
            }
            if (!token.IsName && token.Text == "(")
            {
                var value = Expression(scope);
                Expect(scope, ")");
                return value;
            }
            if (!token.IsName)
            {
                // The end token gives the message that an expression is needed. Any other symbol,
                // such as ')' or ';', is reported by its own text.
                throw SyntaxError(token, token.Text == null ? "式が必要です" : $"'{token.Text}'は使用できません");
            }
            // A name followed by '(' is looked up only among functions, never among variables, so
            // a variable holding a function value cannot be called this way.
            if (scope.PeekIs("("))
            {
                return Call(token, Arguments(scope));
            }
            Variable variable;
            ParserFunction func;
            // Variables are checked before functions: first the scope's locals, then Globals,
            // which are the same dictionary at top level.
            if (scope.Locals.TryGetValue(token.Text, out variable) || Globals.TryGetValue(token.Text, out variable))
            {
                return variable;
            }
            // Only script functions can be used as values. Built-in and DLL functions fall through
            // to the not-defined error.
            if (Functions.TryGetValue(token.Text, out func) && func is ScriptFunction)
            {
                return new Variable(((ScriptFunction)func).Delegate);
            }
            throw new Exception($"{token.Text}は定義されていない名前です({token.Line}行{token.Column}文字目)");
        }

        private Variable Call(Token name, List<Variable> args)
        {
            ParserFunction func;
            // Interpreter functions are searched before the built-ins, so a script or DLL function
            // named print replaces the built-in one.
            if (Functions.TryGetValue(name.Text, out func) || ParserFunction.s_functions.TryGetValue(name.Text, out func))
            {
                return func.Evaluate(args);
            }
            throw new Exception($"{name.Text}は定義されていない関数です({name.Line}行{name.Column}文字目)");
        }
    }
}
