using System;

namespace Common
{
    /// <summary>
    /// Unit set asked for in SensitivityController.GetDefaultUnitName.
    /// </summary>
    public enum EUType
    {
        VDC_UNIT,
    }

    /// <summary>
    /// Host module a live signal belongs to (ISpiderLiveSignal.RelatedModuleType).
    /// </summary>
    public enum ModuleType
    {
    }

    /// <summary>
    /// Signal kind asked for through DelVDCGetSignal.
    /// </summary>
    public enum VDCSignalType
    {
    }
}
