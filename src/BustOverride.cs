/// <summary>
/// Shows a character's bust in the given costume instead of the default one.
/// </summary>
[System.Serializable]
public class BustOverride
{
    public string characterID = string.Empty;
    public string costumeID = string.Empty;
}
