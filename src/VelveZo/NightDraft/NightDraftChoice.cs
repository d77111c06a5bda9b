using System;
using System.Collections.Generic;

namespace VelveZo.NightDraft
{
    /// <summary>
    /// Offers the player its options. Options may sit in NightDraftIfElse branches, offered only
    /// while their condition holds.
    /// </summary>
    [Serializable]
    public class NightDraftChoice : NightDraftContainer
    {
        public string description = string.Empty;

        public NightDraftChoice(NightDraft draft) : base(draft) { }

        public override bool isEmpty { get { return children.Count == 0; } }

        /// <summary>
        /// The options offered now, in display order.
        /// </summary>
        public List<NightDraftChoiceOption> choices
        {
            get
            {
                List<NightDraftChoiceOption> offered = new List<NightDraftChoiceOption>();
                foreach (NightDraftObject obj in children)
                {
                    if (obj is NightDraftChoiceOption)
                        offered.Add((NightDraftChoiceOption)obj);
                    else if (obj is NightDraftIfElse && ((NightDraftIfElse)obj).Evaluate())
                    {
                        foreach (NightDraftObject sub in obj.children)
                        {
                            if (sub is NightDraftChoiceOption)
                                offered.Add((NightDraftChoiceOption)sub);
                        }
                    }
                }
                return offered;
            }
        }

        /// <summary>
        /// One option per offered choice, its text taken from the draft's dialogue package; an id
        /// missing from the package gives an option with no text.
        /// </summary>
        public DialogueChoice GenerateChoice()
        {
            DialogueChoice choice = new DialogueChoice();
            foreach (NightDraftChoiceOption option in choices)
            {
                DialogueLine line = _draftRef.dialogPack != null ? _draftRef.dialogPack[option.choiceTextID] : null;
                choice.options.Add(line ?? new DialogueLine(option.choiceTextID, string.Empty));
            }
            return choice;
        }

        public override string ToString()
        {
            string str = " - CHOICE: " + description + "\r\n";
            foreach (NightDraftObject obj in children)
                str += obj.ToString();
            return str;
        }
    }

    /// <summary>
    /// One answer of a choice; its children play when it is picked.
    /// </summary>
    [Serializable]
    public class NightDraftChoiceOption : NightDraftContainer
    {
        public string choiceTextID = string.Empty;

        public NightDraftChoiceOption(NightDraft draft) : base(draft) { }

        public override bool isEmpty { get { return string.IsNullOrEmpty(choiceTextID); } }

        public override string ToString()
        {
            string str = "   > [" + choiceTextID + "]\r\n";
            foreach (NightDraftObject obj in children)
                str += obj.ToString();
            return str;
        }
    }
}
