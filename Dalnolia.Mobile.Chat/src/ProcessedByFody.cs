/// <summary>
/// Holds two internal string constants naming the Fody and RealmWeaver versions.
/// </summary>
internal class ProcessedByFody
{
    internal const string FodyVersion = "3.0.3.0";
    internal const string RealmWeaver = "3.1.0.0";
}
