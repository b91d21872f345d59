// Stand-in for Facebook.Unity.InitDelegate (Facebook SDK): called when FB.Init is done.
namespace Facebook.Unity
{
    public delegate void InitDelegate();
}
