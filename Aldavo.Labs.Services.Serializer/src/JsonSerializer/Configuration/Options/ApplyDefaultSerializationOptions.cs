/*
 * Options read by ApplyDefaults, where UTC converters are added unless UseUtcDateTime is set
 * false.
 */
namespace Aldavo.Labs.Services.Serializer.JsonSerializer.Configuration.Options;

public class ApplyDefaultSerializationOptions
{
    #region Properties
    public bool UseUtcDateTime { get; set; } = true;
    #endregion
}
