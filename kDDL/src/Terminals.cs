using Tools;

// The tokens of kDDL's lexer, one class for each factory in tokens.cs. Each gives its name and its
// symbol number, one each from 16 on.

public class UINT16 : Tools.TOKEN {
    public override string yyname { get { return "UINT16"; } }
    public override int yynum { get { return 16; } }
    public UINT16(Lexer yyl) : base(yyl){}
}

public class TYPEDEF : Tools.TOKEN {
    public override string yyname { get { return "TYPEDEF"; } }
    public override int yynum { get { return 17; } }
    public TYPEDEF(Lexer yyl) : base(yyl){}
}

public class BAR : Tools.TOKEN {
    public override string yyname { get { return "BAR"; } }
    public override int yynum { get { return 18; } }
    public BAR(Lexer yyl) : base(yyl){}
}

public class UINT32 : Tools.TOKEN {
    public override string yyname { get { return "UINT32"; } }
    public override int yynum { get { return 19; } }
    public UINT32(Lexer yyl) : base(yyl){}
}

public class LBRACK : Tools.TOKEN {
    public override string yyname { get { return "LBRACK"; } }
    public override int yynum { get { return 20; } }
    public LBRACK(Lexer yyl) : base(yyl){}
}

public class COLON : Tools.TOKEN {
    public override string yyname { get { return "COLON"; } }
    public override int yynum { get { return 21; } }
    public COLON(Lexer yyl) : base(yyl){}
}

public class BYTE : Tools.TOKEN {
    public override string yyname { get { return "BYTE"; } }
    public override int yynum { get { return 22; } }
    public BYTE(Lexer yyl) : base(yyl){}
}

public class INT8 : Tools.TOKEN {
    public override string yyname { get { return "INT8"; } }
    public override int yynum { get { return 23; } }
    public INT8(Lexer yyl) : base(yyl){}
}

public class OR_OP : Tools.TOKEN {
    public override string yyname { get { return "OR_OP"; } }
    public override int yynum { get { return 24; } }
    public OR_OP(Lexer yyl) : base(yyl){}
}

public class SIGNED : Tools.TOKEN {
    public override string yyname { get { return "SIGNED"; } }
    public override int yynum { get { return 25; } }
    public SIGNED(Lexer yyl) : base(yyl){}
}

public class CARET : Tools.TOKEN {
    public override string yyname { get { return "CARET"; } }
    public override int yynum { get { return 26; } }
    public CARET(Lexer yyl) : base(yyl){}
}

public class RBRACK : Tools.TOKEN {
    public override string yyname { get { return "RBRACK"; } }
    public override int yynum { get { return 27; } }
    public RBRACK(Lexer yyl) : base(yyl){}
}

public class AND_OP : Tools.TOKEN {
    public override string yyname { get { return "AND_OP"; } }
    public override int yynum { get { return 28; } }
    public AND_OP(Lexer yyl) : base(yyl){}
}

public class WYDE : Tools.TOKEN {
    public override string yyname { get { return "WYDE"; } }
    public override int yynum { get { return 29; } }
    public WYDE(Lexer yyl) : base(yyl){}
}

public class REMOTE : Tools.TOKEN {
    public override string yyname { get { return "REMOTE"; } }
    public override int yynum { get { return 30; } }
    public REMOTE(Lexer yyl) : base(yyl){}
}

public class DOUBLE : Tools.TOKEN {
    public override string yyname { get { return "DOUBLE"; } }
    public override int yynum { get { return 31; } }
    public DOUBLE(Lexer yyl) : base(yyl){}
}

public class RBRACE : Tools.TOKEN {
    public override string yyname { get { return "RBRACE"; } }
    public override int yynum { get { return 32; } }
    public RBRACE(Lexer yyl) : base(yyl){}
}

public class TYPE_NAME : Tools.TOKEN {
    public override string yyname { get { return "TYPE_NAME"; } }
    public override int yynum { get { return 33; } }
    public TYPE_NAME(Lexer yyl) : base(yyl){}
}

public class GE_OP : Tools.TOKEN {
    public override string yyname { get { return "GE_OP"; } }
    public override int yynum { get { return 34; } }
    public GE_OP(Lexer yyl) : base(yyl){}
}

public class COMMA : Tools.TOKEN {
    public override string yyname { get { return "COMMA"; } }
    public override int yynum { get { return 35; } }
    public COMMA(Lexer yyl) : base(yyl){}
}

public class WORD : Tools.TOKEN {
    public override string yyname { get { return "WORD"; } }
    public override int yynum { get { return 36; } }
    public WORD(Lexer yyl) : base(yyl){}
}

public class INT16 : Tools.TOKEN {
    public override string yyname { get { return "INT16"; } }
    public override int yynum { get { return 37; } }
    public INT16(Lexer yyl) : base(yyl){}
}

public class STRING_LITERAL : Tools.TOKEN {
    public override string yyname { get { return "STRING_LITERAL"; } }
    public override int yynum { get { return 38; } }
    public STRING_LITERAL(Lexer yyl) : base(yyl){}
}

public class LOCAL : Tools.TOKEN {
    public override string yyname { get { return "LOCAL"; } }
    public override int yynum { get { return 39; } }
    public LOCAL(Lexer yyl) : base(yyl){}
}

public class ASSIGN : Tools.TOKEN {
    public override string yyname { get { return "ASSIGN"; } }
    public override int yynum { get { return 40; } }
    public ASSIGN(Lexer yyl) : base(yyl){}
}

public class CONSTANT : Tools.TOKEN {
    public override string yyname { get { return "CONSTANT"; } }
    public override int yynum { get { return 41; } }
    public CONSTANT(Lexer yyl) : base(yyl){}
}

public class UINT8 : Tools.TOKEN {
    public override string yyname { get { return "UINT8"; } }
    public override int yynum { get { return 42; } }
    public UINT8(Lexer yyl) : base(yyl){}
}

public class CHAR : Tools.TOKEN {
    public override string yyname { get { return "CHAR"; } }
    public override int yynum { get { return 43; } }
    public CHAR(Lexer yyl) : base(yyl){}
}

public class LBRACE : Tools.TOKEN {
    public override string yyname { get { return "LBRACE"; } }
    public override int yynum { get { return 44; } }
    public LBRACE(Lexer yyl) : base(yyl){}
}

public class GLOBAL : Tools.TOKEN {
    public override string yyname { get { return "GLOBAL"; } }
    public override int yynum { get { return 45; } }
    public GLOBAL(Lexer yyl) : base(yyl){}
}

public class NE_OP : Tools.TOKEN {
    public override string yyname { get { return "NE_OP"; } }
    public override int yynum { get { return 46; } }
    public NE_OP(Lexer yyl) : base(yyl){}
}

public class BOOL : Tools.TOKEN {
    public override string yyname { get { return "BOOL"; } }
    public override int yynum { get { return 47; } }
    public BOOL(Lexer yyl) : base(yyl){}
}

public class READWRITE : Tools.TOKEN {
    public override string yyname { get { return "READWRITE"; } }
    public override int yynum { get { return 48; } }
    public READWRITE(Lexer yyl) : base(yyl){}
}

public class STRUCT : Tools.TOKEN {
    public override string yyname { get { return "STRUCT"; } }
    public override int yynum { get { return 49; } }
    public STRUCT(Lexer yyl) : base(yyl){}
}

public class LPAREN : Tools.TOKEN {
    public override string yyname { get { return "LPAREN"; } }
    public override int yynum { get { return 50; } }
    public LPAREN(Lexer yyl) : base(yyl){}
}

public class INT64 : Tools.TOKEN {
    public override string yyname { get { return "INT64"; } }
    public override int yynum { get { return 51; } }
    public INT64(Lexer yyl) : base(yyl){}
}

public class LE_OP : Tools.TOKEN {
    public override string yyname { get { return "LE_OP"; } }
    public override int yynum { get { return 52; } }
    public LE_OP(Lexer yyl) : base(yyl){}
}

public class IDENTIFIER : Tools.TOKEN {
    public override string yyname { get { return "IDENTIFIER"; } }
    public override int yynum { get { return 53; } }
    public IDENTIFIER(Lexer yyl) : base(yyl){}
}

public class QMARK : Tools.TOKEN {
    public override string yyname { get { return "QMARK"; } }
    public override int yynum { get { return 54; } }
    public QMARK(Lexer yyl) : base(yyl){}
}

public class GT_OP : Tools.TOKEN {
    public override string yyname { get { return "GT_OP"; } }
    public override int yynum { get { return 55; } }
    public GT_OP(Lexer yyl) : base(yyl){}
}

public class STRING : Tools.TOKEN {
    public override string yyname { get { return "STRING"; } }
    public override int yynum { get { return 56; } }
    public STRING(Lexer yyl) : base(yyl){}
}

public class REAL : Tools.TOKEN {
    public override string yyname { get { return "REAL"; } }
    public override int yynum { get { return 57; } }
    public REAL(Lexer yyl) : base(yyl){}
}

public class AMPERSAND : Tools.TOKEN {
    public override string yyname { get { return "AMPERSAND"; } }
    public override int yynum { get { return 58; } }
    public AMPERSAND(Lexer yyl) : base(yyl){}
}

public class INT32 : Tools.TOKEN {
    public override string yyname { get { return "INT32"; } }
    public override int yynum { get { return 59; } }
    public INT32(Lexer yyl) : base(yyl){}
}

public class SEMI : Tools.TOKEN {
    public override string yyname { get { return "SEMI"; } }
    public override int yynum { get { return 60; } }
    public SEMI(Lexer yyl) : base(yyl){}
}

public class EQ_OP : Tools.TOKEN {
    public override string yyname { get { return "EQ_OP"; } }
    public override int yynum { get { return 61; } }
    public EQ_OP(Lexer yyl) : base(yyl){}
}

public class GROUP : Tools.TOKEN {
    public override string yyname { get { return "GROUP"; } }
    public override int yynum { get { return 62; } }
    public GROUP(Lexer yyl) : base(yyl){}
}

public class READONLY : Tools.TOKEN {
    public override string yyname { get { return "READONLY"; } }
    public override int yynum { get { return 63; } }
    public READONLY(Lexer yyl) : base(yyl){}
}

public class TETA : Tools.TOKEN {
    public override string yyname { get { return "TETA"; } }
    public override int yynum { get { return 64; } }
    public TETA(Lexer yyl) : base(yyl){}
}

public class UNION : Tools.TOKEN {
    public override string yyname { get { return "UNION"; } }
    public override int yynum { get { return 65; } }
    public UNION(Lexer yyl) : base(yyl){}
}

public class ACCESS : Tools.TOKEN {
    public override string yyname { get { return "ACCESS"; } }
    public override int yynum { get { return 66; } }
    public ACCESS(Lexer yyl) : base(yyl){}
}

public class INT : Tools.TOKEN {
    public override string yyname { get { return "INT"; } }
    public override int yynum { get { return 67; } }
    public INT(Lexer yyl) : base(yyl){}
}

public class WRITEONLY : Tools.TOKEN {
    public override string yyname { get { return "WRITEONLY"; } }
    public override int yynum { get { return 68; } }
    public WRITEONLY(Lexer yyl) : base(yyl){}
}

public class UINT64 : Tools.TOKEN {
    public override string yyname { get { return "UINT64"; } }
    public override int yynum { get { return 69; } }
    public UINT64(Lexer yyl) : base(yyl){}
}

public class LT_OP : Tools.TOKEN {
    public override string yyname { get { return "LT_OP"; } }
    public override int yynum { get { return 70; } }
    public LT_OP(Lexer yyl) : base(yyl){}
}

public class RPAREN : Tools.TOKEN {
    public override string yyname { get { return "RPAREN"; } }
    public override int yynum { get { return 71; } }
    public RPAREN(Lexer yyl) : base(yyl){}
}
