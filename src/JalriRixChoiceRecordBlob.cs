using System;
using System.Collections.Generic;

/// <summary>
/// The options a player picked in one script or draft: the option chosen per choice node id.
/// </summary>
[Serializable]
public class JalriRixChoiceRecordBlob
{
    public string       script              = string.Empty;
    public List<int>    nodeIDs             = new List<int>();
    public List<int>    selections          = new List<int>();

    /// <summary>
    /// A later pick at the same node replaces the earlier one.
    /// </summary>
    public void SetChoiceRecord(int nodeID, int selection)
    {
        int i = nodeIDs.IndexOf(nodeID);
        if (i < 0)
        {
            nodeIDs.Add(nodeID);
            selections.Add(selection);
        }
        else
        {
            selections[i] = selection;
        }
    }

    /// <summary>
    /// -1 when nothing was picked at the node.
    /// </summary>
    public int GetChoiceRecord(int nodeID)
    {
        int i = nodeIDs.IndexOf(nodeID);
        return i < 0 ? -1 : selections[i];
    }
}
