/*
 * Links a typed variable name to a game variable: text holds either a name or bank.name, and
 * bankID and variableID store the resolved identifiers. RecacheVariableFromTypedString goes from
 * the text to the IDs and the cached variable; ReloadVariableFromIDs goes from the IDs back to the
 * variable and rewrites the text. The cached variable and bank are not serialized, so one of these
 * methods must run after loading before cachedVariable is used.
 */
using VelveZo.Variables;
using System;
using System.Linq;
using UnityEngine;

namespace VelveZo.NightDraft
{
    [Serializable]
    public class VariableTextReference
    {
        public string text = string.Empty;
        public string bankID = string.Empty;
        public string variableID = string.Empty;

        GameVariable _cachedVariable = null;
        GameVariableBank _cachedBank = null;

        public VariableTextReference()
        {

        }

        public GameVariable cachedVariable { get { return _cachedVariable; } }

        public GameVariableBank cachedBank { get { return _cachedBank; } }

        public bool isEmpty { get { return string.IsNullOrEmpty(text); } }

        public void RecacheVariableFromTypedString<T>(NightDraft draftRef, bool tryAdd = false) where T : GameVariable
        {
            _cachedVariable = null;
            _cachedBank = draftRef.variableBank;
            bankID = string.Empty;
            variableID = string.Empty;

            string fullText = text;
            string variableName = text;
            // Only the first dot splits: Items.key.count gives bank Items and name key.count. A
            // dot at the start or end leaves the whole text as a name in the draft's own bank.
            int separatorIndex = fullText.IndexOf(".");
            if (separatorIndex > 0 && separatorIndex < fullText.Length - 1)
            {
                bankID = fullText.Substring(0, separatorIndex);
                variableName = fullText.Substring(separatorIndex + 1);
                GameVariableBank depBank = draftRef.GetVariableBankDependency(bankID);
                if (depBank != null)
                {
                    _cachedBank = depBank;
                }
                else
                {
                    // An unknown bank prefix leaves bankID set and the variable null, with the
                    // cached bank still the draft's own.
                    return;
                }
            }

            GameVariableEntry entry = _cachedBank != null ? _cachedBank.GetEntryByName(variableName) : null;

            if (entry != null && !string.IsNullOrEmpty(variableName))
            {
                variableID = entry.id;
                _cachedVariable = entry.variable;
            }
        }

        /// <summary>
        /// Reloads the cached variable and its text from the stored bank and variable IDs.
        /// </summary>
        public void ReloadVariableFromIDs(NightDraft draftRef)
        {
            _cachedVariable = null;
            _cachedBank = draftRef.variableBank;
            // An empty bankID still goes through the dependency lookup; a null result falls back
            // to the draft's own bank.
            GameVariableBank depBank = draftRef.GetVariableBankDependency(bankID);
            if (depBank != null)
            {
                _cachedBank = depBank;
            }

            GameVariableEntry entry = _cachedBank != null ? _cachedBank.GetEntry(variableID) : null;

            if (entry != null)
            {
                _cachedVariable = entry.variable;

                if (!string.IsNullOrEmpty(bankID))
                {
                    text = bankID + "." + entry.name;
                }
                else
                {
                    text = entry.name;
                }
            }
        }
    }
}
