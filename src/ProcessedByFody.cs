/*
 * Declares a class that exposes two internal string constants.
 */
using System;

/// <summary>
/// Has no members other than the two constants.
/// </summary>
class ProcessedByFody
{
    internal const String FodyVersion = "2.0.0";
    internal const string Costura = "1.6.2.0";
}
