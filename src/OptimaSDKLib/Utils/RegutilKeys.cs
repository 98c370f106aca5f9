/*
 * Names the five Windows registry root hives by their usual abbreviations.
 */
using Microsoft.Win32;

namespace OptimaSDKLib.Utils
{
    public enum RegutilKeys
    {
        HKCR,
        HKCU,
        HKLM,
        HKU,
        HKCC,
    }
}
