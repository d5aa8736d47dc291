/*
 * An attribute that stores the single method name passed to its constructor in onDropFunctionName.
 */
using System;
using UnityEngine;

public class TransformDropAttribute : System.Attribute
{
    public string onDropFunctionName;

    public TransformDropAttribute(string onDrop)
    {
        onDropFunctionName = onDrop;
    }
}
