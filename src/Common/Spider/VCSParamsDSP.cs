using System;

namespace Common.Spider
{
    /// <summary>
    /// A vibration control review status record of the review file. Its device layout is not
    /// defined in this library and no member is read here.
    /// </summary>
    public struct VCSParamsDSP
    {
    }
}
