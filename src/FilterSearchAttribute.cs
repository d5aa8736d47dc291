/*
 * Empty marker attribute with no data, so only its presence on a target matters.
 */
using System;

public class FilterSearchAttribute : Attribute { }
