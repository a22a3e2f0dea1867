/*
 * Exposes one static dictionary from strings to integers, shared assembly-wide.
 */
using System;
using System.Collections.Generic;

internal class CodePageMap
{
    internal static Dictionary<String, int> codetopagemap;
}
