using System;
using UnityEngine;

//flag that a string is referring to a character name
[AttributeUsage(AttributeTargets.Field)]
public class CharacterReferenceAttribute : PropertyAttribute
{
  
}
