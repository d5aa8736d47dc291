// Stand-in for third-party namespaces that src imports and uses nothing from (MK Toon, Final IK, Pigeon Coop trails, COZY, TerrainComposer2, ModelShark, Easy Decal, Dynamic Decals' extras, CameraFilterPack's): empty.
namespace MK.Toon
{
}

namespace RootMotion.FinalIK
{
}

namespace PigeonCoopToolkit.Effects.Trails
{
}

namespace DistantLands.Cozy
{
}

namespace TerrainComposer2
{
}

namespace ModelShark
{
}

namespace ch.sycoforge.Decal.Projectors.Geometric
{
}

namespace LlockhamIndustries.Decals.Actions
{
}

namespace LlockhamIndustries.MiscUtil
{
}

namespace CameraFilterPack.Blur
{
}

namespace CameraFilterPack.TV
{
}
