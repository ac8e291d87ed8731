// Stand-in for the C# lexer and parser-generator runtime that kDDL's generated lexer is written
// against, which no registry serves: only the members kDDL uses. The Lexer scans by the rules its
// YyLexer holds, and a Parser subclass parses by recursive descent over the tokens it reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace Tools
{
    public class ErrorHandler
    {
        public bool throwExceptions;

        public ErrorHandler(bool throwExceptions)
        {
            this.throwExceptions = throwExceptions;
        }

        public void Error(string message)
        {
            if (throwExceptions) throw new Exception(message);
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// The rules of a lexer, each for one start state: a pattern, and either the name of the token
    /// it makes (through the NAME_factory method of the subclass) or an action number for OldAction.
    /// </summary>
    public class YyLexer
    {
        internal class Rule
        {
            public string state;
            public Regex pattern;
            public string token;
            public int action;
        }

        internal List<Rule> rules = new List<Rule>();
        public ErrorHandler erh;

        public YyLexer(ErrorHandler eh)
        {
            erh = eh;
        }

        protected void rule(string state, string pattern, string token)
        {
            rules.Add(new Rule { state = state, pattern = new Regex(@"\G(?:" + pattern + ")"), token = token });
        }

        protected void rule(string state, string pattern, int action)
        {
            rules.Add(new Rule { state = state, pattern = new Regex(@"\G(?:" + pattern + ")"), action = action });
        }

        public virtual TOKEN OldAction(Lexer yym, ref string yytext, int action, ref bool reject)
        {
            return null;
        }
    }

    public class Lexer
    {
        public YyLexer tokens;
        public string yytext;
        string state = "YYINITIAL";
        string input = "";
        int pos;

        public Lexer(YyLexer tks)
        {
            tokens = tks;
        }

        public void Start(TextReader reader)
        {
            input = reader.ReadToEnd();
            pos = 0;
            state = "YYINITIAL";
        }

        public void yy_begin(string newState)
        {
            state = newState;
        }

        /// <summary>
        /// The next token, or null at the end of the input. The longest match of the current
        /// state's rules wins, the earlier rule on a tie; an action that gives null scans on.
        /// </summary>
        public TOKEN Next()
        {
            while (pos < input.Length)
            {
                YyLexer.Rule best = null;
                int length = 0;
                foreach (YyLexer.Rule r in tokens.rules)
                {
                    if (r.state != state) continue;
                    Match m = r.pattern.Match(input, pos);
                    if (m.Success && m.Length > length) { best = r; length = m.Length; }
                }
                if (best == null)
                {
                    tokens.erh.Error("illegal character '" + input[pos] + "'");
                    pos++;
                    continue;
                }
                yytext = input.Substring(pos, length);
                pos += length;
                TOKEN token;
                if (best.token != null)
                {
                    token = (TOKEN)tokens.GetType().GetMethod(best.token + "_factory").Invoke(null, new object[] { this });
                }
                else
                {
                    bool reject = false;
                    token = tokens.OldAction(this, ref yytext, best.action, ref reject);
                }
                if (token != null) return token;
            }
            return null;
        }
    }

    public class SYMBOL
    {
        public List<SYMBOL> kids = new List<SYMBOL>();

        public virtual string yyname { get { return GetType().Name; } }
        public virtual int yynum { get { return 0; } }

        public override string ToString()
        {
            return yyname;
        }

        /// <summary>
        /// Prints the tree, one node a line, each kid indented under its parent.
        /// </summary>
        public void ConcreteSyntaxTree()
        {
            ConcreteSyntaxTree("");
        }

        void ConcreteSyntaxTree(string indent)
        {
            Console.WriteLine(indent + this);
            foreach (SYMBOL kid in kids) kid.ConcreteSyntaxTree(indent + "  ");
        }
    }

    public class TOKEN : SYMBOL
    {
        public string yytext;

        public TOKEN(Lexer yyl)
        {
            yytext = yyl.yytext;
        }

        public override string ToString()
        {
            return yyname + " " + yytext;
        }
    }

    /// <summary>
    /// What a parse that failed had read, in order.
    /// </summary>
    public class error : SYMBOL
    {
    }

    public class Parser
    {
        class SyntaxError : Exception
        {
        }

        public bool m_debug;
        public Lexer m_lexer;
        List<SYMBOL> read = new List<SYMBOL>();
        TOKEN next;
        bool peeked;

        public Parser(Lexer lexer)
        {
            m_lexer = lexer;
        }

        /// <summary>
        /// The tree, an error symbol holding what was read when the input does not fit, or null
        /// when nothing was read.
        /// </summary>
        public object Parse(TextReader input)
        {
            m_lexer.Start(input);
            read.Clear();
            peeked = false;
            try
            {
                SYMBOL tree = Start();
                if (Peek() != null) Fail();
                return tree;
            }
            catch (SyntaxError)
            {
                if (read.Count == 0) return null;
                var e = new error();
                e.kids.AddRange(read);
                return e;
            }
        }

        protected virtual SYMBOL Start()
        {
            return null;
        }

        protected TOKEN Peek()
        {
            if (!peeked)
            {
                next = m_lexer.Next();
                peeked = true;
                if (next != null)
                {
                    read.Add(next);
                    if (m_debug) Console.WriteLine(next);
                }
            }
            return next;
        }

        protected bool Is<T>()
        {
            return Peek() is T;
        }

        protected TOKEN Take<T>()
        {
            if (!Is<T>()) Fail();
            peeked = false;
            return next;
        }

        protected void Fail()
        {
            throw new SyntaxError();
        }

        protected static T Node<T>(params SYMBOL[] kids) where T : SYMBOL, new()
        {
            var node = new T();
            node.kids.AddRange(kids);
            return node;
        }
    }
}
