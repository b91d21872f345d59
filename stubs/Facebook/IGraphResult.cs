// Stand-in for Facebook.Unity.IGraphResult (Facebook SDK): the answer of a Graph request.
namespace Facebook.Unity
{
    public interface IGraphResult : IResult
    {
    }
}
