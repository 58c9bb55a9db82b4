/*
 * Outcome of a password check: a success flag and a message.
 */
namespace com.priroza.udpconfigc
{
    public interface IPasswordValidationModel
    {
        bool OK { get; }
        string Message { get; }
    }
}
