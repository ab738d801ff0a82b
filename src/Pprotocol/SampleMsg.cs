/*
 * protobuf-net message carrying one required int, msg_id, as field 1.
 */
using System;
using ProtoBuf;

namespace Pprotocol
{
    [Serializable, ProtoContract(Name = @"SampleMsg")]
    public class SampleMsg : IExtensible
    {
        private int _msg_id;
        /// <summary>
        /// TwosComplement writes a plain varint, so a negative id takes ten bytes.
        /// </summary>
        [ProtoMember(1, IsRequired = true, Name = @"msg_id", DataFormat = DataFormat.TwosComplement)]
        public int msg_id
        {
            get { return _msg_id; }
            set { _msg_id = value; }
        }
        private IExtension extensionObject;
        /// <summary>
        /// Holds fields read from the wire that this contract does not declare.
        /// </summary>
        IExtension IExtensible.GetExtensionObject(bool createIfMissing)
        { return Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    }
}
