/*
 * Defines token classes in the YYClass namespace, each a subclass of Tools.TOKEN that reports a
 * fixed name and a fixed number through two overridden properties. Each class passes its lexer
 * straight to the base constructor and adds no state of its own. As a result, Tools.TOKEN does all
 * the work of tying a token to the lexer that produced it.
 */
namespace YYClass
{
  using Tools;

/// <summary>
/// Numbers run from 3 for BASE to 15 for RBRACK, one per class with no gaps or repeats, and each
/// name matches its class name. Changing a number here changes which token the class claims to be
/// for any code that compares yynum.
/// </summary>
public class BASE : Tools.TOKEN {
    public override string yyname { get { return "BASE"; } }
    public override int yynum { get { return 3; } }
    /// <summary>
    /// The constructor only forwards the lexer, leaving any per-token setup to Tools.TOKEN.
    /// </summary>
    public BASE(Lexer yyl) : base(yyl){}
}  

public class THIS : Tools.TOKEN {
    public override string yyname { get { return "THIS"; } }
    public override int yynum { get { return 4; } }
    public THIS(Lexer yyl) : base(yyl){}
}  

public class NEW : Tools.TOKEN {
    public override string yyname { get { return "NEW"; } }
    public override int yynum { get { return 5; } }
    public NEW(Lexer yyl) : base(yyl){}
}  

public class ID : Tools.TOKEN {
    public override string yyname { get { return "ID"; } }
    public override int yynum { get { return 6; } }
    public ID(Lexer yyl) : base(yyl){}
}  

public class ANY : Tools.TOKEN {
    public override string yyname { get { return "ANY"; } }
    public override int yynum { get { return 7; } }
    public ANY(Lexer yyl) : base(yyl){}
}  

public class COLON : Tools.TOKEN {
    public override string yyname { get { return "COLON"; } }
    public override int yynum { get { return 8; } }
    public COLON(Lexer yyl) : base(yyl){}
}  

public class SEMICOLON : Tools.TOKEN {
    public override string yyname { get { return "SEMICOLON"; } }
    public override int yynum { get { return 9; } }
    public SEMICOLON(Lexer yyl) : base(yyl){}
}  

public class LBRACE : Tools.TOKEN {
    public override string yyname { get { return "LBRACE"; } }
    public override int yynum { get { return 10; } }
    public LBRACE(Lexer yyl) : base(yyl){}
}  

public class RBRACE : Tools.TOKEN {
    public override string yyname { get { return "RBRACE"; } }
    public override int yynum { get { return 11; } }
    public RBRACE(Lexer yyl) : base(yyl){}
}  

public class LPAREN : Tools.TOKEN {
    public override string yyname { get { return "LPAREN"; } }
    public override int yynum { get { return 12; } }
    public LPAREN(Lexer yyl) : base(yyl){}
}  

public class RPAREN : Tools.TOKEN {
    public override string yyname { get { return "RPAREN"; } }
    public override int yynum { get { return 13; } }
    public RPAREN(Lexer yyl) : base(yyl){}
}  

public class LBRACK : Tools.TOKEN {
    public override string yyname { get { return "LBRACK"; } }
    public override int yynum { get { return 14; } }
    public LBRACK(Lexer yyl) : base(yyl){}
}  

public class RBRACK : Tools.TOKEN {
    public override string yyname { get { return "RBRACK"; } }
    public override int yynum { get { return 15; } }
    public RBRACK(Lexer yyl) : base(yyl){}
}  
}
