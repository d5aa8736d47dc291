/*
 * Converts a Unity Resolution to and from config text in the form [1920x1080x60] for SharpConfig:
 * width, height and refresh rate joined by x inside brackets.
 */
using SharpConfig;
using System;
using UnityEngine;

public class ResolutionSettingConverter : TypeStringConverter<Resolution>
{
    public override string ConvertToString(object value)
    {
        Resolution r = (Resolution)value;
        return string.Format("[{0}x{1}x{2}]", r.width, r.height, r.refreshRate);
    }

    public override object ConvertFromString(string value, Type hint)
    {
        // Trims the brackets and splits on x; a non-numeric part makes int.Parse throw, and fewer
        // than three parts throw an index error.
        string[] args = value.Trim(new char[] { '[', ']' }).Split('x');

        Resolution r = new Resolution();
        r.width = int.Parse(args[0]);
        r.height = int.Parse(args[1]);
        r.refreshRate = int.Parse(args[2]);

        return r;
    }
}
