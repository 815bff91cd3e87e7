/*
 * Stores, retrieves, checks and deletes byte arrays under string keys.
 */
namespace LMS.Interfaces
{
    public interface ISecureStorage
    {
        void Store(string key, byte[] dataBytes);
        byte[] Retrieve(string key);
        void Delete(string key);
        bool Contains(string key);
    }
}
