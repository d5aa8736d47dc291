using System.Collections.Generic;
using UnityEngine;

namespace GALRANIA.WorldGen
{
    /// <summary>
    /// Generates one floor of a radial map: a cluster on each direction the floor allows, laid out
    /// by the horizontal or vertical cluster generator. One instance is reused floor after floor;
    /// each Generate call starts a new result.
    /// </summary>
    public class RadialFloorGenerator
    {
        #region Exposed
        public bool isGenerating { get; private set; }
        public GeneratedRGFloor generatedFloor { get; private set; }
        #endregion

        /// <summary>
        /// The allowed directions (in the order left, up, right, down) are paired with the floor's
        /// clusters by index, so the floor must list one cluster per allowed direction.
        /// </summary>
        public void Generate(RadialGridFloor floor, RGClusterGenerationParams generationParams)
        {
            isGenerating = true;
            generatedFloor = null;

            List<GridDirection> directions = floor.allowedDirections.GetDirections();
            if (directions.Count != floor.clusters.Count)
            {
                Debug.LogError($"Floor {floor.name} allows {directions.Count} directions but has {floor.clusters.Count} clusters.");
            }

            var clusters = new Dictionary<GridDirection, RadialGridClusterBuilder>();
            for (int i = 0; i < directions.Count && i < floor.clusters.Count; i++)
            {
                // The params are a struct, so each cluster gets its own copy with its direction.
                RGClusterGenerationParams clusterParams = generationParams;
                clusterParams.generationDirectionFromCoreRoom = directions[i];

                RGClusterGenerator clusterGenerator;
                if (clusterParams.direction == GenerationDirection.vertical)
                {
                    clusterGenerator = new VerticalRGClusterGenerator();
                }
                else
                {
                    clusterGenerator = new HorizontalRGClusterGenerator();
                }

                clusterGenerator.Generate(floor.clusters[i], clusterParams);
                clusters.Add(directions[i], clusterGenerator.generatedCluster);
            }

            generatedFloor = new GeneratedRGFloor(floor, generationParams, clusters);
            isGenerating = false;
        }
    }
}
