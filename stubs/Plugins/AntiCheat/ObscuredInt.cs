// Stand-in for Anti-Cheat Toolkit's ObscuredInt: holds a plain int; JSON writes and reads it as a plain number.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	[JsonConverter(typeof(ObscuredIntConverter))]
	public struct ObscuredInt
	{
		/// <summary>
		/// Kept plain here; Anti-Cheat Toolkit keeps the value encrypted in memory.
		/// </summary>
		private int value;

		private ObscuredInt(int value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredInt(int value)
		{
			return new ObscuredInt(value);
		}

		public static implicit operator int(ObscuredInt obscured)
		{
			return obscured.value;
		}

		public static ObscuredInt operator ++(ObscuredInt obscured)
		{
			return new ObscuredInt(obscured.value + 1);
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	internal class ObscuredIntConverter : JsonConverter<ObscuredInt>
	{
		public override void WriteJson(JsonWriter writer, ObscuredInt value, JsonSerializer serializer)
		{
			writer.WriteValue((int)value);
		}

		public override ObscuredInt ReadJson(JsonReader reader, Type objectType, ObscuredInt existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null) return default(ObscuredInt);
			return Convert.ToInt32(reader.Value, CultureInfo.InvariantCulture);
		}
	}
}
