/*
 * Bit flags, one bit per region, so several regions combine in one value.
 */
using System;

[Flags]
public enum CloudRegionFlag
{
    eu = 1 << 0,
    us = 1 << 1,
    asia = 1 << 2,
    jp = 1 << 3,
    au = 1 << 4
}
