/*
 * Lists how strongly a lot property is needed; None is the default.
 */
namespace Shared.Common.Enums
{
    public enum PropertyRequirement
    {
        None, Optional, Required, NotNeeded
    }
}
