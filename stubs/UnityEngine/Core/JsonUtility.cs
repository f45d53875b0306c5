// Stand-in for Unity's JsonUtility: public and [SerializeField] fields of [Serializable] classes, as Unity maps them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        /// <summary>
        /// Any type is created here, UnityEngine.Object types included, while Unity's FromJson
        /// rejects types derived from UnityEngine.Object and needs FromJsonOverwrite for those.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            var obj = Activator.CreateInstance(type, true);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            using (var doc = JsonDocument.Parse(json)) Fill(doc.RootElement, objectToOverwrite);
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            // GetFields does not return private fields declared on base classes, so an inherited
            // private [SerializeField] field is skipped here, while Unity's JsonUtility fills it.
            return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)));
        }

        static void Fill(JsonElement json, object target)
        {
            foreach (var field in Fields(target.GetType()))
            {
                if (json.ValueKind == JsonValueKind.Object && json.TryGetProperty(field.Name, out var value))
                    field.SetValue(target, Read(value, field.FieldType, field.GetValue(target)));
                else if (field.GetValue(target) == null)
                    field.SetValue(target, Read(default(JsonElement), field.FieldType, null));
            }
        }

        static object Read(JsonElement json, Type type, object existing)
        {
            bool missing = json.ValueKind == JsonValueKind.Undefined || json.ValueKind == JsonValueKind.Null;
            if (type == typeof(string)) return missing ? existing ?? "" : json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = json.ValueKind == JsonValueKind.Array ? json.EnumerateArray().Select(e => Read(e, element, null)).ToList() : new List<object>();
                if (type.IsArray)
                {
                    var array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                    return array;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            if (missing) return existing ?? (type.IsValueType || type.IsSerializable ? Activator.CreateInstance(type, true) : null);
            if (type == typeof(bool)) return json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.Number && json.GetDouble() != 0;
            if (type.IsEnum) return Enum.ToObject(type, json.GetInt32());
            if (type.IsPrimitive)
            {
                var number = json.ValueKind == JsonValueKind.String ? double.Parse(json.GetString(), CultureInfo.InvariantCulture) : json.GetDouble();
                return Convert.ChangeType(number, type, CultureInfo.InvariantCulture);
            }
            var target = existing ?? Activator.CreateInstance(type, true);
            Fill(json, target);
            return target;
        }
    }
}
