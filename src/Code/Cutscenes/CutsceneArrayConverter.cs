/*
 * Reads a JSON array of cutscene actions into an ICutsceneAction array, passing each element to
 * JsonCutsceneActionProvider to build the action its "Type" names.
 */
using System;
using Assets.Code.Cutscenes.Actions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Assets.Code.Cutscenes
{
	public class CutsceneArrayConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			// True for IEnumerable<ICutsceneAction> and for any type that can hold one.
			return objectType.IsAssignableFrom(typeof(IEnumerable<ICutsceneAction>));
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			var list = new List<ICutsceneAction>();

			// Any token other than an array start gives an empty array.
			if (reader.TokenType == JsonToken.StartArray)
			{
				reader.Read();

				while (reader.TokenType != JsonToken.EndArray)
				{
					var jObject = JObject.Load(reader);
					String type = jObject["Type"].Value<string>();
					list.Add(JsonCutsceneActionProvider.GetActionForJObject(type, jObject));
					// JObject.Load stops on the element's closing brace, so this step moves to the
					// next element or to the array end.
					reader.Read();
				}
			}

			return list.ToArray();
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotImplementedException();
		}
	}
}
