/*
 * Wraps Unity JsonUtility output in an envelope that records the runtime type name under "__type"
 * and the object's fields under "__data", so a string can be turned back into an object of the
 * type it was saved as. The generic overload returns default(T) when the saved type cannot be
 * resolved or is not assignable to T.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

namespace VelveZo.Core
{
    public static class JsonUtilityExtension
    {
        public static string SerializeWithType(this object obj)
        {
            DataHelper d = new DataHelper();
            d.SetValue("__type", obj.GetType().ToString());
            d.SetSubData("__data", new DataHelper(JsonUtility.ToJson(obj)));

            return d.ToJSON();
        }
        public static T DeserializeWithType<T>(this string json)
        {
            object deserialized = DeserializeWithType(json);
            if (deserialized != null && typeof(T).IsAssignableFrom(deserialized.GetType()))
                return (T)deserialized;

            return default(T);
        }
        public static object DeserializeWithType(string json)
        {
            DataHelper d = new DataHelper(json);
            string typeString = d.GetValue<string>("__type", string.Empty);
            Type type = Type.GetType(typeString);
            string dataString = null;
            Dictionary<string, object> subData = d.GetSubData("__data");
            // __data can be a nested object or a string; when the nested object is absent or
            // empty, the string value is used, or "{}" if there is none.
            if(subData == null || subData.Count == 0)
                dataString = d.GetValue("__data", "{}");
            else
                dataString = new DataHelper(subData).ToJSON();
            if (type == null)
            {
                Debug.LogError("Could not create object of type '" + typeString + "'");
                return null;
            }
            object obj = JsonUtility.FromJson(dataString, type);
            return obj;
        }
    }
}
