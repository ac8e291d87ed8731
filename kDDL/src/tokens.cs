/*
 * Supplies one factory per token kind and the action routine that turns matched input into tokens,
 * plus the lexer class that holds the state those actions share. OldAction receives an action
 * number and returns a token, switches lexer state, or updates the string buffer or comment depth
 * kept on the tokens object. String literals and nested block comments span several actions, so
 * str and nestcomment carry their progress from one call to the next.
 */
using System;
using Tools;

public partial class yytokens : YyLexer {
        /// <summary>
        /// Each factory returns a new token of the type in its name, bound to the given lexer and
        /// typed as object; the factories differ only in the class they construct.
        /// </summary>
        public static object UINT16_factory(Lexer yyl) { return new UINT16(yyl); }
        public static object TYPEDEF_factory(Lexer yyl) { return new TYPEDEF(yyl); }
        public static object BAR_factory(Lexer yyl) { return new BAR(yyl); }
        public static object UINT32_factory(Lexer yyl) { return new UINT32(yyl); }
        public static object LBRACK_factory(Lexer yyl) { return new LBRACK(yyl); }
        public static object COLON_factory(Lexer yyl) { return new COLON(yyl); }
        public static object BYTE_factory(Lexer yyl) { return new BYTE(yyl); }
        public static object INT8_factory(Lexer yyl) { return new INT8(yyl); }
        public static object OR_OP_factory(Lexer yyl) { return new OR_OP(yyl); }
        public static object SIGNED_factory(Lexer yyl) { return new SIGNED(yyl); }
        public static object CARET_factory(Lexer yyl) { return new CARET(yyl); }
        public static object RBRACK_factory(Lexer yyl) { return new RBRACK(yyl); }
        public static object AND_OP_factory(Lexer yyl) { return new AND_OP(yyl); }
        public static object WYDE_factory(Lexer yyl) { return new WYDE(yyl); }
        public static object REMOTE_factory(Lexer yyl) { return new REMOTE(yyl); }
        public static object DOUBLE_factory(Lexer yyl) { return new DOUBLE(yyl); }
        public static object RBRACE_factory(Lexer yyl) { return new RBRACE(yyl); }
        public static object TYPE_NAME_factory(Lexer yyl) { return new TYPE_NAME(yyl); }
        public static object GE_OP_factory(Lexer yyl) { return new GE_OP(yyl); }
        public static object COMMA_factory(Lexer yyl) { return new COMMA(yyl); }
        public static object WORD_factory(Lexer yyl) { return new WORD(yyl); }
        public static object INT16_factory(Lexer yyl) { return new INT16(yyl); }
        public static object STRING_LITERAL_factory(Lexer yyl) { return new STRING_LITERAL(yyl); }
        public static object LOCAL_factory(Lexer yyl) { return new LOCAL(yyl); }
        public static object ASSIGN_factory(Lexer yyl) { return new ASSIGN(yyl); }
        public static object CONSTANT_factory(Lexer yyl) { return new CONSTANT(yyl); }
        public static object UINT8_factory(Lexer yyl) { return new UINT8(yyl); }
        public static object CHAR_factory(Lexer yyl) { return new CHAR(yyl); }
        public static object LBRACE_factory(Lexer yyl) { return new LBRACE(yyl); }
        public static object GLOBAL_factory(Lexer yyl) { return new GLOBAL(yyl); }
        public static object NE_OP_factory(Lexer yyl) { return new NE_OP(yyl); }
        public static object BOOL_factory(Lexer yyl) { return new BOOL(yyl); }
        public static object READWRITE_factory(Lexer yyl) { return new READWRITE(yyl); }
        public static object STRUCT_factory(Lexer yyl) { return new STRUCT(yyl); }
        public static object LPAREN_factory(Lexer yyl) { return new LPAREN(yyl); }
        public static object INT64_factory(Lexer yyl) { return new INT64(yyl); }
        public static object LE_OP_factory(Lexer yyl) { return new LE_OP(yyl); }
        public static object IDENTIFIER_factory(Lexer yyl) { return new IDENTIFIER(yyl); }
        public static object QMARK_factory(Lexer yyl) { return new QMARK(yyl); }
        public static object GT_OP_factory(Lexer yyl) { return new GT_OP(yyl); }
        public static object STRING_factory(Lexer yyl) { return new STRING(yyl); }
        public static object REAL_factory(Lexer yyl) { return new REAL(yyl); }
        public static object AMPERSAND_factory(Lexer yyl) { return new AMPERSAND(yyl); }
        public static object INT32_factory(Lexer yyl) { return new INT32(yyl); }
        public static object SEMI_factory(Lexer yyl) { return new SEMI(yyl); }
        public static object EQ_OP_factory(Lexer yyl) { return new EQ_OP(yyl); }
        public static object GROUP_factory(Lexer yyl) { return new GROUP(yyl); }
        public static object READONLY_factory(Lexer yyl) { return new READONLY(yyl); }
        public static object TETA_factory(Lexer yyl) { return new TETA(yyl); }
        public static object UNION_factory(Lexer yyl) { return new UNION(yyl); }
        public static object ACCESS_factory(Lexer yyl) { return new ACCESS(yyl); }
        public static object INT_factory(Lexer yyl) { return new INT(yyl); }
        public static object WRITEONLY_factory(Lexer yyl) { return new WRITEONLY(yyl); }
        public static object UINT64_factory(Lexer yyl) { return new UINT64(yyl); }
        public static object LT_OP_factory(Lexer yyl) { return new LT_OP(yyl); }
        public static object RPAREN_factory(Lexer yyl) { return new RPAREN(yyl); }

    /// <summary>
    /// Returns null whenever no token is produced, including for action -1 and unknown numbers.
    /// Most cases cast yym to tokens, so yym must be a tokens instance or the cast throws
    /// InvalidCastException.
    /// </summary>
    public override TOKEN OldAction(Lexer yym, ref string yytext, int action, ref bool reject) {
        switch (action) {
            case -1: break;
            case 303: {
                // A word becomes TYPE_NAME only if it is a key in parser.Program.typedefs with a
                // non-null value. For example, a name already stored there scans as TYPE_NAME,
                // while any other word, or a key mapped to null, scans as IDENTIFIER.
                TOKEN n = parser.Program.typedefs.ContainsKey(yytext) ? parser.Program.typedefs[yytext] : null;
                return n != null ? new TYPE_NAME(yym) : ((TOKEN)new IDENTIFIER(yym));
            }
            // Entering the string state clears the buffer so that text from an earlier literal is
            // not carried over.
            case 801: yym.yy_begin("STRING_LITERAL"); ((tokens)yym).str = ""; break;
            case 806: ((tokens)yym).str += yytext; break;
            // These two escapes append two characters each, a backslash followed by n or t, rather
            // than a newline or tab.
            case 812: ((tokens)yym).str += "\\n"; break;
            case 824: ((tokens)yym).str += "\\t"; break;
            case 836: ((tokens)yym).str += '"'; break;
            case 848: ((tokens)yym).str += '\\'; break;
            // Closing the literal returns to YYINITIAL and puts the buffered text into the lexer's
            // yytext before the STRING_LITERAL token is constructed; the ref yytext parameter is
            // left unchanged.
            case 904: yym.yy_begin("YYINITIAL"); ((tokens)yym).yytext = ((tokens)yym).str; return new STRING_LITERAL(yym);
            // Block comments start at depth zero; each further opener raises the depth and each
            // closer lowers it.
            case 909: yym.yy_begin("COMMENT"); ((tokens)yym).nestcomment = 0; break;
            case 920: ((tokens)yym).nestcomment += 1; break;
            // The comment ends only when the depth drops below zero. With one nested opener the
            // depth goes 0, 1, then back to 0 at the first closer, and reaches -1 at the second
            // closer, which returns to YYINITIAL.
            case 933: { var tks = (tokens)yym; if ((tks.nestcomment = tks.nestcomment - 1) < 0) yym.yy_begin("YYINITIAL"); } break;
            // Slash and hash comments keep no depth: one action enters each state and another
            // returns to YYINITIAL.
            case 957: yym.yy_begin("SLASHCOMMENT"); break;
            case 975: yym.yy_begin("YYINITIAL"); break;
            case 980: yym.yy_begin("HASHCOMMENT"); break;
            case 991: yym.yy_begin("YYINITIAL"); break;
            default: break;
        }
        return null;
    }
}

public class tokens : Lexer {

    /** Buffer for string processing. */
    public string str;
    /// <summary>
    /// Current nesting depth of block comments, reset to zero when a comment starts and checked to
    /// decide when it closes.
    /// </summary>
    public int nestcomment;

    /// <summary>
    /// The parameterless constructor builds an ErrorHandler with false; the other two take a given
    /// handler or wrap an existing YyLexer instead.
    /// </summary>
    public tokens() : base(new yytokens(new ErrorHandler(false))) {}
    public tokens(ErrorHandler eh) : base(new yytokens(eh)) {}
    public tokens(YyLexer tks) : base(tks) {}
}
