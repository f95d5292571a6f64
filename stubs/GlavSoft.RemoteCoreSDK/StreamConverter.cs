// Stand-in for the vendor's remote-desktop SDK (not served here): turns an .ico stream into a .cur one.
using System.Buffers.Binary;
using System.IO;

namespace GlavSoft.RemoteCoreSDK.SystemHelpers;

public static class StreamConverter
{
    public static Stream ToCursor(Stream ico, int hotSpotX, int hotSpotY)
    {
        ArgumentNullException.ThrowIfNull(ico);
        using var buffer = new MemoryStream();
        ico.CopyTo(buffer);
        var bytes = buffer.ToArray();
        var count = bytes.Length < 6 ? -1 : BinaryPrimitives.ReadUInt16LittleEndian(bytes.AsSpan(4));
        if (count < 0 || bytes.Length < 6 + 16 * count) throw new InvalidDataException("Not an .ico stream");
        (bytes[2], bytes[3]) = (2, 0); // type: 1 icon, 2 cursor
        for (var entry = 6; entry < 6 + 16 * count; entry += 16)
        {
            BinaryPrimitives.WriteUInt16LittleEndian(bytes.AsSpan(entry + 4), (ushort)hotSpotX);
            BinaryPrimitives.WriteUInt16LittleEndian(bytes.AsSpan(entry + 6), (ushort)hotSpotY);
        }
        return new MemoryStream(bytes);
    }
}
