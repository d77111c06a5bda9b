/*
 * Draft entry that names a boolean game variable through a VariableTextReference and prints it as
 * a REMEMBER line. The constructor and Draw copy globalVariableName into the reference text when
 * that text is empty. The constructor and OnEnter then resolve the text to a BooleanGameVariable,
 * with OnEnter passing tryAdd as true.
 */
using VelveZo.Variables;
using System;
using VelveZo.JalriRix;
using UnityEngine;

namespace VelveZo.NightDraft
{
    [Serializable]
    public class NightDraftRemember : NightDraftObject
    {
        public string globalVariableName = string.Empty;
        public VariableTextReference variableReference = new VariableTextReference();

        bool _init = false;

        public NightDraftRemember(NightDraft draft, string globalVariableName = "") : base(draft)
        {
            this.globalVariableName = globalVariableName;

            // Resolution is skipped while the draft has no variable bank, leaving the reference
            // unresolved.
            if (draft.variableBank != null)
            {
                if (string.IsNullOrEmpty(variableReference.text))
                {
                    variableReference.text = globalVariableName;
                }
                variableReference.RecacheVariableFromTypedString<BooleanGameVariable>(draft, false);
            }
        }

        /// <summary>
        /// Emptiness follows the reference text, not globalVariableName.
        /// </summary>
        public override bool isEmpty { get { return variableReference.isEmpty; } }

        public override string ToString()
        {
            return " - REMEMBER: " + variableReference.text + "\r\n";
        }

        public static void DrawMisspelled(string text, Rect r, string errorString, int y = 0, bool centered = false)
        {
        }

        public override void Draw(bool offscreen)
        {
            if (string.IsNullOrEmpty(variableReference.text) && !string.IsNullOrEmpty(globalVariableName))
            {
                variableReference.text = globalVariableName;
            }
        }

        public override void OnEnter()
        {
            variableReference.RecacheVariableFromTypedString<BooleanGameVariable>(_draftRef, true);
        }

        public override void OnRemoved()
        {

        }
    }
}
