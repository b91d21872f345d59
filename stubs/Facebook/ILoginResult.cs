// Stand-in for Facebook.Unity.ILoginResult (Facebook SDK): the answer of a sign-in.
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
    }
}
