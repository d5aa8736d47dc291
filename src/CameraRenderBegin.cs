/// <summary>
/// Raised by a SecurityCamera when it starts rendering, so that its screens can follow.
/// </summary>
public delegate void CameraRenderBegin();
