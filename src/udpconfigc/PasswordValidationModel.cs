/*
 * Immutable result of a password check: whether it passed and a message to show.
 */
namespace com.priroza.udpconfigc
{
    public class PasswordValidationModel : IPasswordValidationModel
    {
        public PasswordValidationModel(bool ok, string message)
        {
            OK = ok;
            Message = message;
        }

        public string Message { get; private set; }
        public bool OK { get; private set; }
    }
}
