/*
 * Base class for a script command's parameter: it holds one boxed value, a name with a display
 * form, and an input tag naming an object slot. Static factories build the right subclass from a
 * CLR type, from a method's ParameterInfo (optionally steered by a ParameterClassTypeAttribute),
 * or from saved DataHelper data. ToData and LoadFromData round-trip the common fields, while
 * subclasses override rawValueType and how the value is loaded and saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using VelveZo.Core;

namespace VelveZo.JalriRix
{
    public class Parameter
    {
        /// <summary>
        /// Short keys used in saved data. The type key stores the parameter class's full name so
        /// CreateParameterFromData can recreate it.
        /// </summary>
        protected const string KEY_PARAMETER_TYPE = "typ";
        public const string KEY_PARAMETER_NAME = "nm";
        protected const string KEY_PARAMETER_INPUT_TAG = "itg";
        protected const string KEY_PARAMETER_USE_INPUT = "inp";
        protected const string KEY_PARAMETER_VALUE = "val";

        protected object _value;
        protected string _name = string.Empty;

        public string displayName = string.Empty;
        /// <summary>
        /// Matched against SceneObjectSlot ids by JalriRix.UpdateObjectSlots.
        /// </summary>
        public string inputTag = string.Empty;

        public Parameter(string paramName)
        {
            SetName(paramName);
        }

        public string name
        {
            get { return _name; }
        }

        public virtual bool useInput
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Example: on a BooleanParameter, setting true is stored, while setting the string "yes"
        /// or null leaves the value unchanged.
        /// </summary>
        public virtual object value
        {
            get
            {
                return _value;
            }
            set
            {
                // Values of any other type are ignored. A null value is kept only where the type
                // can hold it.
                if (value == null ? !rawValueType.IsValueType : rawValueType.IsAssignableFrom(value.GetType()))
                    _value = value;
            }
        }
        /// <summary>
        /// Row height of the parameter in the node; ScriptCommandNodeContent.ResizeNode adds these
        /// up.
        /// </summary>
        public virtual int height
        {
            get { return 18; }
        }

        public virtual Type rawValueType
        {
            get
            {
                return typeof(object);
            }
        }


        /// <summary>
        /// displayName is derived from the name only here; assigning _name elsewhere leaves
        /// displayName as it was.
        /// </summary>
        public void SetName(string newName)
        {
            _name = newName;
            displayName = newName.Nicify();
        }

        /// <summary>
        /// Exact type matches come first, then broader families in this order: Unity objects, lists
        /// and arrays, enums, then metadata. Anything else becomes an UnsupportedParameter. For
        /// example, int[] is an IList, so it yields a ListParameter of int.
        /// </summary>
        public static Parameter CreateParameterFromRawType(string pName, Type rawType)
        {
            if (rawType == typeof(int))
                return new IntegerParameter(pName);
            if (rawType == typeof(float))
                return new NumberParameter(pName);
            if (rawType == typeof(string))
                return new StringParameter(pName);
            if (rawType == typeof(bool))
                return new BooleanParameter(pName);
            if (rawType == typeof(Color))
                return new ColorParameter(pName);
            if (rawType == typeof(Vector3))
                return new Vector3Parameter(pName);

            if (typeof(UnityEngine.Object).IsAssignableFrom(rawType))
            {
                UnityObjectParameter p = new UnityObjectParameter(pName);
                p.SetSpecificType(rawType);
                return p;
            }
            if (typeof(IList).IsAssignableFrom(rawType))
            {
                ListParameter p = new ListParameter(pName);
                // Uses the first generic argument, so List<float> gives float; an array gives its
                // element type.
                p.Initialize(rawType.IsArray ? rawType.GetElementType() : rawType.GetGenericArguments()[0]);
                return p;
            }
            if (typeof(Enum).IsAssignableFrom(rawType))
            {
                EnumParameter p = new EnumParameter(pName);

                p.Initialize(rawType);

                return p;
            }

            if (typeof(ScriptThreadMetaData).IsAssignableFrom(rawType))
            {
                return new MetaDataParameter(pName);
            }


            return new UnsupportedParameter(pName);
        }

        /// <summary>
        /// Finishes a parameter made from an attribute-chosen class, giving type-dependent
        /// subclasses the same setup CreateParameterFromRawType would give them.
        /// </summary>
        public static void InitializeSpecialParameter(Parameter param, Type rawType)
        {
            if (typeof(UnityObjectParameter).IsAssignableFrom(param.GetType()))
            {
                ((UnityObjectParameter)param).SetSpecificType(rawType);
            }
            if (typeof(ListParameter).IsAssignableFrom(param.GetType()))
            {
                ((ListParameter)param).Initialize(rawType.IsArray ? rawType.GetElementType() : rawType.GetGenericArguments()[0]);
            }
            if (typeof(EnumParameter).IsAssignableFrom(param.GetType()))
            {
                ((EnumParameter)param).Initialize(rawType);
            }
        }

        public static Parameter CreateParameterFromParameterInfo(MethodInfo method, ParameterInfo param)
        {
            List<ParameterClassTypeAttribute> pAtts = ScriptCommand.GetAttributes<ParameterClassTypeAttribute>(method);
            // pAtt is null when no attribute names this parameter, which selects the raw-type path
            // in the overload below.
            ParameterClassTypeAttribute pAtt = pAtts.Find((ParameterClassTypeAttribute att) => { return att.paramName == param.Name; });
            return CreateParameterFromParameterInfo(param, pAtt);
        }

        public static Parameter CreateParameterFromParameterInfo(ParameterInfo param,ParameterClassTypeAttribute paramAtt=null)
        {
            Parameter p = null;
            // The name check is repeated so that an attribute meant for another parameter falls
            // back to the raw-type path.
            if (paramAtt != null && paramAtt.paramName == param.Name)
            {
                p = CreateParameterOfType(param.Name, paramAtt.parameterClassType);
                InitializeSpecialParameter(p, param.ParameterType);
            }
            else
            {
                p = CreateParameterFromRawType(param.Name, param.ParameterType);
            }

            if (p != null)
            {
                // Applies the method's default through the value setter, which filters it by type.
                // A parameter without a default has DBNull.Value here, which a bool parameter
                // rejects, so that parameter stays false.
                p.value = param.DefaultValue;
                return p;
            }
            return new UnsupportedParameter(param.Name);
        }

        /// <summary>
        /// Instantiates a Parameter subclass through a constructor taking one string. Activator
        /// throws MissingMethodException if there is no such constructor. Returns null with a
        /// warning when the type is null or not a Parameter.
        /// </summary>
        public static Parameter CreateParameterOfType(string pName, Type parameterClassType)
        {
            object obj = null;

            if (typeof(Parameter).IsAssignableFrom(parameterClassType))
            {
                obj = Activator.CreateInstance(parameterClassType, new object[] { pName });
            }
            if (obj != null && typeof(Parameter).IsAssignableFrom(obj.GetType()))
            {
                return (Parameter)obj;
            }
            Debug.LogWarning("Param creation failed: " + pName + " of type " + parameterClassType);
            return null;
        }

        public static Parameter CreateParameterFromData(DataHelper data)
        {
            Type t = Type.GetType(data.GetValue<string>(KEY_PARAMETER_TYPE, string.Empty));
            string n = data.GetValue<string>(KEY_PARAMETER_NAME, string.Empty);
            Parameter param = CreateParameterOfType(n, t);

            //in the event that an unsupported parameter must be instantiated
            if (param != null && param.GetType() == typeof(UnsupportedParameter))
            {
                param = ((UnsupportedParameter)param).TryCreateParameter();
            }

            if (param != null)
            {
                param.LoadFromData(data);
                return param;
            }
            else
            {
                // When no class could be made, an UnsupportedParameter with the saved name is
                // returned instead, and the data is offered to it as JSON through the value
                // setter.
                param = new UnsupportedParameter(n);
                param.value = data.ToJSON();
                return param;
            }
        }

        public static string GetNameFromData(DataHelper data)
        {
            return data.GetValue<string>(KEY_PARAMETER_NAME, String.Empty);

        }

        /// <summary>
        /// Sets the name and tag before the value so a load failure message can name the parameter.
        /// displayName is left as the constructor set it.
        /// </summary>
        public void LoadFromData(DataHelper data)
        {
            _name = data.GetValue<string>(KEY_PARAMETER_NAME, string.Empty);
            inputTag = data.GetValue<string>(KEY_PARAMETER_INPUT_TAG, string.Empty);

            try
            {
                // If a subclass load throws, the exception is logged and the value set by the
                // constructor is kept.
                LoadValueFromDict(data);
            }
            catch (Exception e)
            {
                Debug.LogWarning("Value for parameter '" + _name + "' could not be loaded from JSON file.\n\n" + e.Message + "\n\n" + e.StackTrace);
            }
        }

        /// <summary>
        /// Fallback for classes without their own load: reads the generic val entry, using
        /// DBNull.Value when it is absent, and logs a message.
        /// </summary>
        protected virtual void LoadValueFromDict(DataHelper data)
        {
            _value = data.GetValue<object>(KEY_PARAMETER_VALUE, DBNull.Value);
            Debug.Log("set value on "+name+" - BAD");
        }

        /// <summary>
        /// Writes the generic fields. Subclasses call this first and add their own keys, so their
        /// data also carries this raw val entry.
        /// </summary>
        public virtual DataHelper ToData()
        {
            DataHelper data = new DataHelper();

            data.SetValue<string>(KEY_PARAMETER_NAME, _name);
            data.SetValue<object>(KEY_PARAMETER_VALUE, _value);
            data.SetValue<string>(KEY_PARAMETER_TYPE, this.GetType().ToString());
            data.SetValue<string>(KEY_PARAMETER_INPUT_TAG, inputTag);

            return data;
        }
    }
}
