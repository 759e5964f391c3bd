namespace Aldavo.Labs.Utilities.Enums.Descriptor;

/// <summary>
/// One member of an enum: its numeric value, its name and its label.
/// </summary>
public class EnumDescriptor
{
    public int Value { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Label { get; set; } = string.Empty;
}
