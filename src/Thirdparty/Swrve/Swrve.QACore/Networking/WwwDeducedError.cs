/*
 * Deduced web error kinds: none, network, or application error in header or body.
 */
namespace Swrve
{
    public enum WwwDeducedError
    {
        NoError,
        NetworkError,
        ApplicationErrorHeader,
        ApplicationErrorBody
    }
}
