using UnityEngine;

public static class RendererExtensions
{
    //Whether the renderer's bounds are inside the camera's view
    public static bool IsVisibleFrom(this Renderer renderer, Camera camera)
    {
        float dist = (renderer.transform.position - camera.transform.position).z;
        Vector3 min = camera.ViewportToWorldPoint(new Vector3(0, 0, dist));
        Vector3 max = camera.ViewportToWorldPoint(new Vector3(1, 1, dist));
        Bounds bounds = renderer.bounds;
        return bounds.max.x >= min.x && bounds.min.x <= max.x && bounds.max.y >= min.y && bounds.min.y <= max.y;
    }
}
