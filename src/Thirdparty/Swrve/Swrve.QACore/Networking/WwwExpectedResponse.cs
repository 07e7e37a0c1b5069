/*
 * Whether a web response should carry a body; BodyExpected is zero.
 */
namespace Swrve
{
    public enum WwwExpectedResponse
    {
        BodyExpected,
        NoBodyExpected
    }
}
