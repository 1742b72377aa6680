using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One binary save stream that either writes or reads through the same calls, so a single
/// Serialize routine covers both directions. The format version leads the stream.
/// </summary>
public class Serializer
{
    /// <summary>
    /// Low-quality vectors keep 1/1000 of a unit in an unsigned 16-bit value per axis, so each
    /// axis must lie between 0 and 65.5.
    /// </summary>
    private const float VectorLQScale = 1000f;

    private readonly MemoryStream stream;
    private readonly BinaryReader reader;
    private readonly BinaryWriter writer;
    private readonly List<string> sections = new List<string>();

    public int Version { get; private set; }
    public bool IsReading { get { return reader != null; } }
    public bool IsWriting { get { return writer != null; } }

    /// <summary>
    /// The labels of the SerializerDebug sections currently open, outermost first.
    /// </summary>
    public string Section { get { return string.Join("/", sections.ToArray()); } }

    /// <summary>
    /// A writing stream; the version is written first.
    /// </summary>
    public Serializer(int version)
    {
        stream = new MemoryStream();
        writer = new BinaryWriter(stream);
        Version = version;
        writer.Write(version);
    }

    /// <summary>
    /// A reading stream over saved data; the version is read first.
    /// </summary>
    public Serializer(byte[] data)
    {
        stream = new MemoryStream(data, false);
        reader = new BinaryReader(stream);
        Version = reader.ReadInt32();
    }

    public byte[] ToArray()
    {
        writer.Flush();
        return stream.ToArray();
    }

    public void BeginSection(string label)
    {
        sections.Add(label);
    }

    public void EndSection()
    {
        if (sections.Count > 0)
            sections.RemoveAt(sections.Count - 1);
    }

    // Each Serialize writes the value, or replaces it with the value read. The result is true when
    // a value was read.

    public bool Serialize(ref byte value)
    {
        if (IsReading) value = reader.ReadByte(); else writer.Write(value);
        return IsReading;
    }

    public bool Serialize(ref short value)
    {
        if (IsReading) value = reader.ReadInt16(); else writer.Write(value);
        return IsReading;
    }

    public bool Serialize(ref ushort value)
    {
        if (IsReading) value = reader.ReadUInt16(); else writer.Write(value);
        return IsReading;
    }

    public bool Serialize(ref int value)
    {
        if (IsReading) value = reader.ReadInt32(); else writer.Write(value);
        return IsReading;
    }

    public bool Serialize(ref uint value)
    {
        if (IsReading) value = reader.ReadUInt32(); else writer.Write(value);
        return IsReading;
    }

    public bool Serialize(ref float value)
    {
        if (IsReading) value = reader.ReadSingle(); else writer.Write(value);
        return IsReading;
    }

    /// <summary>
    /// A null string is written as an empty one.
    /// </summary>
    public bool Serialize(ref string value)
    {
        if (IsReading) value = reader.ReadString(); else writer.Write(value ?? string.Empty);
        return IsReading;
    }

    /// <summary>
    /// The length comes first; a null array is written as empty. Reading allocates a new array.
    /// </summary>
    public bool Serialize(ref int[] value)
    {
        int length = value != null ? value.Length : 0;
        Serialize(ref length);
        if (IsReading)
            value = new int[length];
        for (int i = 0; i < length; i++)
            Serialize(ref value[i]);
        return IsReading;
    }

    // Each SerializeInline writes the value given and returns it, or returns the value read.

    public byte SerializeInline(byte value)
    {
        Serialize(ref value);
        return value;
    }

    public sbyte SerializeInline(sbyte value)
    {
        byte b = (byte)value;
        Serialize(ref b);
        return (sbyte)b;
    }

    public short SerializeInline(short value)
    {
        Serialize(ref value);
        return value;
    }

    public ushort SerializeInline(ushort value)
    {
        Serialize(ref value);
        return value;
    }

    public int SerializeInline(int value)
    {
        Serialize(ref value);
        return value;
    }

    public uint SerializeInline(uint value)
    {
        Serialize(ref value);
        return value;
    }

    public float SerializeInline(float value)
    {
        Serialize(ref value);
        return value;
    }

    // Low-quality forms keep less precision than the value has.

    /// <summary>
    /// Whole seconds; a read date is in UTC.
    /// </summary>
    public bool SerializeLQ(ref DateTime value)
    {
        long seconds = value.Ticks / TimeSpan.TicksPerSecond;
        if (IsReading) seconds = reader.ReadInt64(); else writer.Write(seconds);
        if (IsReading)
            value = new DateTime(seconds * TimeSpan.TicksPerSecond, DateTimeKind.Utc);
        return IsReading;
    }

    /// <summary>
    /// Whole seconds; TimeSpan.MaxValue (the "never" value) comes back as itself.
    /// </summary>
    public bool SerializeLQ(ref TimeSpan value)
    {
        long maxSeconds = TimeSpan.MaxValue.Ticks / TimeSpan.TicksPerSecond;
        long seconds = value.Ticks / TimeSpan.TicksPerSecond;
        if (IsReading) seconds = reader.ReadInt64(); else writer.Write(seconds);
        if (IsReading)
            value = seconds >= maxSeconds ? TimeSpan.MaxValue : TimeSpan.FromTicks(seconds * TimeSpan.TicksPerSecond);
        return IsReading;
    }

    /// <summary>
    /// Each axis as an unsigned 16-bit count of thousandths, clamped to 0..65.535.
    /// </summary>
    public bool SerializeLQ(ref Vector3 value)
    {
        ushort x = (ushort)Mathf.Clamp(Mathf.RoundToInt(value.x * VectorLQScale), 0, ushort.MaxValue);
        ushort y = (ushort)Mathf.Clamp(Mathf.RoundToInt(value.y * VectorLQScale), 0, ushort.MaxValue);
        ushort z = (ushort)Mathf.Clamp(Mathf.RoundToInt(value.z * VectorLQScale), 0, ushort.MaxValue);
        Serialize(ref x);
        Serialize(ref y);
        Serialize(ref z);
        if (IsReading)
            value = new Vector3(x / VectorLQScale, y / VectorLQScale, z / VectorLQScale);
        return IsReading;
    }
}
