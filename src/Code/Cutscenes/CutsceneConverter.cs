/*
 * Lets Json.NET fill ICutsceneAction values by loading the object and passing its "Type" string to
 * JsonCutsceneActionProvider.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Assets.Code.Cutscenes
{
	public class CutsceneConverter : JsonConverter
	{
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(ICutsceneAction);
		}
		
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			JObject jObject = JObject.Load(reader);
			String type = jObject["Type"].Value<string>();

			return JsonCutsceneActionProvider.GetActionForJObject(type, jObject);
		}
		
		/// <summary>
		/// With CanWrite false, Json.NET does not call this converter when writing, so WriteJson is
		/// not reached that way.
		/// </summary>
		public override bool CanWrite
		{
			get { return false; }
		}
		
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotImplementedException();
		}
	}
}
