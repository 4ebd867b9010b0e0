/// <summary>
/// Cloud region codes with explicit values; au is 5 while none is 4.
/// </summary>
public enum CloudRegionCode
{
    eu = 0,
    us = 1,
    asia = 2,
    jp = 3,
    au = 5,
    none = 4
}
