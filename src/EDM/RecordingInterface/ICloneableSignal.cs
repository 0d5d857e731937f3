/*
 * Extends ICloneable with whether this instance is a clone and its clone name.
 */
using System;

namespace EDM.RecordingInterface
{
    public interface ICloneableSignal : ICloneable
    {
        bool IsCloned { get; }
        string CloneName { get; }
    }
}
