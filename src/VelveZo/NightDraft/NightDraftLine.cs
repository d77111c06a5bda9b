/*
 * A draft entry that points by ID to a dialogue line in the draft's dialogue package, caching the
 * package, the line and the speaker's display name. The line property looks the line up lazily.
 * Draw runs SelfInit once, which finds the package, loads the line and refreshes the cached name
 * from CharacterDatabase. RecacheOrCreateLine adds a new empty line to the package when none is
 * found.
 */
using System;
using VelveZo.Characters;
using VelveZo.JalriRix;
using UnityEngine;

namespace VelveZo.NightDraft
{
    [Serializable]
    public class NightDraftLine : NightDraftObject
    {
        [SerializeField] string lineID = string.Empty;
        /// <summary>
        /// ToString prints these serialized copies; the text is refreshed from the live line when
        /// the package has it.
        /// </summary>
        [SerializeField] string _cachedCharacterName = string.Empty;
        [SerializeField] string _cachedLineText = string.Empty;

        /// <summary>
        /// Not serialized, so SelfInit runs again after each reload.
        /// </summary>
        bool _isInit;

        DialogueLine _cachedLine;
        DialoguePackage _cachedPackage;

        public NightDraftLine (NightDraft draft) : base(draft) { }
        public NightDraftLine(NightDraft draft, string line) : base(draft)
        {
            lineID = line;
        }

        public override string firstSubitemPrefix { get { return "00"; } }

        /// <summary>
        /// Null until a package exists; the package lookup is retried on each get while no line is
        /// cached, and isEmpty treats a missing line as empty.
        /// </summary>
        public DialogueLine line
        {
            get
            {
                if (_cachedLine == null)
                {
                    if (_cachedPackage == null) {FindDialogPack();}
                    if (_cachedPackage != null) { _cachedLine = _cachedPackage[lineID]; }
                }
                return _cachedLine;
            }
        }

        public override bool isEmpty
        {
            get
            {
                return line == null || (string.IsNullOrEmpty(line.character) && string.IsNullOrEmpty(line.text));
            } 
        }

        public override string ToString()
        {
            if (line != null) { _cachedLineText = line.text; }
            // Example: ID L3, name Ann and text Hi give [L3] ANN: "Hi" followed by CRLF.
            return "["+lineID+"] " + _cachedCharacterName.ToUpper() +": \""+ _cachedLineText +"\"\r\n";
        }

        /// <summary>
        /// Its steps run once per instance, in order: find the package, load the line, then refresh
        /// the name, which needs the line already loaded.
        /// </summary>
        protected void SelfInit()
        {
            if (!_isInit)
            {
                FindDialogPack();
                CheckLineCreated();
                CheckNameForUpdatesIfIsInDatabase();
                _isInit = true;
            }
        }

        public void CheckLineCreated()
        {
            if (_cachedLine == null)
            {
                RecacheCurrentLine();
            }
        }

        public void CheckNameForUpdatesIfIsInDatabase()
        {
            if (_cachedLine != null && _cachedLine.character != _cachedCharacterName)
            {
                UpdateCachedCharacterName();
            }
        }

        void RecacheCurrentLine()
        {
            if (_cachedPackage == null) {FindDialogPack();}
            
            if (_cachedPackage != null && !string.IsNullOrEmpty(lineID))
            {
                _cachedLine = _cachedPackage[lineID];
            }

            // A line stored with an empty ID gets a fresh key from the package, and that key is
            // written to both the line and this entry.
            if (_cachedLine != null && string.IsNullOrEmpty(_cachedLine.lineID))
            {
                Debug.LogWarning("NightDraftLine points to a line with an empty ID! Reassigning line's lineID.");
                _cachedLine.lineID = lineID = _cachedPackage.GetNewKeyWithoutPrefix();
            }
        }

        public void RecacheOrCreateLine()
        {
            RecacheCurrentLine();

            // Requires the draft to have a dialogue package; the new line gets a fresh key and
            // empty text.
            if (_cachedLine == null)
            {
                FindDialogPack();
                lineID = _cachedPackage.GetNewKeyWithoutPrefix();
                _cachedPackage.AddLine(new DialogueLine(lineID, string.Empty));
                _cachedLine = _cachedPackage[lineID];
            }
        }

        void CheckAndRecacheOrCreateLine()
        {
            if (_cachedLine == null)
            {
                RecacheOrCreateLine();
            }
        }

        void FindDialogPack()
        {
            _cachedPackage = _draftRef.dialogPack;
        }

        public override void Draw(bool offscreen)
        {
            SelfInit();
        }

        public void UpdateCachedCharacterName()
        {
            // Callers must have a cached line first; the name stays unchanged when the character
            // ID is not in the database.
            if (CharacterDatabase.main.HasEntryWithID(_cachedLine.character))
            {
                _cachedCharacterName = CharacterDatabase.main.GetEntry(_cachedLine.character).name;
            }
        }

        protected virtual void DrawTextEntry(bool offscreen)
        {

        }

        public override void OnAdded()
        {
            
        }

        public override void OnRemoved()
        {
            
        }
    }
}
