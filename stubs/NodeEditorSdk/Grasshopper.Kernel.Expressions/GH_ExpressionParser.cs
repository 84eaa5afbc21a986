// Stand-in for the node editor SDK's expression parser: a plain parser (shunting-yard to postfix symbols) and an evaluator over variants.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using Kind = Grasshopper.Kernel.Expressions.GH_ParserSymbol.SymbolKind;

namespace Grasshopper.Kernel.Expressions
{
  /// <summary>
  /// Syntax: numbers (2, 2.5, 1e3, 2i for imaginary), "text", variables, constants (pi, e, phi, true,
  /// false), operators ^ (power, right-associative), * / % \ (modulus, integer division), + - &amp;
  /// (concatenation), comparisons &lt; &gt; &lt;= &gt;= = == != &lt;&gt;, and/or/xor/not, and functions
  /// such as sin, cos, sqrt, abs, log, ln, exp, round, floor, ceiling, min, max, if, format.
  /// </summary>
  public class GH_ExpressionParser
  {
    readonly Dictionary<string, GH_Variant> m_variables = new Dictionary<string, GH_Variant>(StringComparer.Ordinal);
    Queue<GH_ParserSymbol> m_cache;
    string m_cacheError;

    public GH_ExpressionParser() : this(true) { }

    public GH_ExpressionParser(bool addDefaultVariables)
    {
    }

    static readonly Dictionary<string, double> Constants = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase)
    {
      { "pi", Math.PI }, { "e", Math.E }, { "phi", (1 + Math.Sqrt(5)) / 2 },
    };

    static readonly HashSet<string> Functions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
    {
      "sin", "cos", "tan", "asin", "acos", "atan", "sec", "csc", "cot", "sinh", "cosh", "tanh", "sqrt", "abs",
      "exp", "ln", "log", "round", "floor", "ceiling", "ceil", "trunc", "sign", "min", "max", "if", "pow", "mod",
      "frac", "fact", "sqr", "cube", "sinc", "atan2", "real", "imaginary", "conjugate", "arg", "modulus", "len",
      "upper", "lower", "trim", "point", "vector", "degrees", "radians", "format",
    };

    static readonly HashSet<string> WordOperators = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "and", "or", "xor", "not", "mod" };

    public static bool IsValidVariableName(string name)
    {
      if (string.IsNullOrEmpty(name))
        return false;
      if (!(char.IsLetter(name[0]) || name[0] == '_'))
        return false;
      if (!name.All(c => char.IsLetterOrDigit(c) || c == '_'))
        return false;
      return !Functions.Contains(name) && !Constants.ContainsKey(name) && !WordOperators.Contains(name)
        && !string.Equals(name, "true", StringComparison.OrdinalIgnoreCase) && !string.Equals(name, "false", StringComparison.OrdinalIgnoreCase);
    }

    #region variables
    public void AddVariable(string name, double value) => AddVariableEx(name, new GH_Variant(value));
    public void AddVariable(string name, int value) => AddVariableEx(name, new GH_Variant(value));
    public void AddVariable(string name, bool value) => AddVariableEx(name, new GH_Variant(value));
    public void AddVariable(string name, string value) => AddVariableEx(name, new GH_Variant(value));

    public void AddVariableEx(string name, GH_Variant value)
    {
      if (!IsValidVariableName(name))
        throw new ArgumentException($"\"{name}\" is not a valid variable name");
      m_variables[name] = value ?? new GH_Variant();
    }
    #endregion

    #region caching and evaluation
    /// <summary>Parses the expression into symbols kept for Evaluate(); false when it does not parse.</summary>
    public bool CacheSymbols(string expression)
    {
      try
      {
        m_cache = Parse(expression);
        m_cacheError = null;
        return true;
      }
      catch (FormatException e)
      {
        m_cache = null;
        m_cacheError = e.Message;
        return false;
      }
    }

    public Queue<GH_ParserSymbol> CachedSymbols() => m_cache == null ? null : new Queue<GH_ParserSymbol>(m_cache);

    /// <summary>Evaluates the cached symbols; throws when nothing parsed or a step fails.</summary>
    public GH_Variant Evaluate()
    {
      if (m_cache == null)
        throw new FormatException(m_cacheError ?? "No expression has been parsed");
      return Evaluate(m_cache);
    }

    /// <summary>Parses and evaluates; an invalid variant when the text does not parse or cannot be evaluated.</summary>
    public GH_Variant Evaluate(string expression)
    {
      Queue<GH_ParserSymbol> symbols;
      try
      {
        symbols = Parse(expression);
        return Evaluate(symbols);
      }
      catch (Exception e) when (e is FormatException || e is InvalidCastException || e is ArithmeticException || e is KeyNotFoundException || e is ArgumentException)
      {
        return Invalid();
      }
    }

    static GH_Variant Invalid() => GH_Variant.CreateInvalid();

    public GH_Variant Evaluate(Queue<GH_ParserSymbol> symbols)
    {
      if (symbols == null)
        throw new FormatException("The expression could not be parsed");
      var stack = new Stack<GH_Variant>();
      foreach (var s in symbols)
      {
        switch (s.Kind)
        {
          case Kind.Constant:
            stack.Push(s.Value);
            break;
          case Kind.Variable:
            GH_Variant v;
            if (!m_variables.TryGetValue(s.Text, out v))
            {
              var match = m_variables.Keys.FirstOrDefault(k => string.Equals(k, s.Text, StringComparison.OrdinalIgnoreCase));
              if (match == null)
                throw new KeyNotFoundException($"Unknown variable: {s.Text}");
              v = m_variables[match];
            }
            stack.Push(v);
            break;
          case Kind.Unary:
            stack.Push(Unary(s.Text, Pop(stack)));
            break;
          case Kind.Operator:
            var b = Pop(stack);
            var a = Pop(stack);
            stack.Push(Binary(s.Text, a, b));
            break;
          case Kind.Function:
            var args = new GH_Variant[s.ArgumentCount];
            for (int i = args.Length - 1; i >= 0; i--)
              args[i] = Pop(stack);
            stack.Push(Function(s.Text, args));
            break;
        }
      }
      if (stack.Count != 1)
        throw new FormatException("The expression is incomplete");
      return stack.Pop();
    }

    static GH_Variant Pop(Stack<GH_Variant> stack)
    {
      if (stack.Count == 0)
        throw new FormatException("Operator without operand");
      return stack.Pop();
    }
    #endregion

    #region parsing
    enum TokenType { Number, Text, Name, Operator, Open, Close, Comma }

    struct Token
    {
      public TokenType Type;
      public string Text;
      public GH_Variant Value;
    }

    static List<Token> Tokenize(string text)
    {
      var tokens = new List<Token>();
      int i = 0;
      while (i < text.Length)
      {
        char c = text[i];
        if (char.IsWhiteSpace(c)) { i++; continue; }
        if (char.IsDigit(c) || (c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1])))
        {
          int start = i;
          while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.')) i++;
          if (i < text.Length && (text[i] == 'e' || text[i] == 'E') && i + 1 < text.Length
            && (char.IsDigit(text[i + 1]) || ((text[i + 1] == '-' || text[i + 1] == '+') && i + 2 < text.Length && char.IsDigit(text[i + 2]))))
          {
            i += 2;
            while (i < text.Length && char.IsDigit(text[i])) i++;
          }
          string number = text.Substring(start, i - start);
          double d;
          if (!double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            throw new FormatException($"Invalid number: {number}");
          GH_Variant value;
          if (i < text.Length && text[i] == 'i' && (i + 1 == text.Length || !(char.IsLetterOrDigit(text[i + 1]) || text[i + 1] == '_')))
          {
            i++;
            value = new GH_Variant(new Complex(0, d));
          }
          else if (number.IndexOfAny(new[] { '.', 'e', 'E' }) < 0 && d <= int.MaxValue)
            value = new GH_Variant((int)d);
          else
            value = new GH_Variant(d);
          tokens.Add(new Token { Type = TokenType.Number, Text = number, Value = value });
          continue;
        }
        if (char.IsLetter(c) || c == '_')
        {
          int start = i;
          while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_')) i++;
          string name = text.Substring(start, i - start);
          if (WordOperators.Contains(name))
            tokens.Add(new Token { Type = TokenType.Operator, Text = name.ToLowerInvariant() });
          else
            tokens.Add(new Token { Type = TokenType.Name, Text = name });
          continue;
        }
        if (c == '"')
        {
          int end = text.IndexOf('"', i + 1);
          if (end < 0)
            throw new FormatException("Text is not closed by a quote");
          string s = text.Substring(i + 1, end - i - 1);
          tokens.Add(new Token { Type = TokenType.Text, Text = s, Value = new GH_Variant(s) });
          i = end + 1;
          continue;
        }
        if (c == '(' || c == '[') { tokens.Add(new Token { Type = TokenType.Open, Text = "(" }); i++; continue; }
        if (c == ')' || c == ']') { tokens.Add(new Token { Type = TokenType.Close, Text = ")" }); i++; continue; }
        if (c == ',' || c == ';') { tokens.Add(new Token { Type = TokenType.Comma, Text = "," }); i++; continue; }
        string two = i + 1 < text.Length ? text.Substring(i, 2) : null;
        if (two == "<=" || two == ">=" || two == "==" || two == "!=" || two == "<>" || two == "&&" || two == "||")
        {
          string op = two == "&&" ? "and" : two == "||" ? "or" : two == "==" ? "=" : two == "<>" ? "!=" : two;
          tokens.Add(new Token { Type = TokenType.Operator, Text = op });
          i += 2;
          continue;
        }
        if ("+-*/^%\\&<>=!|".IndexOf(c) >= 0)
        {
          string op = c == '!' ? "not" : c == '|' ? "or" : c.ToString();
          tokens.Add(new Token { Type = TokenType.Operator, Text = op });
          i++;
          continue;
        }
        throw new FormatException($"Unexpected character '{c}' at position {i + 1}");
      }
      return tokens;
    }

    static int Precedence(string op)
    {
      switch (op)
      {
        case "or": case "xor": return 1;
        case "and": return 2;
        case "=": case "!=": case "<": case ">": case "<=": case ">=": return 3;
        case "+": case "-": case "&": return 4;
        case "*": case "/": case "%": case "\\": case "mod": return 5;
        case "neg": case "pos": case "not": return 6;
        case "^": return 7;
      }
      throw new FormatException($"Unknown operator {op}");
    }

    static Queue<GH_ParserSymbol> Parse(string expression)
    {
      if (string.IsNullOrWhiteSpace(expression))
        throw new FormatException("The expression is empty");
      var tokens = Tokenize(expression);
      var output = new Queue<GH_ParserSymbol>();
      var ops = new Stack<(string Text, bool IsFunction, bool IsUnary)>();
      var argCounts = new Stack<int>();
      bool expectOperand = true;
      for (int t = 0; t < tokens.Count; t++)
      {
        var token = tokens[t];
        switch (token.Type)
        {
          case TokenType.Number:
          case TokenType.Text:
            if (!expectOperand) throw new FormatException($"Missing operator before {token.Text}");
            output.Enqueue(new GH_ParserSymbol(Kind.Constant, token.Text, token.Value));
            expectOperand = false;
            break;
          case TokenType.Name:
            if (!expectOperand) throw new FormatException($"Missing operator before {token.Text}");
            if (t + 1 < tokens.Count && tokens[t + 1].Type == TokenType.Open)
            {
              if (!Functions.Contains(token.Text)) throw new FormatException($"Unknown function: {token.Text}");
              ops.Push((token.Text.ToLowerInvariant(), true, false));
              break;
            }
            double constant;
            if (Constants.TryGetValue(token.Text, out constant))
              output.Enqueue(new GH_ParserSymbol(Kind.Constant, token.Text, new GH_Variant(constant)));
            else if (string.Equals(token.Text, "true", StringComparison.OrdinalIgnoreCase) || string.Equals(token.Text, "false", StringComparison.OrdinalIgnoreCase))
              output.Enqueue(new GH_ParserSymbol(Kind.Constant, token.Text, new GH_Variant(string.Equals(token.Text, "true", StringComparison.OrdinalIgnoreCase))));
            else
              output.Enqueue(new GH_ParserSymbol(Kind.Variable, token.Text));
            expectOperand = false;
            break;
          case TokenType.Operator:
            string op = token.Text;
            bool unary = false;
            if (expectOperand)
            {
              if (op == "-") op = "neg";
              else if (op == "+") op = "pos";
              else if (op != "not") throw new FormatException($"Operator {token.Text} lacks its left operand");
              unary = true;
            }
            else if (op == "not")
              throw new FormatException("Missing operator before not");
            int p = Precedence(op);
            while (!unary && ops.Count > 0 && !ops.Peek().IsFunction && ops.Peek().Text != "("
              && (Precedence(ops.Peek().Text) > p || (Precedence(ops.Peek().Text) == p && op != "^")))
              Emit(output, ops.Pop());
            ops.Push((op, false, unary));
            expectOperand = true;
            break;
          case TokenType.Open:
            if (!expectOperand) throw new FormatException("Missing operator before (");
            bool call = ops.Count > 0 && ops.Peek().IsFunction;
            ops.Push(("(", false, false));
            argCounts.Push(call ? (t + 1 < tokens.Count && tokens[t + 1].Type == TokenType.Close ? 0 : 1) : -1);
            expectOperand = !(t + 1 < tokens.Count && tokens[t + 1].Type == TokenType.Close && call);
            break;
          case TokenType.Comma:
            if (expectOperand) throw new FormatException("Missing argument before ,");
            while (ops.Count > 0 && ops.Peek().Text != "(")
              Emit(output, ops.Pop());
            if (ops.Count == 0 || argCounts.Peek() < 0) throw new FormatException("Separator outside a function call");
            argCounts.Push(argCounts.Pop() + 1);
            expectOperand = true;
            break;
          case TokenType.Close:
            if (expectOperand && !(t > 0 && tokens[t - 1].Type == TokenType.Open)) throw new FormatException("Missing operand before )");
            while (ops.Count > 0 && ops.Peek().Text != "(")
              Emit(output, ops.Pop());
            if (ops.Count == 0) throw new FormatException("Unbalanced brackets");
            ops.Pop();
            int count = argCounts.Pop();
            if (count >= 0)
            {
              var f = ops.Pop();
              output.Enqueue(new GH_ParserSymbol(Kind.Function, f.Text, null, count));
            }
            else if (t > 0 && tokens[t - 1].Type == TokenType.Open)
              throw new FormatException("Empty brackets");
            expectOperand = false;
            break;
        }
      }
      if (expectOperand) throw new FormatException("The expression ends with an operator");
      while (ops.Count > 0)
      {
        var o = ops.Pop();
        if (o.Text == "(" || o.IsFunction) throw new FormatException("Unbalanced brackets");
        Emit(output, o);
      }
      return output;
    }

    static void Emit(Queue<GH_ParserSymbol> output, (string Text, bool IsFunction, bool IsUnary) op)
    {
      output.Enqueue(new GH_ParserSymbol(op.IsUnary ? Kind.Unary : Kind.Operator, op.Text));
    }
    #endregion

    #region arithmetic
    static bool IsInt(GH_Variant v) => v.Type == GH_VariantType.@int || v.Type == GH_VariantType.@bool;
    static bool IsVector(GH_Variant v) => v.Type == GH_VariantType.point || v.Type == GH_VariantType.vector;

    static GH_Variant Number(double d) => new GH_Variant(d);

    static GH_Variant Unary(string op, GH_Variant a)
    {
      switch (op)
      {
        case "pos": return a;
        case "not": return new GH_Variant(!a._Bool);
        case "neg":
          switch (a.Type)
          {
            case GH_VariantType.@int: return new GH_Variant(-a._Int);
            case GH_VariantType.complex: return new GH_Variant(-a._Complex);
            case GH_VariantType.point: return new GH_Variant(new Point3d(-a._Point.X, -a._Point.Y, -a._Point.Z));
            case GH_VariantType.vector: return new GH_Variant(-a._Vector);
            default: return Number(-a._Double);
          }
      }
      throw new FormatException($"Unknown operator {op}");
    }

    static GH_Variant Binary(string op, GH_Variant a, GH_Variant b)
    {
      if (a.Type == GH_VariantType.@null || b.Type == GH_VariantType.@null)
      {
        if (op == "=") return new GH_Variant(a.Type == b.Type);
        if (op == "!=") return new GH_Variant(a.Type != b.Type);
        return new GH_Variant();
      }
      switch (op)
      {
        case "and": return new GH_Variant(a._Bool && b._Bool);
        case "or": return new GH_Variant(a._Bool || b._Bool);
        case "xor": return new GH_Variant(a._Bool ^ b._Bool);
        case "&": return new GH_Variant(a.ToString() + b.ToString());
        case "=": case "!=": case "<": case ">": case "<=": case ">=":
          return new GH_Variant(Compare(op, a, b));
      }
      if (a.Type == GH_VariantType.@string || b.Type == GH_VariantType.@string)
      {
        if (op == "+") return new GH_Variant(a.ToString() + b.ToString());
        throw new InvalidCastException($"Operator {op} is not defined for text");
      }
      if (IsVector(a) || IsVector(b))
        return VectorOperation(op, a, b);
      if (a.Type == GH_VariantType.complex || b.Type == GH_VariantType.complex)
      {
        Complex x = a._Complex, y = b._Complex;
        switch (op)
        {
          case "+": return new GH_Variant(x + y);
          case "-": return new GH_Variant(x - y);
          case "*": return new GH_Variant(x * y);
          case "/": if (y.Real == 0 && y.Imaginary == 0) throw new DivideByZeroException("Division by zero"); return new GH_Variant(x / y);
          case "^": return new GH_Variant(x.Power(y));
        }
        throw new InvalidCastException($"Operator {op} is not defined for complex numbers");
      }
      if (IsInt(a) && IsInt(b))
      {
        long x = a._Int, y = b._Int;
        long r;
        switch (op)
        {
          case "+": r = x + y; break;
          case "-": r = x - y; break;
          case "*": r = x * y; break;
          case "\\": if (y == 0) throw new DivideByZeroException("Division by zero"); r = x / y; break;
          case "%": case "mod": if (y == 0) throw new DivideByZeroException("Division by zero"); r = x % y; break;
          case "^":
            if (y < 0) return Number(Math.Pow(x, y));
            double pow = Math.Pow(x, y);
            if (Math.Abs(pow) > int.MaxValue) return Number(pow);
            r = (long)pow;
            break;
          case "/":
            if (y == 0) throw new DivideByZeroException("Division by zero");
            if (x % y == 0) { r = x / y; break; }
            return Number((double)x / y);
          default: throw new FormatException($"Unknown operator {op}");
        }
        if (r > int.MaxValue || r < int.MinValue) return Number(r);
        return new GH_Variant((int)r);
      }
      double p = a._Double, q = b._Double;
      switch (op)
      {
        case "+": return Number(p + q);
        case "-": return Number(p - q);
        case "*": return Number(p * q);
        case "/": if (q == 0) throw new DivideByZeroException("Division by zero"); return Number(p / q);
        case "\\": if (q == 0) throw new DivideByZeroException("Division by zero"); return new GH_Variant((int)Math.Truncate(p / q));
        case "%": case "mod": if (q == 0) throw new DivideByZeroException("Division by zero"); return Number(p % q);
        case "^":
          if (p < 0 && Math.Abs(q - Math.Round(q)) > 0) return new GH_Variant(new Complex(p, 0).Power(new Complex(q, 0)));
          return Number(Math.Pow(p, q));
      }
      throw new FormatException($"Unknown operator {op}");
    }

    static GH_Variant VectorOperation(string op, GH_Variant a, GH_Variant b)
    {
      bool pointResult = a.Type == GH_VariantType.point || (b.Type == GH_VariantType.point && op != "-");
      if (IsVector(a) && IsVector(b))
      {
        Vector3d x = a._Vector, y = b._Vector;
        switch (op)
        {
          case "+": return pointResult ? new GH_Variant(new Point3d(x.X + y.X, x.Y + y.Y, x.Z + y.Z)) : new GH_Variant(x + y);
          case "-":
            if (a.Type == GH_VariantType.point && b.Type == GH_VariantType.point) return new GH_Variant(x - y);
            return a.Type == GH_VariantType.point ? new GH_Variant(new Point3d(x.X - y.X, x.Y - y.Y, x.Z - y.Z)) : new GH_Variant(x - y);
          case "*": return Number(x * y);
        }
        throw new InvalidCastException($"Operator {op} is not defined between points or vectors");
      }
      GH_Variant vector = IsVector(a) ? a : b;
      double s = IsVector(a) ? b._Double : a._Double;
      Vector3d v = vector._Vector;
      Vector3d r;
      switch (op)
      {
        case "*": r = v * s; break;
        case "/":
          if (!IsVector(a)) throw new InvalidCastException("A number cannot be divided by a vector");
          if (s == 0) throw new DivideByZeroException("Division by zero");
          r = v / s; break;
        default: throw new InvalidCastException($"Operator {op} is not defined between a vector and a number");
      }
      return vector.Type == GH_VariantType.point ? new GH_Variant(new Point3d(r.X, r.Y, r.Z)) : new GH_Variant(r);
    }

    static bool Compare(string op, GH_Variant a, GH_Variant b)
    {
      int c;
      if (a.IsNumeric && b.IsNumeric)
        c = a._Double.CompareTo(b._Double);
      else if (a.Type == GH_VariantType.@string || b.Type == GH_VariantType.@string)
        c = string.CompareOrdinal(a.ToString(), b.ToString());
      else if (op == "=" || op == "!=")
        c = a.Type == b.Type && Equals(a.Raw, b.Raw) ? 0 : 1;
      else if (a.Type == GH_VariantType.complex || b.Type == GH_VariantType.complex)
        c = a._Complex.Modulus().CompareTo(b._Complex.Modulus());
      else
        throw new InvalidCastException($"{a.Type} and {b.Type} cannot be compared");
      switch (op)
      {
        case "=": return c == 0;
        case "!=": return c != 0;
        case "<": return c < 0;
        case ">": return c > 0;
        case "<=": return c <= 0;
        default: return c >= 0;
      }
    }

    static GH_Variant Function(string name, GH_Variant[] args)
    {
      void Need(int n)
      {
        if (args.Length != n)
          throw new ArgumentException($"{name} takes {n} argument(s), not {args.Length}");
      }
      if (name == "min" || name == "max")
      {
        if (args.Length == 0) throw new ArgumentException($"{name} needs arguments");
        var best = args[0];
        foreach (var arg in args.Skip(1))
          if (name == "min" ? Compare("<", arg, best) : Compare(">", arg, best)) best = arg;
        return best;
      }
      if (name == "if") { Need(3); return args[0]._Bool ? args[1] : args[2]; }
      if (name == "format")
      {
        if (args.Length == 0) throw new ArgumentException("format needs a format text");
        return new GH_Variant(string.Format(CultureInfo.InvariantCulture, args[0].ToString(), args.Skip(1).Select(a => (object)a.ToString()).ToArray()));
      }
      if (name == "pow") { Need(2); return Binary("^", args[0], args[1]); }
      if (name == "mod") { Need(2); return Binary("%", args[0], args[1]); }
      if (name == "atan2") { Need(2); return Number(Math.Atan2(args[0]._Double, args[1]._Double)); }
      if (name == "point" || name == "vector")
      {
        if (args.Length != 2 && args.Length != 3) throw new ArgumentException($"{name} takes 2 or 3 arguments");
        double z = args.Length == 3 ? args[2]._Double : 0;
        return name == "point" ? new GH_Variant(new Point3d(args[0]._Double, args[1]._Double, z)) : new GH_Variant(new Vector3d(args[0]._Double, args[1]._Double, z));
      }
      if (name == "log" && args.Length == 2) return Number(Math.Log(args[0]._Double, args[1]._Double));
      if (name == "round" && args.Length == 2) return Number(Math.Round(args[0]._Double, args[1]._Int, MidpointRounding.AwayFromZero));
      Need(1);
      var a = args[0];
      if (a.Type == GH_VariantType.@string)
      {
        var s = a.ToString();
        switch (name)
        {
          case "len": return new GH_Variant(s.Length);
          case "upper": return new GH_Variant(s.ToUpperInvariant());
          case "lower": return new GH_Variant(s.ToLowerInvariant());
          case "trim": return new GH_Variant(s.Trim());
        }
      }
      if (a.Type == GH_VariantType.complex)
      {
        var c = a._Complex;
        switch (name)
        {
          case "real": return Number(c.Real);
          case "imaginary": return Number(c.Imaginary);
          case "conjugate": return new GH_Variant(c.Conjugate);
          case "arg": return Number(c.Argument);
          case "modulus": case "abs": return Number(c.Modulus());
          case "sin": return new GH_Variant(c.Sin());
          case "cos": return new GH_Variant(c.Cos());
          case "tan": return new GH_Variant(c.Tan());
          case "sqrt": return new GH_Variant(c.SquareRoot());
          case "exp": return new GH_Variant(c.Exponential());
          case "ln": return new GH_Variant(c.Log());
          case "sqr": return new GH_Variant(c.Square());
        }
        throw new InvalidCastException($"{name} is not defined for complex numbers");
      }
      if (IsVector(a))
      {
        if (name == "abs" || name == "len" || name == "modulus") return Number(a._Vector.Length);
        throw new InvalidCastException($"{name} is not defined for points or vectors");
      }
      if (name == "abs" && a.Type == GH_VariantType.@int) return new GH_Variant(Math.Abs(a._Int));
      if (name == "sign") return new GH_Variant(Math.Sign(a._Double));
      if (name == "fact")
      {
        int n = a._Int;
        if (n < 0) throw new ArgumentException("fact is not defined for negative numbers");
        double f = 1;
        for (int k = 2; k <= n; k++) f *= k;
        return f <= int.MaxValue ? new GH_Variant((int)f) : Number(f);
      }
      double x = a._Double;
      switch (name)
      {
        case "sin": return Number(Math.Sin(x));
        case "cos": return Number(Math.Cos(x));
        case "tan": return Number(Math.Tan(x));
        case "asin": return Number(Math.Asin(x));
        case "acos": return Number(Math.Acos(x));
        case "atan": return Number(Math.Atan(x));
        case "sec": return Number(1 / Math.Cos(x));
        case "csc": return Number(1 / Math.Sin(x));
        case "cot": return Number(1 / Math.Tan(x));
        case "sinh": return Number(Math.Sinh(x));
        case "cosh": return Number(Math.Cosh(x));
        case "tanh": return Number(Math.Tanh(x));
        case "sinc": return Number(x == 0 ? 1 : Math.Sin(x) / x);
        case "sqrt": return x < 0 ? new GH_Variant(new Complex(0, Math.Sqrt(-x))) : Number(Math.Sqrt(x));
        case "sqr": return Binary("*", a, a);
        case "cube": return Binary("*", Binary("*", a, a), a);
        case "abs": return Number(Math.Abs(x));
        case "exp": return Number(Math.Exp(x));
        case "ln": return Number(Math.Log(x));
        case "log": return Number(Math.Log10(x));
        case "round": return Number(Math.Round(x, MidpointRounding.AwayFromZero));
        case "floor": return Number(Math.Floor(x));
        case "ceiling": case "ceil": return Number(Math.Ceiling(x));
        case "trunc": return Number(Math.Truncate(x));
        case "frac": return Number(x - Math.Truncate(x));
        case "degrees": return Number(x * 180 / Math.PI);
        case "radians": return Number(x * Math.PI / 180);
        case "real": return Number(x);
        case "imaginary": return Number(0);
      }
      throw new InvalidCastException($"{name} is not defined for {a.Type}");
    }
    #endregion
  }
}
