#pragma warning disable CS0108 // hides inherited member
#pragma warning disable CS0162 // unreachable code
#pragma warning disable CS0219 // assigned but never used
#pragma warning disable CS1591 // missing XML comment for publicly visible type or member
#pragma warning disable SA1507 // code should not contain multiple blank lines in a row
#pragma warning disable SA1649 // file name should match first type name

#nullable disable

namespace RefitInternalGenerated
{
    /// <summary>
    /// Marks a type, constructor, method, property, field, event or delegate
    /// so it does not get optimized away.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.AttributeUsageAttribute(
        global::System.AttributeTargets.Class
        | global::System.AttributeTargets.Struct
        | global::System.AttributeTargets.Enum
        | global::System.AttributeTargets.Constructor
        | global::System.AttributeTargets.Method
        | global::System.AttributeTargets.Property
        | global::System.AttributeTargets.Field
        | global::System.AttributeTargets.Event
        | global::System.AttributeTargets.Interface
        | global::System.AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : global::System.Attribute
    {
        /// <summary>
        /// Allows preserving the requested member or all its members.
        /// </summary>
        public bool AllMembers;

        /// <summary>
        /// Allows preserving the requested member only if a type that depends on it is used.
        /// </summary>
        public bool Conditional;
    }
}
