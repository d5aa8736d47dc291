// Stand-in for TheraBytes Better UI's image (TheraBytes.BetterUi): BetterImage is a UI Image.
namespace TheraBytes.BetterUi
{
    public class BetterImage : UnityEngine.UI.Image
    {
    }
}
