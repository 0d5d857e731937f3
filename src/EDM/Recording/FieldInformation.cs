/*
 * Pairs a field's width in bytes with its .NET type; the copy constructor duplicates both values,
 * and UFFRecordField reads them once when it is built.
 */
using System;

namespace EDM.Recording
{
    public class FieldInformation
    {
        private readonly Type dataType;
        private readonly uint fieldWidth;

        public FieldInformation(uint bytes, Type types)
        {
            fieldWidth = bytes;
            dataType = types;
        }

        public FieldInformation(FieldInformation init)
        {
            dataType = init.dataType;
            fieldWidth = init.fieldWidth;
        }

        public uint FieldWidth => fieldWidth;

        public Type FieldType => dataType;
    }
}
