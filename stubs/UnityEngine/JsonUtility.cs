// Stand-in for Unity's JsonUtility, handing on to Newtonsoft.Json: public fields and
// [SerializeField] fields only, [NonSerialized] skipped, members missing from the text keep their
// initial value, lists are replaced rather than appended to.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldsOnly(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        public static void FromJsonOverwrite(string json, object objectToOverwrite) => JsonConvert.PopulateObject(json, objectToOverwrite, settings);

        /// <summary>
        /// A null string or class field is written as null here; Unity writes an empty string or an
        /// object holding default values.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        private sealed class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type)
            {
                List<MemberInfo> fields = new List<MemberInfo>();
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    fields.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(f => (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField))));
                return fields;
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }
}
