// Stand-in for the CameraFilterPack image effects (global CameraFilterPack_* components): the parameters the game sets and tweens are kept; nothing is drawn.
using UnityEngine;

/// <summary>
/// Each class keeps only public fields, written and read back as plain values, and two of the
/// classes declare no members at all.
/// </summary>
public class CameraFilterPack_TV_WideScreenCircle : MonoBehaviour
{
    public float Size;
    public float Smooth;
}

public class CameraFilterPack_Colors_Adjust_ColorRGB : MonoBehaviour
{
    public float Red;
    public float Blue;
}

public class CameraFilterPack_Blur_Movie : MonoBehaviour
{
    public float Radius;
    public float Factor;
    public int FastFilter;
}

public class CameraFilterPack_Blur_BlurHole : MonoBehaviour
{
    public float Size;
    public float _Radius;
}

public class CameraFilterPack_Blur_Steam : MonoBehaviour
{
    public float Radius;
}

public class CameraFilterPack_Color_BrightContrastSaturation : MonoBehaviour
{
    public float Brightness;
    public float Contrast;
    public float Saturation;
}

public class CameraFilterPack_Color_Chromatic_Aberration : MonoBehaviour
{
    public float Offset;
}

public class CameraFilterPack_Colors_DarkColor : MonoBehaviour
{
    public float Alpha;
}

public class CameraFilterPack_Vision_Psycho : MonoBehaviour
{
    public float HoleSize;
    public float HoleSmooth;
    public float Color1;
}

public class CameraFilterPack_Edge_Sobel : MonoBehaviour
{
}

public class CameraFilterPack_Blur_GaussianBlur : MonoBehaviour
{
}
