/*
 * Autocomplete string parameter that reports string as its reference value type. When handed
 * sibling parameters, it remembers a character selection parameter and an object parameter that
 * can hold an Animator.
 */
using System;
using UnityEngine;

namespace VelveZo.JalriRix
{
    public class AnimatorTriggerParameter : AutocompleteStringParameter, IAdaptableParameter
    {
        public AnimatorTriggerParameter(string paramName) : base(paramName)
        {
        }

        private CharacterSelectionParameter _characterParamRef;
        private UnityObjectParameter _animatorObjectParamRef;
        

        public Type GetReferenceValueType()
        {
            return typeof(string);
        }

        public void OnSetReferenceValue(object o)
        {
        }

        /// <summary>
        /// Matches exact runtime types, so subclasses of either parameter class are not kept. The
        /// object parameter qualifies when its type is Animator or a base of it, such as Component.
        /// </summary>
        public void OnSetReferenceParameter(Parameter param)
        {
            if (param.GetType() == typeof(CharacterSelectionParameter))
            {
                _characterParamRef = (CharacterSelectionParameter) param;
            }

            if (param.GetType() == typeof(UnityObjectParameter)
                && ((UnityObjectParameter)param).rawValueType.IsAssignableFrom(typeof(Animator)))
            {
                _animatorObjectParamRef = (UnityObjectParameter) param;
            }
        }
    }
}
