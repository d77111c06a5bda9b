/*
 * Draft entry that sets, increases or decreases an integer game variable. The variable is named by
 * a VariableTextReference, resolved to an IntegerGameVariable at construction and in OnEnter. Set
 * reads the current value from a GameVariableStateManager, applies setAmount according to setType
 * and writes the result back.
 */
using System;
using VelveZo.JalriRix;
using VelveZo.Variables;
using UnityEngine;

namespace VelveZo.NightDraft
{
    [Serializable]
    public class NightDraftSetValue : NightDraftObject
    {
        public enum SetType { Equals, Increase, Decrease }

        public SetType setType = SetType.Equals;

        public int setAmount = 0;

        public string globalVariableName = string.Empty;
        public VariableTextReference variableReference = new VariableTextReference();

        bool _init = false;

        public NightDraftSetValue(NightDraft draft) : base(draft)
        {
            // Skipped while the draft has no variable bank, leaving the reference unresolved.
            if (draft.variableBank != null)
            {
                if (string.IsNullOrEmpty(variableReference.text))
                {
                    variableReference.text = globalVariableName;
                }
                variableReference.RecacheVariableFromTypedString<IntegerGameVariable>(draft, false);
            }
        }

        public override bool isEmpty { get { return variableReference.isEmpty; } }

        public override string ToString()
        {
            return " - SET: " + variableReference.text + "\r\n";
        }

        public static void DrawMisspelled(string text, Rect r, string errorString, int y = 0, bool centered = false)
        {
        }

        /// <summary>
        /// Fills an empty reference text from globalVariableName without resolving it.
        /// </summary>
        public override void Draw(bool offscreen)
        {
            if (string.IsNullOrEmpty(variableReference.text) && !string.IsNullOrEmpty(globalVariableName))
            {
                variableReference.text = globalVariableName;
            }
        }

        public void Set(GameVariableStateManager manager)
        {
            // A loaded draft is built without constructors, so the variable is resolved here.
            if (variableReference.cachedVariable == null) { variableReference.ReloadVariableFromIDs(_draftRef); }
            // Nothing changes when the variable cannot be resolved, or, below, when it is not an
            // integer variable.
            if (variableReference.cachedVariable == null) { return; }

            if (variableReference.cachedVariable is IntegerGameVariable)
            {
                // Reads from the bank and ID that the reference resolved, which may be a
                // dependency bank rather than the draft's own.
                int currentValue = manager.GetNumber(variableReference.cachedBank, variableReference.variableID);
                // Example: with a current value of 5 and setAmount 3, Equals gives 3, Increase
                // gives 8 and Decrease gives 2; int arithmetic wraps on overflow by default.
                switch (setType)
                {
                    case SetType.Equals:
                        currentValue = setAmount;
                        break;
                    case SetType.Increase:
                        currentValue += setAmount;
                        break;
                    case SetType.Decrease:
                        currentValue -= setAmount;
                        break;
                    default:
                        break;
                }

                manager.SetNumber(variableReference.cachedBank, variableReference.variableID, currentValue);
            }
        }

        public override void OnEnter()
        {
            variableReference.RecacheVariableFromTypedString<IntegerGameVariable>(_draftRef, true);
        }

        public override void OnRemoved()
        {

        }
    }
}
