/*
 * Converts a Block to and from a JSON object, leaving optional fields out on write and filling in
 * defaults on read. ReadJson loads the whole object, pulls BlockType, Instance, CallType, Inputs,
 * Outputs, En and Eno one by one, and hands them to the Block constructor. Nested operands, inputs
 * and outputs are read through JsonConvert with the settings from JsonSerializationService, not
 * with the serializer passed in. WriteJson builds a JObject tagged with "$type" and writes it with
 * this converter and SequenceConverter passed along.
 */
using System;
using System.Linq;

using PELTELOR.ELREVIA.LadderObject.Util;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PELTELOR.ELREVIA.LadderObject.Serialization
{
    /// <summary>
    /// Converter used for serialization/deserialization of a block.
    /// </summary>
    internal sealed class BlockConverter : JsonConverter<Block>
    {
        /// <summary>
        /// Singleton instance of the BlockConverter class.
        /// </summary>
        public static readonly BlockConverter Instance = new BlockConverter();

        /// <inheritdoc/>
        public override Block ReadJson(JsonReader reader, Type objectType, Block existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            // A JSON null token gives a null Block; JObject.Load below needs an object to start at
            // the reader's position.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            JObject jsonObj = JObject.Load(reader);

            JToken blockTypeToken;
            jsonObj.TryGetValue("BlockType", out blockTypeToken);
            // A missing or non-string BlockType gives null here.
            string blocktype = (blockTypeToken as JValue)?.Value as string;

            Operand instance = null;
            JObject instanceObj = jsonObj["Instance"] as JObject;
            if (instanceObj != null)
            {
                // The Instance object is read again from its text with the service settings, so
                // the serializer handed to ReadJson plays no part in it.
                instance = Newtonsoft.Json.JsonConvert.DeserializeObject<Operand>(instanceObj.ToString(), JsonSerializationService.GetSerializationSettings());
            }

            JToken callTypeToken;
            jsonObj.TryGetValue("CallType", out callTypeToken);
            // Json.NET keeps JSON integers in a JValue as long, so the value is unboxed as long
            // before the enum cast; a missing CallType becomes the enum value 0.
            CallType callType = (CallType)(long)((callTypeToken as JValue)?.Value ?? 0L);

            JToken inputTokens;
            jsonObj.TryGetValue("Inputs", out inputTokens);
            // Missing or non-array Inputs and Outputs become empty arrays, matching WriteJson,
            // which leaves them out when empty.
            JArray inputs = inputTokens as JArray ?? new JArray();
            JToken outputTokens;
            jsonObj.TryGetValue("Outputs", out outputTokens);
            JArray outputs = outputTokens as JArray ?? new JArray();

            JToken enTokens;
            jsonObj.TryGetValue("En", out enTokens);
            // En and Eno default to false when absent, the counterpart of WriteJson writing them
            // only when true.
            bool en = (bool)((enTokens as JValue)?.Value ?? false);
            JToken enoTokens;
            jsonObj.TryGetValue("Eno", out enoTokens);
            bool eno = (bool)((enoTokens as JValue)?.Value ?? false);

            var inputList = new System.Collections.Generic.List<Input>();

            foreach (var token in inputs)
            {
                // Each element is deserialized on its own in array order, so input and output
                // indexes match their positions in the JSON.
                inputList.Add(Newtonsoft.Json.JsonConvert.DeserializeObject<Input>(token.ToString(), JsonSerializationService.GetSerializationSettings()));
            }

            var outputList = new System.Collections.Generic.List<Output>();
            foreach (var token in outputs)
            {
                outputList.Add(Newtonsoft.Json.JsonConvert.DeserializeObject<Output>(token.ToString(), JsonSerializationService.GetSerializationSettings()));
            }

            return new Block(blocktype, instance, callType, inputList.ToArray(), outputList.ToArray(), en, eno);
        }

        /// <inheritdoc/>
        public override void WriteJson(JsonWriter writer, Block block, JsonSerializer serializer)
        {
            // The "$type" marker goes first. The other properties are written only when they
            // differ from the values ReadJson falls back to, except Instance, which is always
            // written.
            JObject jObject = new JObject { { "$type", "Block" } };
            if (block.BlockType != string.Empty)
            {
                jObject.Add("BlockType", JToken.FromObject(block.BlockType, serializer));
            }
            jObject.Add("Instance", JToken.FromObject(block.Instance, serializer));
            if (block.CallType != CallType.None)
            {
                jObject.Add("CallType", JToken.FromObject(block.CallType, serializer));
            }
            if (block.Inputs.Any())
            {
                jObject.Add("Inputs", JToken.FromObject(block.Inputs, serializer));
            }
            if (block.Outputs.Any())
            {
                jObject.Add("Outputs", JToken.FromObject(block.Outputs, serializer));
            }
            if (block.En)
            {
                jObject.Add("En", true);
            }
            if (block.Eno)
            {
                jObject.Add("Eno", true);
            }
            jObject.WriteTo(writer, new JsonConverter[] { Instance, SequenceConverter.Instance });
        }
    }
}
