using System.Collections.Generic;

/// <summary>
/// The options offered to the player, in display order.
/// </summary>
public class DialogueChoice
{
    public List<DialogueLine>   options                 = new List<DialogueLine>();
}

/// <summary>
/// One showing of a choice; the first Select wins.
/// </summary>
public class DialogueChoiceInstance
{
    private DialogueChoice      _choice;
    private int                 _selectedIndex          = -1;

    public DialogueChoiceInstance(DialogueChoice choice)
    {
        _choice     = choice;
    }

    public DialogueChoice       choice                  { get { return _choice; } }
    public int                  selectedIndex           { get { return _selectedIndex; } }
    public bool                 wasSelected             { get { return _selectedIndex >= 0; } }

    public void Select(int index)
    {
        if (!wasSelected)
            _selectedIndex = index;
    }
}
