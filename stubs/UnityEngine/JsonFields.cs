// Stand-in for Unity's engine: fills an object's serialized fields from a JSON file of them (data assets in Resources).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Sets fields (any visibility, inherited too) by their JSON property names. Numbers, strings, booleans,
    /// enums (number or name), arrays, List&lt;T&gt;, nested objects (ScriptableObjects included), and types with an
    /// implicit conversion from a number, string or boolean. A string for an Object-typed field is a Resources path.
    /// </summary>
    internal static class JsonFields
    {
        internal static void Fill(object target, string json)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                FillObject(target, doc.RootElement);
        }

        private static void FillObject(object target, JsonElement element)
        {
            if (element.ValueKind != JsonValueKind.Object) return;
            foreach (JsonProperty p in element.EnumerateObject())
            {
                FieldInfo f = FindField(target.GetType(), p.Name);
                if (f == null)
                {
                    Debug.LogWarning("JSON data: " + target.GetType().Name + " has no field '" + p.Name + "'.");
                    continue;
                }
                f.SetValue(target, Convert(p.Value, f.FieldType));
            }
        }

        private static FieldInfo FindField(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null && !f.IsInitOnly) return f;
            }
            return null;
        }

        private static object Convert(JsonElement e, Type type)
        {
            if (e.ValueKind == JsonValueKind.Null)
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string))
                return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (type.IsEnum)
                return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString(), true) : Enum.ToObject(type, e.GetInt64());
            if (type.IsPrimitive || type == typeof(decimal))
            {
                if (type == typeof(bool)) return e.GetBoolean();
                return System.Convert.ChangeType(e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText(), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                Type et = type.GetElementType();
                var list = new List<object>();
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item, et));
                Array array = Array.CreateInstance(et, list.Count);
                for (int i = 0; i < list.Count; i++) array.SetValue(list[i], i);
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item, et));
                return list;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (e.ValueKind == JsonValueKind.String) return Resources.Load(e.GetString(), type);
                if (e.ValueKind == JsonValueKind.Object && typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
                {
                    object so = Activator.CreateInstance(type, true);
                    FillObject(so, e);
                    return so;
                }
                return null;
            }
            if (e.ValueKind != JsonValueKind.Object)
            {
                object converted = ConvertImplicit(e, type);
                if (converted != null) return converted;
                throw new FormatException("JSON data: cannot read " + e.ValueKind + " as " + type.Name);
            }
            object obj = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null
                ? RuntimeHelpers.GetUninitializedObject(type)
                : Activator.CreateInstance(type, true);
            FillObject(obj, e);
            return obj;
        }

        /// <summary>Uses the type's implicit conversion from the JSON value's natural type (int, float, double, long, string, bool).</summary>
        private static object ConvertImplicit(JsonElement e, Type type)
        {
            Type[] sources;
            switch (e.ValueKind)
            {
                case JsonValueKind.Number:
                    sources = e.TryGetInt32(out _) ? new[] { typeof(int), typeof(long), typeof(float), typeof(double) } : new[] { typeof(float), typeof(double) };
                    break;
                case JsonValueKind.String: sources = new[] { typeof(string) }; break;
                case JsonValueKind.True:
                case JsonValueKind.False: sources = new[] { typeof(bool) }; break;
                default: return null;
            }
            foreach (Type source in sources)
            {
                foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    if (m.Name != "op_Implicit" || m.ReturnType != type) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 1 && ps[0].ParameterType == source)
                        return m.Invoke(null, new[] { Convert(e, source) });
                }
            }
            return null;
        }
    }
}
