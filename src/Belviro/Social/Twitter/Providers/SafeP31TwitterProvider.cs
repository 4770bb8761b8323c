/*
 * A subclass of P31TwitterProvider that adds only a public parameterless constructor.
 */
namespace Belviro.Social.Twitter.Providers
{
    public class SafeP31TwitterProvider : P31TwitterProvider
    {
        public SafeP31TwitterProvider() { }
    }
}
