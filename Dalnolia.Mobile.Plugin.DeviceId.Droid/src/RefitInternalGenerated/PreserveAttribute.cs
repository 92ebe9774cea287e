/*
 * Declares an internal marker attribute, excluded from code coverage, that can be placed on most
 * kinds of type and member. It has no logic, only two public boolean fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace RefitInternalGenerated
{
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    internal sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
