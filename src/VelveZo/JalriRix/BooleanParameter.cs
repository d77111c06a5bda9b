/*
 * Parameter holding a bool, saved under its own "value" key alongside the base fields. It reads
 * back as false when that key is missing.
 */
using System;
using UnityEngine;
using VelveZo.Core;

namespace VelveZo.JalriRix
{
    public class BooleanParameter : Parameter
    {
        public BooleanParameter(string paramName) : base(paramName)
        {
            // Seeds _value so the unboxing cast in the getter has a bool to read; with _value
            // still null that cast would throw.
            boolValue = false;
        }
       
        public bool boolValue
        {
            get
            {
                return (bool)_value;
            }
            set
            {
                _value = value;
            }
        }
        
        public override Type rawValueType
        {
            get
            {
                return typeof(bool);
            }
        }

        public override DataHelper ToData()
        {
            DataHelper data = base.ToData();
            data.SetValue<bool>("value", (bool)_value);
            return data;
        }

        protected override void LoadValueFromDict(DataHelper data)
        {
            _value = data.GetValue<bool>("value", false);
        }
    }
}
