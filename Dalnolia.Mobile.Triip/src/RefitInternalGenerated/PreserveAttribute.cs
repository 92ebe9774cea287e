/*
 * Declares an internal, sealed attribute carrying two flags; it can be applied to types,
 * constructors, methods, properties, fields and events, and is excluded from coverage.
 */
namespace RefitInternalGenerated {

    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Constructor | System.AttributeTargets.Delegate | System.AttributeTargets.Enum | System.AttributeTargets.Event | System.AttributeTargets.Field | System.AttributeTargets.Interface | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Struct)]
    sealed class PreserveAttribute : System.Attribute {
        /// <summary>
        /// Both flags are public fields that default to false, so usages set them by name, as in
        /// AllMembers = true.
        /// </summary>
        public bool AllMembers;
        public bool Conditional;
    }
}
