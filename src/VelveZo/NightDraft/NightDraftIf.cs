/*
 * Conditional branching for draft scripts: a container holds branch objects, and each branch can
 * evaluate its own condition against the running game's variables. Both the container and its
 * branches print themselves followed by their children, in order.
 */
using System;
using VelveZo.Core.GameInstancing;
using VelveZo.JalriRix;
using VelveZo.Variables;

namespace VelveZo.NightDraft
{
    /// <summary>
    /// Holds NightDraftIfElse branches; the first whose condition holds is played.
    /// </summary>
    [Serializable]
    public class NightDraftIf : NightDraftContainer
    {
        public NightDraftIf(NightDraft draft) : base(draft) { }

        /// <summary>
        /// Empty means there are no branches at all; a branch with no children of its own still
        /// counts.
        /// </summary>
        public override bool isEmpty { get { return children.Count == 0; } }

        public override string ToString()
        {
            string str = " - IF\r\n";
            foreach (NightDraftObject obj in children)
                str += obj.ToString();
            return str;
        }
    }

    /// <summary>
    /// A branch played when its variable holds: a remembered flag is set, or a number compares
    /// true with compareValue. A branch naming no variable is an else and always holds.
    /// </summary>
    [Serializable]
    public class NightDraftIfElse : NightDraftContainer
    {
        public VariableTextReference variableReference = new VariableTextReference();
        public ComparisonType comparison = ComparisonType.Equal;
        public int compareValue = 0;

        public NightDraftIfElse(NightDraft draft) : base(draft) { }

        public bool Evaluate()
        {
            // This check comes first, so an else branch never touches GameInstance.current or any
            // bank.
            if (variableReference.isEmpty)
                return true;

            // Looks up the bank by the reference's bank ID among the draft's dependencies, and
            // falls back to the draft's own bank when that lookup gives null.
            GameVariableBank bank = _draftRef.GetVariableBankDependency(variableReference.bankID) ?? _draftRef.variableBank;
            // GameInstance.current must be set whenever a variable is named.
            GameVariableStateManager variables = GameInstance.current.variables;

            // Only an integer variable found in the bank is compared as a number. Anything else,
            // including the case where bank is null, is read as a flag through GetState.
            if (bank != null && bank.GetVariable<IntegerGameVariable>(variableReference.variableID) != null)
            {
                int value = variables.GetNumber(bank, variableReference.variableID);
                switch (comparison)
                {
                    case ComparisonType.Greater:        return value > compareValue;
                    case ComparisonType.GreaterEqual:   return value >= compareValue;
                    case ComparisonType.Less:           return value < compareValue;
                    case ComparisonType.LessEqual:      return value <= compareValue;
                    // Equal, and any comparison not listed above, falls through to equality. For
                    // example, with value 3 and compareValue 2, Greater gives true and Equal gives
                    // false.
                    default:                            return value == compareValue;
                }
            }

            return variables.GetState(bank, variableReference.variableID);
        }

        public override string ToString()
        {
            string str = variableReference.isEmpty ? "   ELSE\r\n" : "   IF " + variableReference.text + "\r\n";
            foreach (NightDraftObject obj in children)
                str += obj.ToString();
            return str;
        }
    }
}
