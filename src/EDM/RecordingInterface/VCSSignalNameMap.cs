/*
 * Classifies a signal by its name prefix. The static constructor maps six lower-case prefixes,
 * each ending in "(", to VCSSignalType values, and GetVCSSignalType returns the type whose prefix
 * starts the lower-cased name, or Normal.
 */
using System;
using System.Collections.Generic;

namespace EDM.RecordingInterface
{
    public static class VCSSignalNameMap
    {
        static Dictionary<string, VCSSignalType> signalNameTypeDic;

        static VCSSignalNameMap()
        {
            signalNameTypeDic = new Dictionary<string, VCSSignalType>();
            signalNameTypeDic["profile("] = VCSSignalType.Profile;
            signalNameTypeDic["highabort("] = VCSSignalType.HighAbort;
            signalNameTypeDic["lowabort("] = VCSSignalType.LowAbort;
            signalNameTypeDic["highalarm("] = VCSSignalType.HighAlarm;
            signalNameTypeDic["lowalarm("] = VCSSignalType.LowAlarm;
            signalNameTypeDic["control("] = VCSSignalType.Control;
        }

        /// <summary>
        /// No key is a prefix of another, so at most one matches and dictionary order does not
        /// matter. For example, "HighAbort(Ch1)" gives HighAbort, while "Control" without "(" and
        /// null or empty names give Normal.
        /// </summary>
        public static VCSSignalType GetVCSSignalType(string signalName)
        {
            if (string.IsNullOrEmpty(signalName))
                return VCSSignalType.Normal;

            foreach (KeyValuePair<string, VCSSignalType> item in signalNameTypeDic)
            {
                if (signalName.ToLower().StartsWith(item.Key))
                    return item.Value;
            }

            return VCSSignalType.Normal;
        }
    }
}
