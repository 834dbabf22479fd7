/*
 * ICanEncrypt encrypts and decrypts with an optional key; IPartiallyEncryptedDictionary adds
 * CompileAggregate on top of it.
 */
namespace Prilarel.Model.Shared
{
    public interface ICanEncrypt
    {
        void Encrypt(string? key = null);
        void Decrypt(string? key = null);
    }
    
    public interface IPartiallyEncryptedDictionary : ICanEncrypt
    {
        void CompileAggregate();
    }
}
