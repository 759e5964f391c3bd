/*
 * Declares turning a value into a string and reading a T back.
 */
namespace Aldavo.Labs.Services.Serializer;

public interface ISerializer
{
    #region Methods
    string Serialize<T>(T obj);
    T? Deserialize<T>(string json);
    #endregion
}
