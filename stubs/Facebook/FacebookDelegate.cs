// Stand-in for Facebook.Unity.FacebookDelegate (Facebook SDK): receives the answer of a Facebook call.
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
