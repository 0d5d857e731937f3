/*
 * Event arguments reporting which signal property changed along with its old and new values; all
 * three are set once in the constructor and exposed through getter-only properties.
 */
using System;

namespace EDM.RecordingInterface
{
    public class SignalPropertyChangeArgs : EventArgs
    {
        private SignalPropertyMembers propEntity;
        private object oldPropValue;
        private object newPropValue;

        /// <summary>
        /// Values are stored as passed, so value types arrive boxed and handlers must cast them
        /// back to the property's type.
        /// </summary>
        public SignalPropertyChangeArgs(SignalPropertyMembers propMem, object oldVal, object newVal)
            : base()
        {
            this.propEntity = propMem;
            this.oldPropValue = oldVal;
            this.newPropValue = newVal;
        }

        public SignalPropertyMembers PropertyEntity
        {
            get { return this.propEntity; }
        }

        public object OldValue
        {
            get { return this.oldPropValue; }
        }

        public object NewValue
        {
            get { return this.newPropValue; }
        }
    }
}
