/*
 * Five kinds of locale entry; None is 0, the default value.
 */
namespace Quaretra
{
    public enum LocaleType
    {
        None,
        Icon,
        Title,
        Button,
        Message
    }
}
