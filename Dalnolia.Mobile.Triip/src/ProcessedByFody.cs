/*
 * Holds two internal version strings as constants on an internal class.
 */
using System.Diagnostics.CodeAnalysis;


internal class ProcessedByFody
{
    internal const string FodyVersion = "3.0.3.0";
    internal const string RealmWeaver = "3.1.0.0";
}
