// Stand-in for the WiX v3 Burn engine: its condition language (burn/engine/condition.cpp), as
// IBootstrapperEngine.EvaluateCondition runs it: variables, numbers, "strings" and v1.2.3.4
// versions; = <> > >= < <=; NOT, AND, OR and parentheses. A bare variable holds when it is set to
// something other than 0 or "".
using System;
using System.Collections.Generic;
using System.Text;

namespace Burn
{
    public static class BurnCondition
    {
        public static bool Evaluate(string condition, IDictionary<string, object> variables)
        {
            if (string.IsNullOrWhiteSpace(condition))
            {
                return true;
            }
            var parser = new Parser(Tokenize(condition), variables);
            bool result = parser.Or();
            if (parser.More)
            {
                throw new FormatException("Unexpected text in condition: " + condition);
            }
            return result;
        }

        private static List<string> Tokenize(string text)
        {
            var tokens = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '"')
                {
                    int end = text.IndexOf('"', i + 1);
                    if (end < 0)
                    {
                        throw new FormatException("Unterminated string in condition: " + text);
                    }
                    tokens.Add(text.Substring(i, end - i + 1));
                    i = end + 1;
                }
                else if ("()".IndexOf(c) >= 0)
                {
                    tokens.Add(c.ToString());
                    i++;
                }
                else if ("=<>".IndexOf(c) >= 0)
                {
                    int length = i + 1 < text.Length && "=<>".IndexOf(text[i + 1]) >= 0 ? 2 : 1;
                    tokens.Add(text.Substring(i, length));
                    i += length;
                }
                else
                {
                    var word = new StringBuilder();
                    while (i < text.Length && !char.IsWhiteSpace(text[i]) && "()=<>\"".IndexOf(text[i]) < 0)
                    {
                        word.Append(text[i++]);
                    }
                    tokens.Add(word.ToString());
                }
            }
            return tokens;
        }

        private class Parser
        {
            private readonly List<string> tokens;
            private readonly IDictionary<string, object> variables;
            private int position;

            public Parser(List<string> tokens, IDictionary<string, object> variables)
            {
                this.tokens = tokens;
                this.variables = variables;
            }

            public bool More { get { return position < tokens.Count; } }

            private string Peek { get { return More ? tokens[position] : null; } }

            private bool Accept(string token)
            {
                if (More && string.Equals(tokens[position], token, StringComparison.OrdinalIgnoreCase))
                {
                    position++;
                    return true;
                }
                return false;
            }

            public bool Or()
            {
                bool value = And();
                while (Accept("OR"))
                {
                    bool right = And();
                    value = value || right;
                }
                return value;
            }

            private bool And()
            {
                bool value = Not();
                while (Accept("AND"))
                {
                    bool right = Not();
                    value = value && right;
                }
                return value;
            }

            private bool Not()
            {
                if (Accept("NOT"))
                {
                    return !Not();
                }
                if (Accept("("))
                {
                    bool value = Or();
                    if (!Accept(")"))
                    {
                        throw new FormatException("Missing ')' in condition");
                    }
                    return value;
                }
                object left = Operand();
                string op = Peek;
                // Only these six comparisons are recognised; Burn also has the ~ forms that ignore
                // case and the ><, << and >> operators. A condition using any of them ends in a
                // FormatException here, either through the leftover text check or the missing ')'
                // check.
                if (op == "=" || op == "<>" || op == ">" || op == ">=" || op == "<" || op == "<=")
                {
                    position++;
                    int compared = Compare(left, Operand());
                    switch (op)
                    {
                        case "=": return compared == 0;
                        case "<>": return compared != 0;
                        case ">": return compared > 0;
                        case ">=": return compared >= 0;
                        case "<": return compared < 0;
                        default: return compared <= 0;
                    }
                }
                return left != null && !(left is long number && number == 0) && !"".Equals(left);
            }

            private object Operand()
            {
                if (!More)
                {
                    throw new FormatException("Missing operand in condition");
                }
                string token = tokens[position++];
                if (token.StartsWith("\""))
                {
                    return token.Substring(1, token.Length - 2);
                }
                if (long.TryParse(token, out long number))
                {
                    return number;
                }
                if ((token[0] == 'v' || token[0] == 'V') && Version.TryParse(token.Substring(1), out Version version))
                {
                    return version;
                }
                return variables.TryGetValue(token, out object value) ? value : null;
            }

            private static int Compare(object left, object right)
            {
                if (left is Version || right is Version)
                {
                    return Normalize(AsVersion(left)).CompareTo(Normalize(AsVersion(right)));
                }
                if (left is long a && right is long b)
                {
                    return a.CompareTo(b);
                }
                // Strings always compare ignoring case here. In Burn, = and the other plain
                // comparisons are case-sensitive on strings, and only the ~ forms ignore case.
                return string.Compare(Convert.ToString(left), Convert.ToString(right), StringComparison.OrdinalIgnoreCase);
            }

            private static Version AsVersion(object value)
            {
                if (value is Version version)
                {
                    return version;
                }
                if (value is long number)
                {
                    return new Version((int)number, 0);
                }
                return Version.TryParse(Convert.ToString(value).TrimStart('v', 'V'), out version) ? version : new Version(0, 0);
            }

            private static Version Normalize(Version version)
            {
                return new Version(version.Major, version.Minor, Math.Max(version.Build, 0), Math.Max(version.Revision, 0));
            }
        }
    }
}
