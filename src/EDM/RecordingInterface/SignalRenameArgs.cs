/*
 * Event arguments carrying a signal's old and new names, set once by the constructor and exposed
 * through getter-only properties.
 */
using System;

namespace EDM.RecordingInterface
{
    public class SignalRenameArgs : EventArgs
    {
        private string oldName;

        private string newName;

        public SignalRenameArgs(string _oldName, string _newName)
            : base()
        {
            oldName = _oldName;
            newName = _newName;
        }

        public string OldName
        {
            get { return oldName; }
        }

        public string NewName
        {
            get { return newName; }
        }
    }
}
