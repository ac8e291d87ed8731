using System;
using Tools;

// The nonterminals of kDDL's grammar, named as Program.cs reads them.
public class translation_unit : SYMBOL {}
public class statement_list : SYMBOL {}
public class statement : SYMBOL {}
public class typedef_specifier : SYMBOL {}
public class value_specifier : SYMBOL {}
public class type_specifier : SYMBOL {}
public class specifier_qualifier_list : SYMBOL {}
public class struct_or_union_specifier : SYMBOL {}
public class struct_or_union : SYMBOL {}
public class struct_declaration_list : SYMBOL {}
public class struct_declaration : SYMBOL {}
public class struct_declarator_list : SYMBOL {}
public class struct_declarator : SYMBOL {}
public class declarator : SYMBOL {}
public class identifier_list : SYMBOL {}
public class attribute_list : SYMBOL {}
public class attribute_specifier : SYMBOL {}
public class access_specifier : SYMBOL {}
public class field_specifier : SYMBOL {}
public class field_value : SYMBOL {}
public class expression_specifier : SYMBOL {}
public class constant_expression : SYMBOL {}

/// <summary>
/// kDDL's parser: builds the tree that Program.cs walks, each rule in its own method. A typedef
/// records its name as soon as it is read, so that the lexer makes a later use a TYPE_NAME.
/// </summary>
public class syntax : Parser {
    static readonly Type[] typeNames = { typeof(CHAR), typeof(INT), typeof(WORD), typeof(BYTE), typeof(WYDE), typeof(TETA),
        typeof(REAL), typeof(DOUBLE), typeof(STRING), typeof(BOOL), typeof(INT8), typeof(INT16), typeof(INT32), typeof(INT64),
        typeof(UINT8), typeof(UINT16), typeof(UINT32), typeof(UINT64), typeof(SIGNED), typeof(TYPE_NAME) };
    static readonly Type[] accessModes = { typeof(READONLY), typeof(WRITEONLY), typeof(READWRITE) };
    static readonly Type[] fieldValues = { typeof(IDENTIFIER), typeof(STRING_LITERAL), typeof(CONSTANT),
        typeof(READONLY), typeof(WRITEONLY), typeof(READWRITE) };
    // binary operators, from the lowest precedence up
    static readonly Type[][] operators = { new[] { typeof(OR_OP) }, new[] { typeof(AND_OP) }, new[] { typeof(BAR) },
        new[] { typeof(CARET) }, new[] { typeof(AMPERSAND) }, new[] { typeof(EQ_OP), typeof(NE_OP) },
        new[] { typeof(LT_OP), typeof(GT_OP), typeof(LE_OP), typeof(GE_OP) } };

    public syntax() : base(new tokens()) {}

    bool IsAny(params Type[] types) {
        return Peek() != null && Array.IndexOf(types, Peek().GetType()) >= 0;
    }

    TOKEN TakeAny(params Type[] types) {
        if (!IsAny(types)) Fail();
        return Take<TOKEN>();
    }

    // translation_unit: statement_list
    protected override SYMBOL Start() {
        return Node<translation_unit>(StatementList());
    }

    // statement_list: statement | statement_list statement
    statement_list StatementList() {
        statement_list list = Node<statement_list>(Statement());
        while (Peek() != null) list = Node<statement_list>(list, Statement());
        return list;
    }

    // statement: typedef_specifier SEMI | value_specifier SEMI
    statement Statement() {
        SYMBOL specifier = Is<TYPEDEF>() ? (SYMBOL)TypedefSpecifier() : ValueSpecifier();
        return Node<statement>(specifier, Take<SEMI>());
    }

    // typedef_specifier: TYPEDEF specifier_qualifier_list declarator
    typedef_specifier TypedefSpecifier() {
        typedef_specifier typedef = Node<typedef_specifier>(Take<TYPEDEF>(), SpecifierQualifierList(), Declarator());
        TOKEN name = (TOKEN)typedef.kids[2].kids[0];
        parser.Program.typedefs[name.yytext] = name;
        return typedef;
    }

    // value_specifier: [LOCAL | GLOBAL] type_specifier IDENTIFIER [LBRACK CONSTANT RBRACK] ASSIGN LBRACE attribute_list RBRACE
    //                | REMOTE IDENTIFIER ASSIGN LBRACE identifier_list RBRACE
    value_specifier ValueSpecifier() {
        if (Is<REMOTE>())
            return Node<value_specifier>(Take<REMOTE>(), Take<IDENTIFIER>(), Take<ASSIGN>(), Take<LBRACE>(), IdentifierList(), Take<RBRACE>());
        value_specifier value = Node<value_specifier>();
        if (Is<LOCAL>() || Is<GLOBAL>()) value.kids.Add(Take<TOKEN>());
        if (!IsAny(typeNames)) Fail();
        value.kids.Add(TypeSpecifier());
        value.kids.Add(Take<IDENTIFIER>());
        if (Is<LBRACK>()) value.kids.AddRange(new SYMBOL[] { Take<LBRACK>(), Take<CONSTANT>(), Take<RBRACK>() });
        value.kids.AddRange(new SYMBOL[] { Take<ASSIGN>(), Take<LBRACE>(), AttributeList(), Take<RBRACE>() });
        return value;
    }

    // specifier_qualifier_list: type_specifier | type_specifier specifier_qualifier_list
    specifier_qualifier_list SpecifierQualifierList() {
        specifier_qualifier_list list = Node<specifier_qualifier_list>(TypeSpecifier());
        if (IsAny(typeNames) || Is<STRUCT>() || Is<UNION>()) list.kids.Add(SpecifierQualifierList());
        return list;
    }

    // type_specifier: CHAR | INT | ... | SIGNED | TYPE_NAME | struct_or_union_specifier
    type_specifier TypeSpecifier() {
        if (Is<STRUCT>() || Is<UNION>()) return Node<type_specifier>(StructOrUnionSpecifier());
        return Node<type_specifier>(TakeAny(typeNames));
    }

    // struct_or_union_specifier: struct_or_union LBRACE struct_declaration_list RBRACE
    struct_or_union_specifier StructOrUnionSpecifier() {
        return Node<struct_or_union_specifier>(Node<struct_or_union>(Take<TOKEN>()), Take<LBRACE>(), StructDeclarationList(), Take<RBRACE>());
    }

    // struct_declaration_list: struct_declaration | struct_declaration struct_declaration_list
    struct_declaration_list StructDeclarationList() {
        struct_declaration_list list = Node<struct_declaration_list>(StructDeclaration());
        if (!Is<RBRACE>()) list.kids.Add(StructDeclarationList());
        return list;
    }

    // struct_declaration: specifier_qualifier_list struct_declarator_list SEMI
    // struct_declarator_list: struct_declarator
    struct_declaration StructDeclaration() {
        return Node<struct_declaration>(SpecifierQualifierList(), Node<struct_declarator_list>(StructDeclarator()), Take<SEMI>());
    }

    // struct_declarator: declarator | declarator COLON constant_expression | COLON constant_expression
    struct_declarator StructDeclarator() {
        struct_declarator declarator = Is<COLON>() ? Node<struct_declarator>() : Node<struct_declarator>(Declarator());
        if (Is<COLON>()) declarator.kids.AddRange(new SYMBOL[] { Take<COLON>(), ConstantExpression() });
        return declarator;
    }

    // declarator: IDENTIFIER
    declarator Declarator() {
        return Node<declarator>(Take<IDENTIFIER>());
    }

    // identifier_list: IDENTIFIER | identifier_list COMMA IDENTIFIER
    identifier_list IdentifierList() {
        identifier_list list = Node<identifier_list>(Take<IDENTIFIER>());
        while (Is<COMMA>()) list = Node<identifier_list>(list, Take<COMMA>(), Take<IDENTIFIER>());
        return list;
    }

    // attribute_list: attribute | attribute_list COMMA attribute
    attribute_list AttributeList() {
        attribute_list list = Node<attribute_list>(Attribute());
        while (Is<COMMA>()) list = Node<attribute_list>(list, Take<COMMA>(), Attribute());
        return list;
    }

    // attribute: attribute_specifier | field_specifier | expression_specifier
    // attribute_specifier: GROUP IDENTIFIER | ACCESS access_specifier [IDENTIFIER IDENTIFIER] (get and set functions)
    // field_specifier: IDENTIFIER field_value
    // expression_specifier: constant_expression
    SYMBOL Attribute() {
        if (Is<GROUP>()) return Node<attribute_specifier>(Take<GROUP>(), Take<IDENTIFIER>());
        if (Is<ACCESS>()) {
            attribute_specifier access = Node<attribute_specifier>(Take<ACCESS>(), Node<access_specifier>(TakeAny(accessModes)));
            if (Is<IDENTIFIER>()) access.kids.AddRange(new SYMBOL[] { Take<IDENTIFIER>(), Take<IDENTIFIER>() });
            return access;
        }
        if (Is<IDENTIFIER>()) return Node<field_specifier>(Take<IDENTIFIER>(), Node<field_value>(TakeAny(fieldValues)));
        return Node<expression_specifier>(ConstantExpression());
    }

    // constant_expression: binary | binary QMARK constant_expression COLON constant_expression
    constant_expression ConstantExpression() {
        constant_expression expression = Binary(0);
        if (Is<QMARK>()) expression = Node<constant_expression>(expression, Take<QMARK>(), ConstantExpression(), Take<COLON>(), ConstantExpression());
        return expression;
    }

    // binary: the operators of one level, left to right, over the next level up
    constant_expression Binary(int level) {
        if (level == operators.Length) return Primary();
        constant_expression expression = Binary(level + 1);
        while (IsAny(operators[level])) expression = Node<constant_expression>(expression, Take<TOKEN>(), Binary(level + 1));
        return expression;
    }

    // primary: CONSTANT | IDENTIFIER | LPAREN constant_expression RPAREN
    constant_expression Primary() {
        if (Is<LPAREN>()) return Node<constant_expression>(Take<LPAREN>(), ConstantExpression(), Take<RPAREN>());
        return Node<constant_expression>(TakeAny(typeof(CONSTANT), typeof(IDENTIFIER)));
    }
}
