// Stand-in for Anti-Cheat Toolkit's ObscuredFloat: holds a plain float; JSON writes and reads it as a plain number.
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	[Serializable]
	[JsonConverter(typeof(ObscuredFloatConverter))]
	public struct ObscuredFloat
	{
		/// <summary>
		/// Kept plain here; Anti-Cheat Toolkit keeps the value encrypted in memory.
		/// </summary>
		private float value;

		private ObscuredFloat(float value)
		{
			this.value = value;
		}

		public static implicit operator ObscuredFloat(float value)
		{
			return new ObscuredFloat(value);
		}

		public static implicit operator float(ObscuredFloat obscured)
		{
			return obscured.value;
		}

		public override string ToString()
		{
			return value.ToString();
		}
	}

	internal class ObscuredFloatConverter : JsonConverter<ObscuredFloat>
	{
		public override void WriteJson(JsonWriter writer, ObscuredFloat value, JsonSerializer serializer)
		{
			writer.WriteValue((float)value);
		}

		public override ObscuredFloat ReadJson(JsonReader reader, Type objectType, ObscuredFloat existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			if (reader.TokenType == JsonToken.Null) return default(ObscuredFloat);
			return Convert.ToSingle(reader.Value, CultureInfo.InvariantCulture);
		}
	}
}
