using System;
using System.Collections.Generic;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Evdetec.DAL
{
    /// <summary>
    /// Reads a JSON value that may be either an array or a single object, always yielding a list.
    /// </summary>
    public class ObjectToListConverter<T> : CustomCreationConverter<List<T>> where T : new()
    {
        public override List<T> Create(Type objectType)
        {
            return new List<T>();
        }

        /// <summary>
        /// A failed array load falls back to reading one object, so a lone object becomes a
        /// one-element list; a JSON null stays null.
        /// </summary>
        public override object ReadJson(
            JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var result = new List<T>();

            try
            {
                JArray array = JArray.Load(reader);
                serializer.Populate(array.CreateReader(), result);
            }
            catch (JsonReaderException)
            {
                // Reloads from the same reader after the array attempt threw; this relies on the
                // reader still being positioned at the object.
                JObject obj = JObject.Load(reader);
                T item = new T();
                serializer.Populate(obj.CreateReader(), item);
                result.Add(item);
            }

            return result;
        }
    }
}
