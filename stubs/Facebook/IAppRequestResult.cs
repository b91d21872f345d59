// Stand-in for Facebook.Unity.IAppRequestResult (Facebook SDK): the answer of an app request.
namespace Facebook.Unity
{
    public interface IAppRequestResult : IResult
    {
    }
}
