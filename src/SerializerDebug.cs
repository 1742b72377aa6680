using System;

/// <summary>
/// Marks a labelled section of a save stream for as long as the using block lasts, so a failed
/// load can say where in the stream it failed (Serializer.Section).
/// </summary>
public struct SerializerDebug : IDisposable
{
    private readonly Serializer serializer;

    public SerializerDebug(Serializer serializer, string label)
    {
        this.serializer = serializer;
        serializer.BeginSection(label);
    }

    public void Dispose()
    {
        if (serializer != null)
            serializer.EndSection();
    }
}
