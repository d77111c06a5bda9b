/*
 * Maps short strings to types and back so stored type references stay compact. The static
 * constructor fills a fixed table once. FindType resolves a short string, or falls back to
 * Type.GetType when the string is not registered. FindString returns the short string for a
 * registered type, or otherwise the assembly-qualified name, which Type.GetType can resolve again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace VelveZo.Core
{
    public static class TypeIdentifiers
    {
        /// <summary>
        /// Filled only by the static constructor; each key and each type appears at most once.
        /// </summary>
        private static Dictionary<string, Type> _typeHash;
        static TypeIdentifiers()
        {
            // Order decides conflicts: the first name registered for a type is kept, and later
            // names for it are refused.
            _typeHash = new Dictionary<string, Type>();

            Register("intp" , typeof(VelveZo.JalriRix.IntegerParameter));
            Register("boolp", typeof(VelveZo.JalriRix.BooleanParameter));
            Register("strp" , typeof(VelveZo.JalriRix.StringParameter));
            Register("objp" , typeof(VelveZo.JalriRix.UnityObjectParameter));
            Register("nump" , typeof(VelveZo.JalriRix.NumberParameter));
            Register("colp" , typeof(VelveZo.JalriRix.ColorParameter));
            Register("v3p"  , typeof(VelveZo.JalriRix.Vector3Parameter));
            Register("lstp" , typeof(VelveZo.JalriRix.ListParameter));
            Register("enump" , typeof(VelveZo.JalriRix.EnumParameter));
            Register("metap", typeof(VelveZo.JalriRix.MetaDataParameter));
            Register("chrp", typeof(VelveZo.JalriRix.CharacterSelectionParameter));
            Register("scenp", typeof(VelveZo.JalriRix.SceneSelectionParameter));
            Register("pckp", typeof(VelveZo.JalriRix.PackageSelectionParameter));
            Register("animlp", typeof(VelveZo.JalriRix.AnimatorLayerParameter));
            Register("animsp", typeof(VelveZo.JalriRix.AnimatorStateParameter));
            Register("animtp", typeof(VelveZo.JalriRix.AnimatorTriggerParameter));
            Register("diagp", typeof(VelveZo.JalriRix.DialogueLinesListParameter));

            Register("ndch", typeof(VelveZo.NightDraft.NightDraftChoice));
            Register("ndop", typeof(VelveZo.NightDraft.NightDraftChoiceOption));
            Register("ndli", typeof(VelveZo.NightDraft.NightDraftLine));
            Register("ndgo", typeof(VelveZo.NightDraft.NightDraftGoTo));
            Register("ndif", typeof(VelveZo.NightDraft.NightDraftIf));
            Register("ndel", typeof(VelveZo.NightDraft.NightDraftIfElse));
            Register("ndtg", typeof(VelveZo.NightDraft.NightDraftTag));
            Register("ndend", typeof(VelveZo.NightDraft.NightDraftEndpoint));
            Register("ndnt", typeof(VelveZo.NightDraft.NightDraftNote));
            
            Register("ndw", typeof(VelveZo.NightDraft.NightDraftWait));
            Register("ndrm", typeof(VelveZo.NightDraft.NightDraftRemember));
            Register("ndsd", typeof(VelveZo.NightDraft.NightDraftStageDirection));
            
            Register("sprt", typeof(UnityEngine.Sprite));
            Register("tex", typeof(UnityEngine.Texture));
            Register("go", typeof (UnityEngine.GameObject));
            Register("obj", typeof(UnityEngine.Object));
            Register("trns", typeof(UnityEngine.Transform));
            Register("anim", typeof(UnityEngine.Animator));
            Register("sprite", typeof(UnityEngine.Sprite));

            Register("sprite", typeof(UnityEngine.Sprite));
        }

        private static void Register(string shortName, Type type)
        {
            // Rejects both a reused short name and a type already registered under another name,
            // logging an error in either case.
            if (!_typeHash.ContainsKey(shortName) && !_typeHash.ContainsValue(type))
            {
                _typeHash.Add(shortName, type);
            }
            else
            {
                Debug.LogError("Multiple types registered for short string '" + shortName + "'!");
            }
        }

        public static Type FindType(string str)
        {
            Type t;
            if (_typeHash.TryGetValue(str, out t))
            {
                return t;
            }
            else
            {
                // Unregistered strings go to Type.GetType, which returns null rather than throwing
                // when nothing matches.
                return Type.GetType(str);
            }
        }

        public static string FindString(Type t)
        {
            // Scans the table in a line; since each type is stored under one key, at most one key
            // can match.
            foreach (string key in _typeHash.Keys)
            {
                if (_typeHash[key] == t)
                {
                    return key;
                }
            }

            // For example, typeof(UnityEngine.Sprite) gives "sprt", while an unregistered type
            // gives its assembly-qualified name. Passing either string back to FindType returns
            // the same type.
            return t.AssemblyQualifiedName;
        }
    }
}
