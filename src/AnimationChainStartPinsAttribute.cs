/*
 * Declares a memberless custom attribute that can be applied to any target, since it has no
 * AttributeUsage.
 */
using UnityEngine;
using System;
using LitJson; // uses litjson. http://litjson.sourceforge.net/doc/LitJSON.html

public class AnimationChainStartPinsAttribute : System.Attribute
{
  
}
