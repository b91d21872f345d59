// Stand-in for Facebook.Unity.HttpMethod (Facebook SDK): the Graph request method.
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET
    }
}
