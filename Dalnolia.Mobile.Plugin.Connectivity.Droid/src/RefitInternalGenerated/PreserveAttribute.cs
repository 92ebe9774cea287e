/*
 * Declares a marker attribute with two boolean flags, excluded from code coverage.
 */
using System;
using System.Diagnostics.CodeAnalysis;
namespace RefitInternalGenerated {
    /// <summary>
    /// Not allowed on assemblies, modules, parameters or return values.
    /// </summary>
    [AttributeUsage (AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [ExcludeFromCodeCoverage]
    internal sealed class PreserveAttribute : Attribute {
        /// <summary>
        /// Public fields, so both can be set as named arguments; unset, they stay false.
        /// </summary>
        public bool AllMembers;
        public bool Conditional;
    }
}
