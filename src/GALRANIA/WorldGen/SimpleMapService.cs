/*
 * Base IMapService in which every hook does nothing, so a subclass overrides only the stages it
 * uses. The two coroutine hooks each yield a single float.NegativeInfinity value and then finish,
 * so a caller iterating them gets exactly one step.
 */
using System.Collections.Generic;
namespace GALRANIA.WorldGen
{
    public abstract class SimpleMapService : IMapService
    {
        //Lifecycle 1
        public virtual void OnMapGeometryCreated(GeneratedMap generatedMap)
        {
        }

        //Lifecyle 2
        public virtual void OnMapLoad(Map map)
        {

        }

        public virtual void OnMapUnload()
        {

        }

        public virtual void OnPlayerPlaced()
        {

        }

        public virtual IEnumerator<float> _OnStreamAssets()
        {
            yield return float.NegativeInfinity;
        }

        public virtual IEnumerator<float> _PostStreamContent()
        {
            yield return float.NegativeInfinity;
        }

        public virtual void LoadMapService(string fileName)
        {

        }

        public virtual void SaveMapService(string fileName)
        {

        }

        public virtual void OnGameOver() { }
    }
}
