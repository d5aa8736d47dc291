/*
 * Holds two plain floats, a ticked time and a duration.
 */
namespace GALRANIA.AI
{
    public class SCP106TimerData
    {
        public float timeTicked;
        public float duration;
    }
}
