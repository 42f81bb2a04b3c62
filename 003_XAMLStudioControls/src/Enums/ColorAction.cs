/*
 * Lists the colour actions, named after their groups: colouring, colour change, colour option, and
 * contrast and brightness. No values are given, so they number from 0 in this order.
 */
namespace XAMLStudioControls.Enums
{
    /// <summary>
    /// The action that a colour action group carries out.
    /// </summary>
    public enum ColorAction
    {
        IsColoringRed,
        IsColoringGreen,
        IsColoringBlue,
        IsColoringBisque,
        IsColoringGray,
        IsColoringSetColor,
        IsColoringCustomColor,
        IsColorChangeBlue2Red,
        IsColorChangeBlue2Green,
        IsColorChangeRed2Green,
        IsColorOptionInvert,
        IsColorOptionShiftLeft,
        IsColorOptionShiftRight,
        IsColorOptionHalftone,
        IsContrast,
        IsBrightness
    }
}
