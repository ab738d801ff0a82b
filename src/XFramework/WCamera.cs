/*
 * Wraps a camera and, when none is passed, creates a GameObject named Camera with a Camera
 * component. DoDestroy destroys the camera's GameObject in both cases.
 */
using UnityEngine;

/// <summary>
/// 相机逻辑：未给相机时自己创建一个
/// </summary>
public class WCamera : WLogic
{
    private Camera _camera;

    public Camera camera { get { return _camera; } }
    public Transform transform { get { return _camera.transform; } }

    public WCamera(Camera camera)
    {
        _camera = camera;
        if (_camera == null)
        {
            _camera = new GameObject("Camera").AddComponent<Camera>();
        }
    }

    public override void DoDestroy()
    {
        if (_camera != null)
        {
            Object.Destroy(_camera.gameObject);
        }
        base.DoDestroy();
    }
}
