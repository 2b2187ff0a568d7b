/*
 * Flag enums whose values combine with |. Default = Itself refers forward, which C# allows, and so
 * equals 1. WithMembers is 3, and the kind Default is 1|2|4 = 7.
 */
using System;

namespace Eldanix.XProtectIntegration.Common.Annotations
{
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        Members = 2,
        WithMembers = Itself | Members
    }

    [Flags]
    public enum ImplicitUseKindFlags
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        Access = 1,
        Assign = 2,
        InstantiatedWithFixedConstructorSignature = 4,
        InstantiatedNoFixedConstructorSignature = 8
    }
}
