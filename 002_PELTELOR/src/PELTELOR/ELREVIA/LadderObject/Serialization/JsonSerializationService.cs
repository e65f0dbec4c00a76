/*
 * Serializes ladder objects to indented JSON with Newtonsoft.Json and reads them back. Each object
 * carries a "$type" field holding its short class name, which LadderTypesBinder maps back to a
 * fixed set of ladder types. LadderContractResolver leaves out properties whose values are empty
 * or neutral, and SequenceConverter writes and reads a Sequence as a "$type" plus an optional
 * "Elements" array. Both directions build their settings through GetSerializationSettings, so
 * writer and reader follow the same rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ELREVIA.LadderObject.Util;
using PELTELOR.ElreVia.Core.Components;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace PELTELOR.ELREVIA.LadderObject.Serialization
{
    [TypeGuid("{12F09197-154D-4275-A95D-39D1BB73C5F4}")]
    public class JsonSerializationService : ISerializationService
    {
        public string Serialize(object o)
        {
            ExceptionUtil.VerifyNotNull(o, "o");

            return JsonConvert.SerializeObject(o, Formatting.Indented, GetSerializationSettings());
        }

        public T Deserialize<T>(string st)
        {
            ExceptionUtil.VerifyNotNull(st, "st");

            return JsonConvert.DeserializeObject<T>(st, GetSerializationSettings());
        }

        /// <summary>
        /// A new settings object is returned on each call, so a caller who changes it affects no
        /// other call. Default-valued properties are skipped on write, and unknown JSON properties
        /// are ignored on read.
        /// </summary>
        public static JsonSerializerSettings GetSerializationSettings()
        {
            return new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                DefaultValueHandling = DefaultValueHandling.Ignore,
                SerializationBinder = LadderTypesBinder.Instance,
                ContractResolver = LadderContractResolver.Instance,
                MissingMemberHandling = MissingMemberHandling.Ignore,
                Converters = { SequenceConverter.Instance, BlockConverter.Instance },
            };
        }
    }

    internal sealed class SequenceConverter : JsonConverter<Sequence>
    {
        public SequenceConverter()
        {
        }

        public override Sequence ReadJson(JsonReader reader, Type objectType, Sequence existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var jObject = JObject.Load(reader);

            jObject.TryGetValue("$type", out var jType);
            var typeName = (jType as JValue)?.Value as string;
            // A missing "$type" gives a null name and is rejected the same way as a wrong one.
            if (typeName != "Sequence")
            {
                throw new JsonSerializationException($"Type specified in JSON '{typeName}' was not resolved.");
            }

            jObject.TryGetValue("Elements", out var jElements);
            // A missing or non-array "Elements" reads as an empty sequence, which matches
            // WriteJson omitting the field when there are no elements.
            if (!(jElements is JArray jArray))
            {
                jArray = new JArray();
            }

            var elements = new List<ILadderElement>();
            foreach (var jElement in jArray)
            {
                (jElement as JObject).TryGetValue("$type", out var jiType);
                var itypeName = (jiType as JValue)?.Value as string;
                // Each element is turned back into text and deserialized with fresh settings, so
                // nested sequences and blocks pass through the same converters and binder.
                var jstr = jElement.ToString();

                ILadderElement element;
                // Blocks are requested with Block as the target type; other elements get their
                // type from "$type" through the binder, and a result that is not an ILadderElement
                // is added as null.
                if (itypeName == "Block")
                {
                    element = JsonConvert.DeserializeObject<Block>(jstr, JsonSerializationService.GetSerializationSettings());
                }
                else
                {
                    element = JsonConvert.DeserializeObject(jstr, JsonSerializationService.GetSerializationSettings()) as ILadderElement;
                }

                elements.Add(element);
            }

            return new Sequence(elements.ToArray());
        }

        public override void WriteJson(JsonWriter writer, Sequence sequence, JsonSerializer serializer)
        {
            var jObject = new JObject();
            jObject.Add("$type", "Sequence");

            var jArray = new JArray();
            foreach (var element in sequence.Elements)
            {
                // Elements go through the calling serializer, so each gets its own "$type" and the
                // resolver's omission rules.
                var jElement = JToken.FromObject(element, serializer);
                jArray.Add(jElement);
            }

            if (jArray.Any())
            {
                jObject.Add("Elements", jArray);
            }

            jObject.WriteTo(writer, BlockConverter.Instance, SequenceConverter.Instance);
        }

        public static readonly SequenceConverter Instance = new SequenceConverter();
    }

    internal sealed class LadderContractResolver : DefaultContractResolver
    {
        private LadderContractResolver()
        {
        }

        /// <summary>
        /// Sets a ShouldSerialize test for each property type, reading the value by reflection from
        /// the instance's runtime type. Strings are written only when non-empty; the string case
        /// comes first because string also implements IEnumerable.
        /// </summary>
        protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);

            switch (property.PropertyType)
            {
                case Type _ when property.PropertyType == typeof(string):
                    property.ShouldSerialize =
                        instance => !string.IsNullOrEmpty((string)instance.GetType().GetProperty(member.Name).GetValue(instance, null));
                    break;

                // Collections are written only when they are non-null and hold at least one item,
                // so an empty array is left out.
                case Type _ when typeof(IEnumerable).IsAssignableFrom(property.PropertyType):
                    property.ShouldSerialize =
                        instance => (instance.GetType().GetProperty(member.Name).GetValue(instance, null) is IEnumerable propertyValue) && propertyValue.GetEnumerator().MoveNext();
                    break;

                case Type _ when property.PropertyType == typeof(Modifier):
                    property.ShouldSerialize =
                        instance =>
                        {
                            var modifier = (instance.GetType().GetProperty(member.Name).GetValue(instance, null) as Modifier);
                            // A Modifier is written only if it sets at least one of negation, an
                            // edge or a storage; a modifier with all three at their defaults is
                            // dropped.
                            return (modifier != null) && (modifier.Negation || (modifier.Edge != Edge.None) || (modifier.Storage != Storage.None));
                        };
                    break;

                case Type _ when property.PropertyType == typeof(CallType):
                    property.ShouldSerialize =
                        instance => ((CallType)instance.GetType().GetProperty(member.Name).GetValue(instance, null)) != CallType.None;
                    break;
            }

            return property;
        }

        public static readonly LadderContractResolver Instance = new LadderContractResolver();
    }

    internal sealed class LadderTypesBinder : ISerializationBinder
    {
        private readonly Dictionary<string, Type> _knownTypes = new Dictionary<string, Type>
        {
            ["LadderDataModel"] = typeof(LadderDataModel),
            ["Network"] = typeof(Network),
            ["Sequence"] = typeof(Sequence),
            ["Contact"] = typeof(Contact),
            ["Coil"] = typeof(Coil),
            ["Modifier"] = typeof(Modifier),
            ["Jump"] = typeof(Jump),
            ["Return"] = typeof(Return),
            ["Pin"] = typeof(Pin),
            ["Input"] = typeof(Input),
            ["Output"] = typeof(Output),
            ["Operand"] = typeof(Operand),
            ["Block"] = typeof(Block),
            ["InVariable"] = typeof(InVariable),
            ["OutVariable"] = typeof(OutVariable),
            ["ParallelOpen"] = typeof(ParallelOpen),
            ["ParallelClosed"] = typeof(ParallelClosed),
            ["StructuredTextBlock"] = typeof(StructuredTextBlock),
        };

        private LadderTypesBinder()
        {
        }

        /// <summary>
        /// Only the short class name is written, with no assembly, e.g. "Coil" for Coil.
        /// </summary>
        public void BindToName(Type serializedType, out string assemblyName, out string typeName)
        {
            assemblyName = null;
            typeName = serializedType.Name;
        }

        public Type BindToType(string assemblyName, string typeName)
        {
            // Names not in the table resolve to null, so the accepted names are exactly the keys
            // above, and each key must equal its type's Name for BindToName output to round-trip.
            _knownTypes.TryGetValue(typeName, out var type);

            return type;
        }

        public static readonly LadderTypesBinder Instance = new LadderTypesBinder();
    }
}
