/*
 * Holds a title shot and an ordered list of journal shots. PopShot hands the shots out
 * round-robin, starting at the first and wrapping after the last. It returns the same instances
 * without removing them, and returns null when the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class JournalShotList : MonoBehaviour
{
    // ------------------------------------------------------------------------------------------------------------------------------
    // INTERFACE
    public RalraniaJournalShot titleShot;
    public List<RalraniaJournalShot> shots = new List<RalraniaJournalShot>();

    // ------------------------------------------------------------------------------------------------------------------------------
    // MAIN FUNCTION
    private int _current = -1;
    public RalraniaJournalShot PopShot()
    {
        if(shots.Count > 0)
        {
            _current++;

            if(_current >= shots.Count)
            {
                _current = 0;
            }

            return shots[_current];
        }
        else
        {
            return null;
        }
    }
}
