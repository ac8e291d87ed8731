// Stand-in for the JSON serializer that Settings.cs calls, which no registry serves under this
// name: only the members it uses, handing the work to Newtonsoft.Json.
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace JSON
{
    public class JSON
    {
        public static readonly JSON Instance = new JSON();

        public bool IndentOutput;

        // Records each object's type in the text, so ToObject can rebuild it without being told.
        public string ToJSON(object obj)
        {
            return JsonConvert.SerializeObject(obj, IndentOutput ? Formatting.Indented : Formatting.None,
                new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Objects });
        }

        // With a null type, the type recorded in the text is looked up in the given assembly.
        public object ToObject(string json, Type type, Assembly assembly)
        {
            return JsonConvert.DeserializeObject(json, type, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                SerializationBinder = new AssemblyBinder { Assembly = assembly }
            });
        }

        class AssemblyBinder : DefaultSerializationBinder
        {
            public Assembly Assembly;

            public override Type BindToType(string assemblyName, string typeName)
            {
                return Assembly.GetType(typeName) ?? base.BindToType(assemblyName, typeName);
            }
        }
    }
}
