using System;
using UnityEngine;
using System.Reflection;

using VelveZo;

namespace VelveZo.Core
{
	/// <summary>
	/// Saves public fields to JSON through reflection, storing UnityEngine.Object fields as ids
	/// from a scene reference table.
	/// </summary>
	public class SoftSerializableObject
	{
		private FieldInfo[] _fieldInfo;
		private DataHelper _data	= new DataHelper();

		public SoftSerializableObject()
		{
			_fieldInfo = this.GetType().GetFields();
		}

		public FieldInfo[] fields{ get { return _fieldInfo; } }

		public string Serialize(ISceneObjectReference oRef)
		{
			return Serialize(this, oRef);
		}

		public static string Serialize(SoftSerializableObject sso, ISceneObjectReference oRef)
		{
			DataHelper data = new DataHelper();

			// The concrete type name is written under "__type" so Deserialize can rebuild the
			// right subclass.
			data.SetValue<string>("__type", sso.GetType().ToString());

			foreach(FieldInfo fi in sso.GetType().GetFields())
			{
				object value = fi.GetValue(sso);

				if (typeof(UnityEngine.Object).IsAssignableFrom(fi.FieldType))
				{
					#region Object Reference Serialization
					// Check if the field is a UnityEngine.Object
					UnityEngine.Object objRef			= (UnityEngine.Object)value;
					// The id from the previous save of this instance, or -1 if it has none.
					int existingReference			= sso._data.GetValue<int>(fi.Name, -1);
					UnityEngine.Object checkExisting 	= oRef.GetObjectReference(existingReference);
					

					int refID 							= oRef.AddObjectReference(objRef);

					// When the new reference gets no valid id (below 1) but an earlier save had
					// one, that earlier id is kept.
					if (refID < 1 && existingReference >= 1)
					{
						refID 		= existingReference;
						data.SetValue<int>(fi.Name, existingReference);

						Debug.Log(value + " " + objRef + " " + checkExisting);
						Debug.Log("data set to " + existingReference);
					}
					else
					{
						// Set reference ID
						data.SetValue<int>(fi.Name, refID);
					}

					
					#endregion
				}
				else if (typeof(UnityEngine.Vector3).IsAssignableFrom(fi.FieldType))
				{
					// Check if the field is a UnityEngine.Vector3
					data.SetValue<string>(fi.Name, JsonUtility.ToJson(fi.GetValue(sso)));
				}
				else if (typeof(double).IsAssignableFrom(fi.FieldType))
				{
					// Check if the field is a double
					data.SetValue<float>(fi.Name, (float)(double)fi.GetValue(sso));
				}
				else if (typeof(SoftSerializableObject).IsAssignableFrom(fi.FieldType))
				{
					// It's a serializable object; an unassigned one is stored as null
					data.SetValue<string>(fi.Name, value == null ? null : ((SoftSerializableObject)fi.GetValue(sso)).Serialize(oRef));
				}
				else if (typeof(bool).IsAssignableFrom(fi.FieldType))
				{
					data.SetValue<bool>(fi.Name, (bool)fi.GetValue(sso));
				}
				else if (fi.FieldType.IsPrimitive || fi.FieldType == typeof(string))
				{
					// JsonUtility writes no value for these, so they are stored as they are
					data.SetValue(fi.Name, fi.GetValue(sso));
				}
				else
				{
					data.SetValue<string>(fi.Name, JsonUtility.ToJson(fi.GetValue(sso)));
				}
			}

			// Keeps this save's data so the next save can fall back on its reference ids.
			sso._data = data;

			return data.ToJSON();
		}

		public static T Deserialize<T>(string json, ISceneObjectReference oRef) where T : SoftSerializableObject
		{
			SoftSerializableObject deserialized 	= Deserialize(json, oRef);

			if (deserialized != null)
			{
				if(typeof(T).IsAssignableFrom(deserialized.GetType()))
				{
					return deserialized as T;
				}
			}
			
			return null;
		}

		public static SoftSerializableObject Deserialize(string json, ISceneObjectReference oRef)
		{
		    DataHelper data = new DataHelper(json);

		    Type t = Type.GetType(data.GetValue<string>("__type", string.Empty));
		    if (t == null)
		    {
		        // A bare type name that doesn't resolve is retried inside the VelveZo.CameraRig
		        // namespace.
		        t = Type.GetType("VelveZo.CameraRig." + data.GetValue<string>("__type", string.Empty));
		    }

		    object instance = t != null ? Activator.CreateInstance(t) : null;

		    if (instance == null)
		    {
		        Debug.Log("Could not create!");
		        return null;
		    }

		    SoftSerializableObject sso = (SoftSerializableObject)instance;

		    foreach(FieldInfo fi in sso.GetType().GetFields())
		    {
		        // DBNull marks a field absent from the JSON; such fields, and those stored as null,
		        // keep their constructor defaults.
		        object value = data.GetValue<object>(fi.Name, DBNull.Value);

		        if (value != DBNull.Value && value != null)
		        {
		            if (typeof(UnityEngine.Object).IsAssignableFrom(fi.FieldType))
		            {
		                // Check if the field is a UnityEngine.Object
		                UnityEngine.Object retVal       = oRef.GetObjectReference(data.GetValue<int>(fi.Name, -1));
		                fi.SetValue(sso, retVal);
		            }
		            else if (typeof (UnityEngine.Vector3).IsAssignableFrom(fi.FieldType))
		            {
		                // Check if the field is a UnityEngine.Vector3
		                fi.SetValue(sso, JsonUtility.FromJson<Vector3>((string) value));
		            }
		            else if (typeof (double).IsAssignableFrom(value.GetType()))
		            {
		                // Check if the field is a double
		                fi.SetValue(sso, (float) (double) value);
		            }
		            else if (typeof (SoftSerializableObject).IsAssignableFrom(fi.FieldType))
		            {
		                // It's a serializable object
		                fi.SetValue(sso, Deserialize((string) value, oRef));
		            }
		            else if (typeof (bool).IsAssignableFrom(value.GetType()))
		            {
		                fi.SetValue(sso, (bool) value);
		            }
		            else if (fi.FieldType.IsPrimitive || fi.FieldType == typeof(string))
		            {
		                // Stored as they are; the parser may give a whole number as another type
		                fi.SetValue(sso, Convert.ChangeType(value, fi.FieldType));
		            }
		            else
		            {
		                fi.SetValue(sso, JsonUtility.FromJson((string) value, fi.FieldType));
		            }
		        }
		        else
		        {
		            Debug.Log("value for " + fi.Name + " is null");
		        }
		    }

		    sso._data = data;
		    return sso;
		}
	}
}
