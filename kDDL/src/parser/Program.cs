namespace parser
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using Tools;

  class Program
  {
	 /// <summary>
	 /// Printed name by name only when the parse ends in an error symbol; nothing in this class
	 /// adds entries to it.
	 /// </summary>
	 public static Dictionary<string, TOKEN> typedefs = new Dictionary<string, TOKEN>();
    static string fileName = null;
	 static StreamWriter cout;
	 static StreamWriter hout;
	 /// <summary>
	 /// Base for attribute indexes: a value's first attribute gets 16, the next 17, and so on, both
	 /// in the F_ macros and in the emitted Enum initialisers.
	 /// </summary>
	 static int kDbCoreAttributeCount = 16;
	 /// <summary>
	 /// Set by the -lib option; it switches the init file to initDB.c with a void initDB() body
	 /// instead of dbInit.c with STATUS dbInit(string owner).
	 /// </summary>
	 static bool libInit = false;

    /// <summary>
    /// Depth-first preorder search that returns the first symbol, starting with root itself, whose
    /// exact runtime type equals type; subclasses do not match, and null means nothing in the
    /// subtree matched.
    /// </summary>
    public static SYMBOL Search(SYMBOL root, Type type)
    {
      if (type == root.GetType()) return root;
      else foreach (SYMBOL kid in root.kids) { SYMBOL token; if ((token = Search(kid, type)) != null) return token; }
      return null;
    }

	 /// <summary>
	 /// Every value name in parse order, across the whole file; emit writes them into this module's
	 /// init-file record and into the dbRegister calls.
	 /// </summary>
	 public static List<string> values = new List<string>();
	 /// <summary>
	 /// Attributes of the value being parsed, keyed by attribute name, with the token that carries
	 /// the attribute's value. Dictionary.Add throws ArgumentException if one value repeats an
	 /// attribute name.
	 /// </summary>
	 public static Dictionary<string, TOKEN> attributes = new Dictionary<string, TOKEN>();

	 /// <summary>
	 /// Echoes the token text plus a trailing space to the .c file and returns the same text; the
	 /// prefix argument is not read.
	 /// </summary>
	 static string identifier(SYMBOL s, string prefix)
	 {
	 	 cout.Write(((TOKEN)s).yytext + " ");
	 	 return ((TOKEN)s).yytext;
	 }

	 /// <summary>
	 /// When the first child is an identifier, stores its text as the attribute name and the first
	 /// child of the second child as the token that holds the value.
	 /// </summary>
	 static void fieldSpecifier(SYMBOL root, string prefix)
	 {
       SYMBOL prim = (SYMBOL)root.kids[0];

		 if (prim.GetType() == typeof(IDENTIFIER))	attributes.Add(((TOKEN)prim).yytext, (TOKEN)((SYMBOL)root.kids[1]).kids[0]);
	 }

	 /// <summary>
	 /// A GROUP specifier is stored under its own token text, with the second child as its value.
	 /// An ACCESS specifier is always stored under "access", holding the mode token (READONLY,
	 /// WRITEONLY or READWRITE).
	 /// </summary>
	 static void attributeSpecifier(SYMBOL root, string prefix)
	 {
       SYMBOL prim = (SYMBOL)root.kids[0];

		 if (prim.GetType() == typeof(GROUP))	attributes.Add(((TOKEN)prim).yytext, (TOKEN)root.kids[1]);
		 else
		 if (prim.GetType() == typeof(ACCESS))	// Access is actually [ , ] means specify get and set must be member of group
		 {
			 prim = (SYMBOL)root.kids[1];
			 attributes.Add("access", (TOKEN)prim.kids[0]);

			 // specify get and optional set functions
			 if (root.kids.Count == 4)
			 {
	         // With four children, the third child names the get function, and a set function is
	         // taken from the fourth child only when the mode is READWRITE; any other mode leaves
	         // setFunction null.
	         Type type;
				 type = prim.kids[0].GetType();
				 prim = (SYMBOL)root.kids[2];
				 getFunction = ((TOKEN)prim).yytext;
				 if (type == typeof(READWRITE))
					 setFunction = ((TOKEN)root.kids[3]).yytext;
			 }
		 }
	 }

	 static void constantExpression(SYMBOL root)
	 {
	 }

	 /// <summary>
	 /// Only constant_expression children are dispatched, and constantExpression adds no attribute
	 /// and writes nothing, so expression specifiers leave no trace in the output.
	 /// </summary>
	 static void expressionSpecifier(SYMBOL root, string prefix)
	 {
       SYMBOL prim = (SYMBOL)root.kids[0];

		 if (prim.GetType() == typeof(constant_expression))
			 constantExpression(prim);
	 }

	 /// <summary>
	 /// Resets the attribute state and then walks the list. Each nested attribute_list level clears
	 /// again through its recursive call, so entries survive only because a nested list is visited
	 /// before this level's own specifiers.
	 /// </summary>
	 static void attributeList(SYMBOL root, string prefix)
	 {
		 attributes.Clear();
		 getFunction = null;
		 setFunction = null;

       foreach (SYMBOL s in root.kids)
		 {
			 if (s.GetType()==typeof(attribute_list))			attributeList(s, prefix);
			 else if (s.GetType()==typeof(attribute_specifier))		attributeSpecifier(s, "");
			 else if (s.GetType()==typeof(field_specifier))			fieldSpecifier(s, "");
			 else if (s.GetType()==typeof(expression_specifier))	expressionSpecifier(s, "");
		 }
	 }

	 /// <summary>
	 /// Writes each identifier as a quoted, comma-terminated C string. Recursing into nested lists
	 /// first keeps them in source order for a left-recursive list.
	 /// </summary>
	 static void identifierListStrings(SYMBOL root)
    {
       foreach (SYMBOL s in root.kids)
       {
			 if (s.GetType()==typeof(identifier_list))				identifierListStrings(s);
			 else if (s.GetType()==typeof(IDENTIFIER))	cout.WriteLine("   \"" + ((TOKEN)s).yytext + "\",");
		 }
	 }

	 /// <summary>
	 /// Writes one byte field per identifier to the given writer, so the .c definition and the .h
	 /// extern declaration of an Enum struct get the same field order.
	 /// </summary>
	 static void identifierListFields(SYMBOL root, StreamWriter wr)
    {
       foreach (SYMBOL s in root.kids)
       {
			 if (s.GetType()==typeof(identifier_list))			identifierListFields(s, wr);
			 else if (s.GetType()==typeof(IDENTIFIER))	wr.WriteLine("   byte " + ((TOKEN)s).yytext + ";");
		 }
	 }

	 /// <summary>
	 /// Array length text from the bracketed constant; null means the value is a scalar.
	 /// </summary>
	 static string arraySize;
	 /// <summary>
	 /// Type name of the value. It holds "TYPE_REMOTE" for remote values, and it is rewritten to
	 /// "buffer" for string arrays before the defn switch reads it.
	 /// </summary>
	 static string valueType;
	 static string valueName;
	 static string groupName;
	 static string accessValue;
	 static string getFunction;
	 static string setFunction;
	 /// <summary>
	 /// Set only for the REMOTE modifier; a non-null value makes the defn use a null value pointer
	 /// and the Attribute_Decl name table.
	 /// </summary>
	 static TOKEN typeModifier;

	 /// <summary>
	 /// Handles one value declaration. It reads the children in source order, so the IDENTIFIER
	 /// child must set valueName before the identifier_list or attribute_list branches use it in
	 /// the names they generate. It ends by writing the ddl_value_defn, the ddl_value wrapper and
	 /// the exported word handle.
	 /// </summary>
	 static void valueSpecifier(SYMBOL root, string prefix)
    {
       arraySize = null;
       valueType = "";
       valueName = "";
		 typeModifier = null;
       foreach (SYMBOL s in root.kids)
       {
			if (s.GetType()==typeof(REMOTE)) { typeModifier = (TOKEN)s; valueType = "TYPE_REMOTE"; }
			else if (s.GetType()==typeof(LBRACK)) { continue; }
			else if (s.GetType()==typeof(CONSTANT)) arraySize = ((TOKEN)s).yytext;
			else if (s.GetType()==typeof(RBRACK)) { continue; }
			else if (s.GetType()==typeof(type_specifier)) valueType = ((TOKEN)s.kids[0]).yytext;
			else if (s.GetType()==typeof(IDENTIFIER))
			{
				valueName = ((TOKEN)s).yytext;
				values.Add(valueName);

				// Opens an include guard named after the value in the header; the identifier_list
				// and attribute_list branches both write the matching #endif.
				hout.WriteLine(string.Format("// {0}", valueName));
				hout.WriteLine(string.Format("#ifndef __{0}", valueName));
				hout.WriteLine(string.Format("#define __{0}", valueName));
			}
			else if (s.GetType()==typeof(identifier_list))
			{
				// This branch writes the value's identifiers as a string table plus a byte-field
				// Enum struct to both outputs; the REMOTE defn later points at this Attribute_Decl
				// table.
				hout.WriteLine(string.Format("extern const word {0};", valueName));

				cout.WriteLine(string.Format("static const string {0}_Attribute_Decl[] =", valueName));
				cout.WriteLine("   {");
				identifierListStrings(s);
				cout.WriteLine("   };");
				cout.WriteLine();

				cout.WriteLine(string.Format("struct {0}Enum", valueName));
				cout.WriteLine("   {");
				identifierListFields(s, cout);
				cout.Write("   }");
				cout.WriteLine(string.Format(" {0}Enum;", valueName));
				cout.WriteLine();

				hout.WriteLine(string.Format("extern struct {0}Enum", valueName));
				hout.WriteLine("   {");
				identifierListFields(s, hout);
				hout.Write("   }");
				hout.WriteLine(string.Format(" {0}Enum;", valueName));
				hout.WriteLine(string.Format("#endif//__{0}", valueName));
				hout.WriteLine();


			}
			else if (s.GetType()==typeof(attribute_list))
			{
				// Fills attributes and get/set first, then declares the storage. A scalar gets
				// {type} name_value. A string array gets a byte buffer, with the type switched to
				// "buffer" so the defn reports TYPE_STRINGBUF. Any other array gets {type}
				// name_value[size].
				attributeList(s, prefix);
				if (arraySize == null)
					cout.WriteLine(string.Format("static {0} {1}_value;", valueType, valueName));
				else if (valueType == "string")
				{ valueType = "buffer"; cout.WriteLine(string.Format("static byte {1}_value[{2}];", valueType, valueName, arraySize)); }
				else cout.WriteLine(string.Format("static {0} {1}_value[{2}];", valueType, valueName, arraySize));


				// For each attribute, writes a constant holding its value and a ddl_attribute
				// struct {type code, name, pointer to that constant}, matching the field order of
				// the struct declared in emit.
				prefix = "   ";
				foreach (string attributeName in attributes.Keys)
				{
					Type type = attributes[attributeName].GetType();

					// Identifiers and string literals both become quoted C strings, access modes
					// become bytes, and numeric constants take the value's own type. For example,
					// an int value speed with max 100 gets static const int speed_max_value =
					// 100;.
					if (type == typeof(IDENTIFIER))	
						cout.WriteLine(string.Format("static const char *const {0}_{1}_value = \"{2}\";", valueName, attributeName, attributes[attributeName].yytext));

					else if (type == typeof(READONLY) || type == typeof(WRITEONLY) || type == typeof(READWRITE))
						cout.WriteLine(string.Format("static const byte {0}_{1}_value = {2};", valueName, attributeName, attributes[attributeName].yytext));
					else if (type == typeof(STRING_LITERAL))
						cout.WriteLine(string.Format("static const char *const {0}_{1}_value = \"{2}\";", valueName, attributeName, attributes[attributeName].yytext));
					else if (type == typeof(CONSTANT))
						cout.WriteLine(string.Format("static const {3} {0}_{1}_value = {2};", valueName, attributeName, attributes[attributeName].yytext, valueType));

					cout.WriteLine(string.Format("static const struct ddl_attribute {0}_{1}_field =", valueName, attributeName));
					cout.WriteLine(prefix + "{");
					// The keys "access" and "group" take fixed type codes; every other attribute
					// is typed by its token, and a CONSTANT is typed by the value's declared type.
					switch(attributeName)
					{
					case "group":
						cout.WriteLine(prefix + "TYPE_GROUP,");
						break;
					case "access":
						cout.WriteLine(prefix + "TYPE_ACCESS,");
						break;
					default:
						if (type == typeof(IDENTIFIER))	
							cout.WriteLine(prefix + "TYPE_STRINGREF,");
						else if (type == typeof(READONLY) || type == typeof(WRITEONLY) || type == typeof(READWRITE))
							cout.WriteLine(prefix + "TYPE_BYTE,");
						else if (type == typeof(STRING_LITERAL))
							cout.WriteLine(prefix + "TYPE_STRINGREF,");
						else if (type == typeof(CONSTANT))
							switch (valueType)
							{
							case "char": cout.WriteLine(prefix + "TYPE_CHAR,"); break;
							case "int": cout.WriteLine(prefix + "TYPE_INT,"); break;
							case "word": cout.WriteLine(prefix + "TYPE_WORD,"); break;
							case "byte": cout.WriteLine(prefix + "TYPE_BYTE,"); break;
							case "wyde": cout.WriteLine(prefix + "TYPE_WYDE,"); break;
							case "teta": cout.WriteLine(prefix + "TYPE_TETA,"); break;
							case "real": cout.WriteLine(prefix + "TYPE_REAL,"); break;
							case "string": cout.WriteLine(prefix + "TYPE_STRINGREF,"); break;
							case "bool": cout.WriteLine(prefix + "TYPE_BOOL,"); break;

							case "Int8": cout.WriteLine(prefix + "TYPE_INT8,"); break;
							case "Int16": cout.WriteLine(prefix + "TYPE_INT16,"); break;
							case "Int32": cout.WriteLine(prefix + "TYPE_INT32,"); break;
							case "Int64": cout.WriteLine(prefix + "TYPE_INT64,"); break;
							case "UInt8": cout.WriteLine(prefix + "TYPE_UINT8,"); break;
							case "UInt16": cout.WriteLine(prefix + "TYPE_UINT16,"); break;
							case "UInt32": cout.WriteLine(prefix + "TYPE_UINT32,"); break;
							case "UInt64": cout.WriteLine(prefix + "TYPE_UINT64,"); break;
							case "double": cout.WriteLine(prefix + "TYPE_DOUBLE,"); break;
							default:
								// Any type not listed, such as a typedef name, is written
								// unchanged as the type code.
								cout.WriteLine(prefix + string.Format("{0},", valueType));
								break;
							}
						break;
					}
					cout.WriteLine(prefix + string.Format("\"{0}\",", attributeName));
					cout.WriteLine(prefix + string.Format("&{0}_{1}_value,", valueName, attributeName));
					cout.WriteLine(prefix + "};");
					cout.WriteLine();
				}

				// The table and the F_ macros come from the same unmodified dictionary, so slot
				// order and index numbers line up. For example, attributes min and max on value
				// speed give F_SPEED_MIN 16 and F_SPEED_MAX 17, with the table slots in that
				// order.
				cout.WriteLine(string.Format("static const struct ddl_attribute *const {0}_Attribute_Table[] =", valueName));
				cout.WriteLine(prefix + "{");

				int count = 0;
				hout.WriteLine(string.Format("extern const word {0};", valueName));
				foreach (string attributeName in attributes.Keys)
				{
					hout.WriteLine(string.Format("#define F_{0}_{1} {2}", valueName.ToUpper(), attributeName.ToUpper(), kDbCoreAttributeCount+count++));
					cout.WriteLine(prefix + string.Format("&{0}_{1}_field,", valueName, attributeName));
				}
				cout.WriteLine(prefix + "};");
				cout.WriteLine();
				hout.WriteLine();

				// Defines a const struct that has one byte field per attribute, initialised with
				// the same 16-based indexes as the F_ macros, so C code can write speedEnum.max
				// instead of the macro.
				cout.WriteLine(string.Format("const struct {0}Enum", valueName));
				cout.WriteLine("   {");
				foreach (string attributeName in attributes.Keys)
				{
					cout.WriteLine(string.Format("   byte {0};", attributeName));
				}
				cout.Write("   }");
				cout.Write(string.Format(" {0}Enum = ", valueName));
				cout.Write("{");
				count = 0;
				foreach (string attributeName in attributes.Keys)
				{
					cout.Write(string.Format(" {0},", kDbCoreAttributeCount+count++));
				}
				cout.WriteLine(" };");
				cout.WriteLine();

				hout.WriteLine(string.Format("extern const struct {0}Enum", valueName));
				hout.WriteLine("   {");
				foreach (string attributeName in attributes.Keys)
				{
					hout.WriteLine(string.Format("   byte {0};", attributeName));
				}
				hout.Write("   }");
				hout.WriteLine(string.Format(" {0}Enum;", valueName));
				hout.WriteLine(string.Format("#endif//__{0}", valueName));
				hout.WriteLine();

			}

       }
		 // Prototypes for the accessor functions named by the access specifier; the defn below
		 // stores their addresses.
		 if (getFunction != null)
			 cout.WriteLine(string.Format("STATUS {0}(OBJECT, bool, byte);", getFunction));
		 if (setFunction != null)
			 cout.WriteLine(string.Format("STATUS {0}(OBJECT, bool, byte);", setFunction));

		 prefix = "   ";
		 // Field order here follows struct ddl_value_defn in emit: value pointer, type, size,
		 // count, ident, get, set, attributeCount, attributeTable.
		 cout.WriteLine(string.Format("static const struct ddl_value_defn {0}_defn =", valueName));
		 cout.WriteLine(prefix + "{");
		 if (typeModifier!=null && typeModifier.GetType() == typeof(REMOTE))
			 cout.WriteLine(prefix + "((void *)0),");
		 else
		 	cout.WriteLine(prefix + string.Format("&{0}_value,", valueName));

		 switch (valueType)
		 {
		 // Remote values carry no local storage, so they report size 0.
		 case "TYPE_REMOTE":
		 	cout.WriteLine(prefix + "TYPE_REMOTE,");
		 	cout.WriteLine(prefix + "0,");
		 	break;
		 case "char": cout.WriteLine(prefix + "TYPE_CHAR,"); cout.WriteLine(prefix + "sizeof(char),"); break;
		 case "int": cout.WriteLine(prefix + "TYPE_INT,"); cout.WriteLine(prefix + "sizeof(int),"); break;
		 case "word": cout.WriteLine(prefix + "TYPE_WORD,"); cout.WriteLine(prefix + "sizeof(word),"); break;
		 case "byte": cout.WriteLine(prefix + "TYPE_BYTE,"); cout.WriteLine(prefix + "sizeof(byte),"); break;
		 case "wyde": cout.WriteLine(prefix + "TYPE_WYDE,"); cout.WriteLine(prefix + "sizeof(wyde),"); break;
		 case "teta": cout.WriteLine(prefix + "TYPE_TETA,"); cout.WriteLine(prefix + "sizeof(teta),"); break;
		 case "real": cout.WriteLine(prefix + "TYPE_REAL,"); cout.WriteLine(prefix + "sizeof(real),"); break;
		 case "string": cout.WriteLine(prefix + "TYPE_STRINGREF,"); cout.WriteLine(prefix + "sizeof(string),") ; break;
		 case "buffer": cout.WriteLine(prefix + "TYPE_STRINGBUF,"); cout.WriteLine(prefix + "sizeof(byte),"); break;
		 case "bool": cout.WriteLine(prefix + "TYPE_BOOL,"); cout.WriteLine(prefix + "sizeof(bool),"); break;

		 case "Int8": cout.WriteLine(prefix + "TYPE_INT8,"); cout.WriteLine(prefix + "sizeof(Int8),"); break;
		 case "Int16": cout.WriteLine(prefix + "TYPE_INT16,"); cout.WriteLine(prefix + "sizeof(Int16),"); break;
		 case "Int32": cout.WriteLine(prefix + "TYPE_INT32,"); cout.WriteLine(prefix + "sizeof(Int32),"); break;
		 case "Int64": cout.WriteLine(prefix + "TYPE_INT64,"); cout.WriteLine(prefix + "sizeof(Int64),"); break;
		 case "UInt8": cout.WriteLine(prefix + "TYPE_UINT8,"); cout.WriteLine(prefix + "sizeof(UInt8),"); break;
		 case "UInt16": cout.WriteLine(prefix + "TYPE_UINT16,"); cout.WriteLine(prefix + "sizeof(UInt16),"); break;
		 case "UInt32": cout.WriteLine(prefix + "TYPE_UINT32,"); cout.WriteLine(prefix + "sizeof(UInt32),"); break;
		 case "UInt64": cout.WriteLine(prefix + "TYPE_UINT64,"); cout.WriteLine(prefix + "sizeof(UInt64),"); break;
		 case "double": cout.WriteLine(prefix + "TYPE_DOUBLE,"); cout.WriteLine(prefix + "sizeof(double),"); break;

		 default:
		 	// Typedef'd types use the Type_<name> macro that typedefSpecifier writes, with sizeof
		 	// of the typedef.
		 	cout.WriteLine(prefix + string.Format("Type_{0},", valueType));
		 	cout.WriteLine(prefix + string.Format("sizeof({0}),", valueType));
		 	break;
		 }
			// Element count is the array size text, or 0 for a scalar.
			cout.WriteLine(prefix + string.Format("{0},", arraySize==null?"0":arraySize));
		 	cout.WriteLine(prefix + string.Format("\"{0}\",", valueName));

		 	cout.WriteLine(prefix + (getFunction==null?"0,":string.Format("&{0},", getFunction)));
		 	cout.WriteLine(prefix + (setFunction==null?"0,":string.Format("&{0},", setFunction)));
		 	// The count is taken from attributes even for REMOTE values, whose table slot then
		 	// holds the cast Attribute_Decl string array.
		 	cout.WriteLine(prefix + string.Format("{0},", attributes.Count));
		 if (typeModifier!=null && typeModifier.GetType() == typeof(REMOTE))
		 	cout.WriteLine(prefix + string.Format("(void *) {0}_Attribute_Decl,", valueName));
		 else
		 	cout.WriteLine(prefix + string.Format("{0}_Attribute_Table,", valueName));

		 cout.WriteLine(prefix + "};");

		 prefix = "   ";
		 // Wraps the defn in a ddl_value and exports its address cast to word under the value's
		 // own name; the header's extern const word declares this symbol, and the init file passes
		 // it to dbRegister.
		 cout.WriteLine(string.Format("static struct ddl_value ddl_{0} =", valueName));
		 cout.WriteLine(prefix + "{");
		 cout.WriteLine(prefix + string.Format("&{0}_defn,", valueName));
		 cout.WriteLine(prefix + "};");

		 cout.WriteLine(string.Format("const word {0} =(word) &ddl_{0};", valueName));
		 cout.WriteLine();
	 }


	 /// <summary>
	 /// Writes the type specifiers of a member declaration in order, recursing through the
	 /// right-recursive qualifier list.
	 /// </summary>
	 static void specifierQualifierList(SYMBOL root, string prefix)
	 {
      // specifier_qualifier_list: type_specifier | type_specifier specifier_qualifier_list
       foreach (SYMBOL t in root.kids)
       {
			 switch (t.yyname)
			 {
				 case "type_specifier":
				 	typeSpecifier(t, prefix);
				 		break;
				 case "specifier_qualifier_list":
						specifierQualifierList(t, prefix);
						break;
			 }
		 }
	 }

	 /// <summary>
	 /// Writes one struct member: its type, then its declarator names, then a semicolon and a line
	 /// break.
	 /// </summary>
	 static void structDeclaration(SYMBOL root, string prefix)
	 {
       foreach (SYMBOL s in root.kids)
       {
			 switch (s.yyname)
			 {
				 case "struct_declarator_list":
						structDeclaratorList(s, prefix);
						break;
				 case "specifier_qualifier_list":
						specifierQualifierList(s, prefix);
						break;
				 case "SEMI":
					 cout.WriteLine(";");
					 break;
			 }
		 }
	 }

	 /// <summary>
	 /// Reads only the first child, a struct_declarator, and writes the first token of its
	 /// declarator. COLON, and any width after it, produce no output.
	 /// </summary>
	 static void structDeclaratorList(SYMBOL root, string prefix)
	 {
       // struct_declarator: declarator | declarator COLON constant_expression | COLON constant_expression;
       SYMBOL s1 = (SYMBOL)root.kids[0];
       foreach (SYMBOL s in s1.kids)
       {
			 switch (s.yyname)
			 {
				 case "declarator":
					cout.Write(string.Format("{0} ", ((TOKEN)s.kids[0]).yytext));
					break;
				 case "COLON":
					break;
			 }
		 }
	 }

	 /// <summary>
	 /// Handles the first declaration through the first child, then recurses on the second child
	 /// for the rest of the list.
	 /// </summary>
	 static void structDeclarationList(SYMBOL root, string prefix)
	 {
       SYMBOL s1 = (SYMBOL)root.kids[0];
       foreach (SYMBOL s in s1.kids)
       {
			 switch (s.yyname)
			 {
				 case "specifier_qualifier_list":
						specifierQualifierList(s, prefix);
						break;
				 case "struct_declarator_list":
						structDeclaratorList(s, prefix);
						break;
				 case "SEMI":
					 cout.WriteLine(";");
					 break;
			 }
		 }
		 // the rest of the list: struct_declaration struct_declaration_list
		 if (root.kids.Count > 1) structDeclarationList((SYMBOL)root.kids[1], prefix);
	 }

	 /// <summary>
	 /// Takes the third child as the member list. It writes an anonymous struct body and leaves the
	 /// closing brace open for the typedef name that follows.
	 /// </summary>
	 static void structSpecifier(SYMBOL root, string prefix)
	 {
		 cout.WriteLine("struct ");
		 prefix = "   ";
		 cout.WriteLine(prefix + "{");
       // struct_declaration_list: struct_declaration | struct_declaration struct_declaration_list
       SYMBOL s2 = (SYMBOL)root.kids[2];
       foreach (SYMBOL s in s2.kids)
       {
			 switch (s.yyname)
			 {
				 case "struct_declaration_list":
						structDeclarationList(s, prefix);
						break;
				 case "struct_declaration":
						structDeclaration(s, prefix);
						break;
			 }
		 }

		 cout.Write(prefix + "} ");
	 }

	 /// <summary>
	 /// Expands an inline struct definition; otherwise writes the type's token text followed by a
	 /// space.
	 /// </summary>
	 static void typeSpecifier(SYMBOL s, string prefix)
    {
		 
		 if (((SYMBOL)s.kids[0]).yyname == "struct_or_union_specifier")
			 structSpecifier((SYMBOL)s.kids[0], prefix);
		 else
       cout.Write(string.Format("{0} ", ((TOKEN)s.kids[0]).yytext));
    }

	 /// <summary>
	 /// Next number for a Type_&lt;name&gt; macro. emit sets it to 20, just past TYPE_ACCESS,
	 /// before any statement is walked.
	 /// </summary>
	 static int typedefCount;
	 /// <summary>
	 /// Writes typedef &lt;type&gt; &lt;name&gt;; to the .c file, with the name taken from the
	 /// first token of the third child, and numbers it. For example, the first typedef Point yields
	 /// #define Type_Point 20 and the second one 21.
	 /// </summary>
	 static void typedefSpecifier(SYMBOL root, string prefix)
    {
       cout.Write("typedef ");

       // specifier_qualifier_list
       SYMBOL s1 = (SYMBOL)root.kids[1];
       foreach (SYMBOL s in s1.kids)
       {
			 switch (s.yyname)
			 {
				 case "type_specifier":
					typeSpecifier(s, prefix);
				 break;
			 }
		 }

       SYMBOL s2 = (SYMBOL)root.kids[2];
		 cout.WriteLine(string.Format("{0};", ((TOKEN)s2.kids[0]).yytext));
		 cout.WriteLine(string.Format("#define Type_{0} {1}", ((TOKEN)s2.kids[0]).yytext, typedefCount++));
       cout.WriteLine();
	 }

    /// <summary>
    /// Dispatches typedef and value statements; any other statement kind writes nothing.
    /// </summary>
    static void statement(SYMBOL root, string prefix)
    {
       foreach (SYMBOL s in root.kids)
       {
			 switch (s.yyname)
			 {
				 case "typedef_specifier":
					typedefSpecifier(s, "");
				 break;
				 case "value_specifier":
					valueSpecifier(s, "");
				 break;
			 }
		 }
	 }

    /// <summary>
    /// Walks a left-recursive statement list, visiting nested lists before this level's statement
    /// so output follows source order.
    /// </summary>
    static void statementList(SYMBOL root, string prefix)
    {
		 foreach (SYMBOL s in root.kids)
         	if (s.GetType()==typeof(statement_list))	statementList(s, prefix);
				else if (s.GetType()==typeof(statement))		statement(s, prefix);
	 }

    /// <summary>
    /// Writes the shared prelude (type codes, access mode macros, C typedefs and the three
    /// descriptor structs), then the statements. Last, it regenerates the init file.
    /// </summary>
    static void emit(SYMBOL root)
	 {
		 int tcount = 0;
		 // Type codes run from TYPE_UNDEF 0 to TYPE_ACCESS 19; the switches in valueSpecifier
		 // write these names into the descriptors.
		 cout.WriteLine("#define TYPE_UNDEF     {0}", tcount++);
		 cout.WriteLine("#define TYPE_REMOTE    {0}", tcount++);
		 cout.WriteLine("#define TYPE_CHAR      {0}", tcount++);
		 cout.WriteLine("#define TYPE_INT       {0}", tcount++);
		 cout.WriteLine("#define TYPE_WORD      {0}", tcount++);
		 cout.WriteLine("#define TYPE_BYTE      {0}", tcount++);
		 cout.WriteLine("#define TYPE_WYDE      {0}", tcount++);
		 cout.WriteLine("#define TYPE_TETA      {0}", tcount++);
		 cout.WriteLine("#define TYPE_REAL      {0}", tcount++);
		 cout.WriteLine("#define TYPE_STRINGREF {0}", tcount++);
		 cout.WriteLine("#define TYPE_STRINGBUF {0}", tcount++);
		 cout.WriteLine("#define TYPE_BOOL      {0}", tcount++);
	    cout.WriteLine("#define TYPE_INT8      {0}", tcount++);
	    cout.WriteLine("#define TYPE_INT16     {0}", tcount++);
	    cout.WriteLine("#define TYPE_INT32     {0}", tcount++);
	    cout.WriteLine("#define TYPE_UINT8     {0}", tcount++);
	    cout.WriteLine("#define TYPE_UINT16    {0}", tcount++);
	    cout.WriteLine("#define TYPE_UINT32    {0}", tcount++);
    	 cout.WriteLine("#define TYPE_GROUP     {0}", tcount++);
    	 cout.WriteLine("#define TYPE_ACCESS    {0}", tcount++);
		 // Typedef numbering continues from 20.
		 typedefCount = tcount;

		 cout.WriteLine();
		 // The access modes are also counted from 20, giving readonly 20, writeonly 21 and
		 // readwrite 22, and these names are what access constants expand to in the emitted code.
		 cout.WriteLine("#define readonly  {0}", tcount++);
		 cout.WriteLine("#define writeonly {0}", tcount++);
		 cout.WriteLine("#define readwrite {0}", tcount++);
       cout.WriteLine();

		 cout.WriteLine("typedef unsigned short word;");
		 cout.WriteLine("typedef unsigned char byte;");
		 cout.WriteLine("typedef unsigned short wyde;");
		 cout.WriteLine("typedef unsigned long teta;");
		 cout.WriteLine("typedef float real;");
		 cout.WriteLine("typedef char *string;");
		 cout.WriteLine("typedef signed char bool;");

		 cout.WriteLine("typedef signed char Int8;");
		 cout.WriteLine("typedef signed short Int16;");
		 cout.WriteLine("typedef signed int Int32;");
		 cout.WriteLine("typedef unsigned char UInt8;");
		 cout.WriteLine("typedef unsigned short UInt16;");
		 cout.WriteLine("typedef unsigned int UInt32;");
		 cout.WriteLine();

		 cout.WriteLine("typedef word STATUS;");
		 cout.WriteLine("typedef word OBJECT;");
		 cout.WriteLine();

		 string prefix = "   ";
       cout.WriteLine("struct ddl_value_defn");
		 cout.WriteLine(prefix + "{");
		 cout.WriteLine(prefix + "void *value;");
		 cout.WriteLine(prefix + "byte type;");
		 cout.WriteLine(prefix + "byte size;");
		 cout.WriteLine(prefix + "byte count;");
		 cout.WriteLine(prefix + "char *ident;");
		 cout.WriteLine(prefix + "STATUS (*get)(OBJECT, bool, byte);");
		 cout.WriteLine(prefix + "STATUS (*set)(OBJECT, bool, byte);");
		 cout.WriteLine(prefix + "byte attributeCount;");
		 cout.WriteLine(prefix + "struct ddl_attribute const *const *attributeTable;");
		 cout.WriteLine(prefix + "};");
		 cout.WriteLine();

       cout.WriteLine("struct ddl_value");
		 cout.WriteLine(prefix + "{");
       cout.WriteLine(prefix + "const struct ddl_value_defn *defn;");
       cout.WriteLine();
       // The 9-byte pad follows the defn pointer in each ddl_value; nothing in this program writes
       // to it.
       cout.WriteLine(prefix + string.Format("byte pad[{0}];", 9));
		 cout.WriteLine(prefix + "};");
		 cout.WriteLine();

       cout.WriteLine("struct ddl_attribute");
		 cout.WriteLine(prefix + "{");
		 cout.WriteLine(prefix + "byte type;");
		 cout.WriteLine(prefix + "char *ident;");
		 cout.WriteLine(prefix + "void const *value;");
		 cout.WriteLine(prefix + "};");
		 cout.WriteLine();

       // The tree walk can only start after the prelude, because the emitted defn and attribute
       // structs depend on the structs and typedefs declared above.
       foreach (SYMBOL s in root.kids)
         	if (s.GetType()==typeof(statement_list))	statementList(s, "");

		 cout.Close();
		 hout.Close();

		 // The init file is shared between modules. Each module keeps one record line such as //:
		 // motor.ddl: speed, mode listing its values, and rewriting the file keeps other modules'
		 // records while dropping this module's old record.
		 string fname = libInit?"initDB.c":"dbInit.c";
		 FileInfo finfo = new FileInfo(fname);
		 List<string>lines = new List<string>();
		 if (finfo.Exists)
		 {
			 StreamReader rd = new StreamReader(fname);
			 string line;
			 // Keeps only record lines that start with //: and skips the one beginning with //:
			 // and this file name; all generated C below them is rebuilt from scratch.
			 while ((line = rd.ReadLine()) != null)
				 if (line.StartsWith("//: "+fileName))
					 ;
				 else
				 if (line.StartsWith("//:"))
					 lines.Add(line);
			 rd.Close();
		 }

		 StreamWriter wr = new StreamWriter(fname, false);
		 wr.WriteLine("// " + fname);
		 wr.WriteLine("// Generated by kDLL on " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString());
		 wr.WriteLine();
		 // Writes this module's record: the file name, a colon, then the values separated by
		 // commas. For example, values speed and mode give //: motor.ddl: speed, mode.
		 wr.Write(string.Format("//: {0}:", fileName));
		 int count = 0;
		 foreach (string s in values)
			 wr.Write(string.Format("{0} {1}", count++==0?"":",", s));
		 wr.WriteLine();
		 foreach (string s in lines)
				 wr.WriteLine(string.Format("{0}", s));
		 wr.WriteLine();
		 wr.WriteLine("#include \"EtherDATA.h\"");
		 wr.WriteLine();
		 wr.WriteLine(string.Format("#include \"{0}.h\"", fileName));
		 // Splitting a record on ':' gives "//", the module name and the value list; the trimmed
		 // module name gives the header to include.
		 foreach (string s in lines)
		 {
			 string[] parts = s.Split(':');
			 wr.WriteLine(string.Format("#include \"{0}.h\"", parts[1].Trim()));
		 }
		 wr.WriteLine();

		 // In library mode the function only registers values; otherwise dbInit first calls
		 // initEtherDATA(owner), and after the registrations it calls dbInitDone() and returns 0.
		 if (libInit)
		 {
			 prefix = "   ";
			 wr.WriteLine("void initDB()");
			 wr.WriteLine(prefix + "{");
		 }
		 else
		 {
       wr.WriteLine("void dbInitDone();");
		 wr.WriteLine("void initEtherDATA(string);");
       wr.WriteLine();
		 prefix = "   ";
		 wr.WriteLine("STATUS dbInit(string owner)");
		 wr.WriteLine(prefix + "{");
		 wr.WriteLine(prefix + "initEtherDATA(owner);");
		 wr.WriteLine();
		 }

		 foreach (string s in values)
			 wr.WriteLine(prefix + string.Format("dbRegister({0});", s));

		 // Registers the values listed in other modules' records, splitting the third colon field
		 // on commas and trimming each name. Names found in values are skipped.
		 foreach (string s in lines)
		 {
			 string[] parts = s.Split(':');
			 string[] list = parts[2].Split(',');
			 foreach (string ss in list)
			 {
				 if (values.Contains(ss))
					 ;
				else
				 	wr.WriteLine(prefix + string.Format("dbRegister({0});", ss.Trim()));
			 }
		 }
		 if (!libInit)
		 {
		 wr.WriteLine();
       wr.WriteLine(prefix + "dbInitDone();");
		 wr.WriteLine(prefix + "return 0;");
		 }
       wr.WriteLine(prefix + "}");
       wr.Close();
	 }

    /// <summary>
    /// Any argument that starts with '-' is an option, and only -lib is recognised; any other
    /// argument becomes the input file, and the last one given wins.
    /// </summary>
    static void Main(string[] args)
    {
      Parser p = new syntax();
		// Turns on the parser's debug flag for the whole parse.
		p.m_debug = true;
		for (int i = 0; i < args.Length; i++)
		{
			string arg = args[i];
			if (arg[0] == '-')
			{
				switch (arg.Substring(1))
				{
				case "lib":
					libInit = true;
					break;
				}
			}
			else
				fileName = arg;
		}
		// Without a file name, prints usage and exits before any output file is created.
		if (fileName == null)
		{
			System.Console.WriteLine("usage: kDDL [options] <file>");
			System.Console.WriteLine("where options are;");
			System.Console.WriteLine("   -lib: library init fucntion");
			return;
		}

      StreamReader rd;
      try
      {
			// Both outputs are named after the input, for example motor.ddl gives motor.ddl.c and
			// motor.ddl.h, and they are overwritten. Any failure to open prints the message and
			// stops.
			rd = new System.IO.StreamReader(fileName);
			cout = new StreamWriter(fileName + ".c", false);
			hout = new StreamWriter(fileName + ".h", false);
		}
		catch (Exception e)
      {
        System.Console.WriteLine("usage: kDDL <file>");
        System.Console.WriteLine(e.Message);
        return;
      }
		// The headers go out before parsing, so they lead both files.
		cout.WriteLine("// " + fileName + ".c");
		cout.WriteLine("// Generated by kDLL on " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString());
		cout.WriteLine();
		hout.WriteLine("// " + fileName + ".h");
		hout.WriteLine("// Generated by kDLL on " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString());
		hout.WriteLine();


	   SYMBOL tree = (SYMBOL) p.Parse(rd);

       // Only a successful parse reaches emit; a null tree or an error symbol produces no tables
       // and no init file.
       if (tree == null)
           System.Console.WriteLine("No parse!");
       else if (tree is error)
		 {
          tree.ConcreteSyntaxTree();
          foreach (KeyValuePair<string, TOKEN> s in typedefs) System.Console.WriteLine(s.Key + ": " + s.Value);
       }
       else
       {
			emit(tree);
       }
    }
  }
}
