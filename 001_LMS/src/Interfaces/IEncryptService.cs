/*
 * Turns a source string into an encrypted string.
 */
namespace LMS.Interfaces
{
    public interface IEncryptService
    {
        string EncryptString(string sourceString);
    }
}
