/*
 * Runs kDDL on data definition files in a fresh folder and checks the C it writes: a .c and .h
 * beside each source, and a dbInit.c gathering the registrations of the files compiled there, the
 * latest listed first. It also checks the error tree printed for input that does not parse, the
 * message for input with no definitions and the usage text.
 */
using System.IO;
using Xunit;

namespace Tests
{
    public class KddlTests
    {
        /// <summary>
        /// Covers line, hash and nested block comments, a plain and a struct typedef, attributes
        /// holding names, strings, numbers and a bracketed expression, an array, a value of a
        /// typedef'd type and a remote with a list of names.
        /// </summary>
        const string Sensors = @"/* sensor values /* nested */ still a comment */
// a line comment
# a hash comment
typedef word Speed;
typedef struct { int x; byte y; teta z; } Point;
int speed = { group motion, access readwrite getSpeed setSpeed, unit ""m/s\n"", max 0x64, label fast, (1 < 2 ? 3 : 4) };
string names[16] = { group motion };
Point origin = { mode readonly };
remote valves = { open, closed, stuck };
";

        [Fact]
        public void CompilesDataDefinitionsToCAndMergesTheirRegistrations()
        {
            string dir = Exe.Temp();
            File.WriteAllText(Path.Combine(dir, "sensors.ddl"), Sensors);
            File.WriteAllText(Path.Combine(dir, "tank.ddl"), "byte level = { max 3 };\n");

            Exe.Run("kDDL.exe", "sensors.ddl", dir);

            string c = File.ReadAllText(Path.Combine(dir, "sensors.ddl.c"));
            // Typedef numbers run on from 20: Speed 20, Point 21.
            Assert.Contains("typedef word Speed;\n#define Type_Speed 20\n", c);
            Assert.Contains("typedef struct \n   {\nint x ;\nbyte y ;\nteta z ;\n   } Point;\n#define Type_Point 21\n", c);
            Assert.Contains("static int speed_value;\nstatic const char *const speed_group_value = \"motion\";\n", c);
            Assert.Contains("static const byte speed_access_value = readwrite;\nstatic const struct ddl_attribute speed_access_field =\n   {\n   TYPE_ACCESS,", c);
            Assert.Contains("static const char *const speed_unit_value = \"m/s\\n\";", c);
            Assert.Contains("static const int speed_max_value = 0x64;\nstatic const struct ddl_attribute speed_max_field =\n   {\n   TYPE_INT,", c);
            Assert.Contains("static const char *const speed_label_value = \"fast\";\nstatic const struct ddl_attribute speed_label_field =\n   {\n   TYPE_STRINGREF,", c);
            // speed's five named attributes get field ids 16 to 20, the same as the F_SPEED_
            // defines in the header; the bracketed expression adds none, so the count below is 5.
            Assert.Contains("} speedEnum = { 16, 17, 18, 19, 20, };", c);
            Assert.Contains("STATUS getSpeed(OBJECT, bool, byte);\nSTATUS setSpeed(OBJECT, bool, byte);\n", c);
            Assert.Contains("   \"speed\",\n   &getSpeed,\n   &setSpeed,\n   5,\n   speed_Attribute_Table,", c);
            // string names[16] becomes a 16-byte buffer of type TYPE_STRINGBUF.
            Assert.Contains("static byte names_value[16];", c);
            Assert.Contains("   TYPE_STRINGBUF,\n   sizeof(byte),\n   16,\n   \"names\",", c);
            Assert.Contains("static Point origin_value;\nstatic const byte origin_mode_value = readonly;\n", c);
            Assert.Contains("   Type_Point,\n   sizeof(Point),\n", c);
            Assert.Contains("static const string valves_Attribute_Decl[] =\n   {\n   \"open\",\n   \"closed\",\n   \"stuck\",\n   };", c);
            Assert.Contains("   ((void *)0),\n   TYPE_REMOTE,\n   0,\n   0,\n   \"valves\",\n   0,\n   0,\n   1,\n   (void *) valves_Attribute_Decl,", c);
            string h = File.ReadAllText(Path.Combine(dir, "sensors.ddl.h"));
            Assert.Contains("#define F_SPEED_GROUP 16\n#define F_SPEED_ACCESS 17\n#define F_SPEED_UNIT 18\n#define F_SPEED_MAX 19\n#define F_SPEED_LABEL 20\n", h);
            Assert.Contains("extern struct valvesEnum\n   {\n   byte open;\n   byte closed;\n   byte stuck;\n   } valvesEnum;\n#endif//__valves", h);
            Assert.Contains("//: sensors.ddl: speed, names, origin, valves\n", File.ReadAllText(Path.Combine(dir, "dbInit.c")));

            // A second file compiled in the same folder is merged in ahead of the first, in the
            // comment lines, includes and dbRegister calls alike.
            Exe.Run("kDDL.exe", "tank.ddl", dir);

            string init = File.ReadAllText(Path.Combine(dir, "dbInit.c"));
            Assert.Contains("//: tank.ddl: level\n//: sensors.ddl: speed, names, origin, valves\n", init);
            Assert.Contains("#include \"tank.ddl.h\"\n#include \"sensors.ddl.h\"\n", init);
            Assert.Contains("   dbRegister(level);\n   dbRegister(speed);\n   dbRegister(names);\n   dbRegister(origin);\n   dbRegister(valves);\n\n   dbInitDone();", init);

            // With -lib the registration goes to initDB.c, inside a function initDB.
            Exe.Run("kDDL.exe", "-lib tank.ddl", dir);

            Assert.Contains("void initDB()\n   {\n   dbRegister(level);\n   }", File.ReadAllText(Path.Combine(dir, "initDB.c")));
        }

        [Fact]
        public void PrintsTheErrorTreeNoParseOrUsage()
        {
            string dir = Exe.Temp();
            // The missing closing brace makes bad.ddl fail; once the typedef is read, Count comes
            // back as TYPE_NAME rather than IDENTIFIER.
            File.WriteAllText(Path.Combine(dir, "bad.ddl"), "typedef int Count;\nCount n = { max 3\n");
            File.WriteAllText(Path.Combine(dir, "empty.ddl"), "// nothing\n");

            string output = Exe.Run("kDDL.exe", "bad.ddl", dir);

            Assert.Contains("TYPE_NAME Count\n", output);
            // The error node holds each token read, printed two spaces in under it; the output
            // ends with a line for the name Count.
            Assert.Contains("error\n  TYPEDEF typedef\n  INT int\n  IDENTIFIER Count\n  SEMI ;\n  TYPE_NAME Count\n", output);
            Assert.EndsWith("  CONSTANT 3\nCount: IDENTIFIER Count\n", output);
            // A file holding only a comment gives no tokens, so Parse has read nothing and returns
            // null.
            Assert.Contains("No parse!", Exe.Run("kDDL.exe", "empty.ddl", dir));
            Assert.StartsWith("usage: kDDL [options] <file>", Exe.Run("kDDL.exe", "", dir));
        }
    }
}
