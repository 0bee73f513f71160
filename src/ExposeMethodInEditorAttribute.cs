/*
 * Marker attribute with no data, allowed only on methods.
 */
using System;
using UnityEngine;

[AttributeUsage(AttributeTargets.Method)]
public class ExposeMethodInEditorAttribute : System.Attribute 
{
}
