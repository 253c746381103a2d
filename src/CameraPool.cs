using UnityEngine;

/// <summary>
/// Keeps the cameras lent out for off-screen work as children of its own object.
/// </summary>
internal class CameraPool : ExtendedBehaviour
{
    /// <summary>
    /// Marks every pooled camera free: each stops rendering until it is lent out again. Run when
    /// a game starts, so nothing left from an earlier game keeps drawing.
    /// </summary>
    public void ClearFlags()
    {
        foreach (Camera camera in GetComponentsInChildren<Camera>(true))
        {
            camera.enabled = false;
        }
    }
}
