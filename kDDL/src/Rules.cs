using System.Text.RegularExpressions;
using Tools;

/// <summary>
/// The rules of kDDL's lexer, by start state. A keyword's token is its name in capitals, and
/// keywords come before the identifier rule, which wins only on a longer match.
/// </summary>
public partial class yytokens {
    public yytokens(ErrorHandler eh) : base(eh) {
        rule("YYINITIAL", @"[ \t\r\n\f]+", -1);
        rule("YYINITIAL", @"/\*", 909);
        rule("YYINITIAL", "//", 957);
        rule("YYINITIAL", "#", 980);
        rule("YYINITIAL", "\"", 801);
        foreach (string keyword in ("typedef struct union group access readonly writeonly readwrite remote local global signed " +
                 "char int word byte wyde teta real double string bool Int8 Int16 Int32 Int64 UInt8 UInt16 UInt32 UInt64").Split(' '))
            rule("YYINITIAL", keyword, keyword.ToUpper());
        rule("YYINITIAL", "0[xX][0-9A-Fa-f]+|[0-9]+", "CONSTANT");
        rule("YYINITIAL", "[A-Za-z_][A-Za-z0-9_]*", 303);
        string[] operators = { "||", "OR_OP", "&&", "AND_OP", "==", "EQ_OP", "!=", "NE_OP", "<=", "LE_OP", ">=", "GE_OP",
            "<", "LT_OP", ">", "GT_OP", "|", "BAR", "&", "AMPERSAND", "^", "CARET", "?", "QMARK", ":", "COLON", ";", "SEMI",
            ",", "COMMA", "=", "ASSIGN", "{", "LBRACE", "}", "RBRACE", "(", "LPAREN", ")", "RPAREN", "[", "LBRACK", "]", "RBRACK" };
        for (int i = 0; i < operators.Length; i += 2)
            rule("YYINITIAL", Regex.Escape(operators[i]), operators[i + 1]);

        rule("STRING_LITERAL", "[^\"\\\\]+", 806);
        rule("STRING_LITERAL", @"\\n", 812);
        rule("STRING_LITERAL", @"\\t", 824);
        rule("STRING_LITERAL", "\\\\\"", 836);
        rule("STRING_LITERAL", @"\\\\", 848);
        rule("STRING_LITERAL", "\"", 904);

        rule("COMMENT", @"/\*", 920);
        rule("COMMENT", @"\*/", 933);
        rule("COMMENT", @"[^*/]+|[*/]", -1);

        rule("SLASHCOMMENT", "[^\n]+", -1);
        rule("SLASHCOMMENT", "\n", 975);

        rule("HASHCOMMENT", "[^\n]+", -1);
        rule("HASHCOMMENT", "\n", 991);
    }
}
