/*
 * Parameter holding a Unity Color, starting at white and saved as four float channels r, g, b and
 * a next to the base fields.
 */
using System;
using UnityEngine;
using VelveZo.Core;

namespace VelveZo.JalriRix
{
    public class ColorParameter : Parameter
    {
        public ColorParameter(string paramName) : base(paramName)
        {
            _value = Color.white;
        }

        public override Type rawValueType
        {
            get
            {
                return typeof(Color);
            }
        }

        public Color colorValue
        {
            get
            {
                return (Color)_value;
            }
            set
            {
                _value = value;
            }
        }

        protected override void LoadValueFromDict(DataHelper data)
        {
            // Each missing channel falls back to 1, so data with none of the four keys loads as
            // opaque white, the same as a new parameter.
            Color c = new Color(data.GetFloat("r", 1f), data.GetFloat("g", 1f), data.GetFloat("b", 1f), data.GetFloat("a", 1f));
            colorValue = c;
        }

        public override DataHelper ToData()
        {
            // Keeps the base keys, including the generic raw value entry, and adds the four
            // channels separately.
            DataHelper data = base.ToData();
            data.SetValue<float>("r", colorValue.r);
            data.SetValue<float>("g", colorValue.g);
            data.SetValue<float>("b", colorValue.b);
            data.SetValue<float>("a", colorValue.a);
            return data;
        }
    }
}
