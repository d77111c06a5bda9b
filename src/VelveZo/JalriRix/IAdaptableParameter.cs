using System;

namespace VelveZo.JalriRix
{
    /// <summary>
    /// A parameter whose choices follow another value on the same node (an Animator, a character).
    /// </summary>
    public interface IAdaptableParameter
    {
        Type GetReferenceValueType();
        void OnSetReferenceValue(object o);
        void OnSetReferenceParameter(Parameter param);
    }
}
