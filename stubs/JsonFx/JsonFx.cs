// Stand-in for JsonFx (Pathfinding.Serialization.JsonFx), handing on to Newtonsoft.Json: public fields and properties of any class (private nested ones included), enums by name, unknown members ignored, a null for a value-type member skipped.
using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Pathfinding.Serialization.JsonFx
{
    internal static class JsonFxSettings
    {
        internal static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new Resolver(),
            DateParseHandling = DateParseHandling.None,
            Converters = { new StringEnumConverter() }
        };

        private class Resolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (property.PropertyType.IsValueType && Nullable.GetUnderlyingType(property.PropertyType) == null)
                {
                    property.NullValueHandling = NullValueHandling.Ignore;
                }
                return property;
            }
        }
    }

    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            return string.IsNullOrWhiteSpace(value) ? default(T) : JsonConvert.DeserializeObject<T>(value, JsonFxSettings.settings);
        }
    }

    public class JsonWriter
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value, JsonFxSettings.settings);
        }
    }
}
