/*
 * Serializes two protocol messages with protobuf-net and checks both the exact wire bytes and the
 * value read back.
 */
using System.IO;
using ProtoBuf;
using Xunit;

public class ProtocolTests
{
    private static byte[] Write<T>(T message)
    {
        MemoryStream stream = new MemoryStream();
        Serializer.Serialize(stream, message);
        return stream.ToArray();
    }

    [Fact]
    public void EmptyMsgWritesItsRequiredZero_AndReadsItBack()
    {
        byte[] bytes = Write(new Protocol.EmptyMsg { holder = 0 });
        // Protobuf writes field 1 as tag byte 0x08 followed by varint 0, so the zero costs two
        // bytes.
        Assert.Equal(new byte[] { 0x08, 0x00 }, bytes);
        Assert.Equal(0, Serializer.Deserialize<Protocol.EmptyMsg>(new MemoryStream(bytes)).holder);
    }

    [Fact]
    public void SampleMsgWritesMinusOneInTenBytes_AndReadsItBack()
    {
        byte[] bytes = Write(new Pprotocol.SampleMsg { msg_id = -1 });
        // As an int32 varint, -1 is sign-extended to ten bytes, and one tag byte brings the total
        // to 11.
        Assert.Equal(11, bytes.Length);
        Assert.Equal(-1, Serializer.Deserialize<Pprotocol.SampleMsg>(new MemoryStream(bytes)).msg_id);
    }
}
