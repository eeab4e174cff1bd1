using System;
using Newtonsoft.Json;

namespace Workpapers.Next.Core.Utilities.JsonConverters
{
    /// <summary>
    /// Reads a value declared as TInterface as a TConcrete, and writes it as the object it is.
    /// </summary>
    public class ConcreteConverter<TInterface, TConcrete> : JsonConverter where TConcrete : TInterface
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(TInterface);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            return serializer.Deserialize<TConcrete>(reader);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
