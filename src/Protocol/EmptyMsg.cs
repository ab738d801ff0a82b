/*
 * protobuf-net message whose only content is the required int field holder, number 1.
 */
using System;
using ProtoBuf;

namespace Protocol
{
    [Serializable, ProtoContract(Name = @"EmptyMsg")]
    public class EmptyMsg : IExtensible
    {
        private int _holder;
        /// <summary>
        /// Marked required, so the serializer writes it even when it is zero.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"holder", DataFormat = DataFormat.TwosComplement)]
        public int holder
        {
            get { return _holder; }
            set { _holder = value; }
        }
        private IExtension extensionObject;
        /// <summary>
        /// Extension storage for fields this contract does not declare.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
