namespace Aldavo.Labs.Utilities.Extensions.Streams;

using System;
using System.IO;

public static class StreamsExtensions
{
    /// <summary>
    /// Parse current <see cref="Stream"/> as a byte array
    /// </summary>
    /// <param name="stream">Current stream</param>
    /// <returns>A byte[] array for the current stream.</returns>
    public static byte[] ToBytesArray(this Stream stream)
    {
        // The stream is always rewound, so the whole content is returned whatever the caller's
        // position was. This requires a seekable stream.
        stream.Position = 0;

        // Avoid useless operations if the current type is a memory stream
        if (stream is MemoryStream memory)
            return memory.ToArray();

        // Instantiate a new memory stream and read form the provided stream
        using MemoryStream destination = new();

        // CopyTo reads from the current position, which is why the rewind above is needed. ToArray
        // copies the whole buffer whatever the Position.
        stream.CopyTo(destination);
        destination.Position = 0;
        return destination.ToArray();
    }

    /// <summary>
    /// Encode the current <see cref="Stream"/> value to a base 64 string
    /// </summary>
    /// <param name="stream">Current stream</param>
    /// <returns>A base 64 encoded string</returns>
    public static string ToBase64String(this Stream stream) => Convert.ToBase64String(stream.ToBytesArray());
}
