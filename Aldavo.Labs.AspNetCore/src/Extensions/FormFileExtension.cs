/*
 * Reads the stream of an uploaded form file into a Base64 string and disposes the stream
 * afterwards.
 */
using Microsoft.AspNetCore.Http;
using Aldavo.Labs.Utilities.Extensions.Streams;

namespace Aldavo.Labs.AspNetCore.Extensions;

public static class FormFileExtension {
    public static string ToBase64String(this IFormFile formFile) {
        using var read = formFile.OpenReadStream();
        return read.ToBase64String();
    }
}
