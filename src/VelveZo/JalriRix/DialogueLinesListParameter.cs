/*
 * A list parameter whose rows are drawn 78 units tall, which feeds ListParameter's height of 40
 * plus 78 per item, and which keeps a package name that changes only when a different value is
 * assigned.
 */
using System.Collections.Generic;
using VelveZo.Core;
using VelveZo.JSONUtility;
using UnityEngine;

namespace VelveZo.JalriRix
{
    public class DialogueLinesListParameter : ListParameter
    {
        List<string> _allLineKeys;
        List<string> _allLineKeysWithTranslation = new List<string>();

        DialoguePackage _currentPackage;

        string _packageName = string.Empty;

        public DialogueLinesListParameter(string paramName) : base(paramName)
        {
            // Example: three items give a height of 40 + 78 * 3 = 274.
            _itemHeight = 78;
        }

        public DialoguePackage currentPackage
        {
            get { return _currentPackage; }
        }

        public string packageName
        {
            get { return _packageName;  }
            set
            {
                if (_packageName != value )
                {

                    _packageName = value;
                }
            }
        }
    }
}
