/*
 * Sets up an orthographic game camera whose view width fits the level's block columns plus both
 * side gaps. It then trims the usable row count to what the resulting height can hold and exposes
 * the sizes for layout.
 */
using UnityEngine;
using DG.Tweening;
/// <summary>
/// 游戏相机
/// 功能：
///     自适应不同宽高比
/// </summary>

public class GamingCamera : WCamera
{
    private GameScene _owner_scene;
    private UnityEngine.Rect _view_rect = new UnityEngine.Rect();
    private float _pixel2WolrdUnit;
    private int _horizontallMaxNum;
    private int _verticalMaxNum;

    public UnityEngine.Rect view_Rect { get { return _view_rect; } }
    public float pixel2WorldUnit { get { return _pixel2WolrdUnit; } }
    public int horizontallMaxNum { get { return _horizontallMaxNum; } }
    public int verticalMaxNum { get { return _verticalMaxNum; } }

    public GamingCamera(GameScene scene, UnityEngine.Camera cam)
        : base(null)
    {
        _owner_scene = scene;
        transform.gameObject.name = "游戏相机";

        camera.orthographic = true;
        camera.nearClipPlane = -2;
        camera.farClipPlane = 10;
        camera.backgroundColor = new Color(35f / 255f, 35f / 255f, 35f / 255f, 255f / 255f);
        camera.cullingMask = 2147483615;

        _horizontallMaxNum = scene.sceneLoader.sceneRowData.maxContentColumn;
        _verticalMaxNum = scene.sceneLoader.sceneRowData.maxContentRow;

        _view_rect.width = scene.sceneLoader.sceneRowData.blockSize.x * _horizontallMaxNum + scene.sceneLoader.sceneRowData.sideGap * 2;
        // Orthographic size is half the view height, found by dividing the width by the aspect
        // ratio; for example, width 11 on a 1080x1920 screen gives 11 / 0.5625 / 2 ≈ 9.78.
        camera.orthographicSize = _view_rect.width / ((float)UnityEngine.Screen.width / UnityEngine.Screen.height) / 2;
        // Rows are dropped until the rows plus three extra blocks fit the full height of 2 × size.
        while (camera.orthographicSize * 2 - (_verticalMaxNum + 3) * scene.sceneLoader.sceneRowData.blockSize.y < 0)
        {
            _verticalMaxNum--;
        }
        _view_rect.height = scene.sceneLoader.sceneRowData.blockSize.y * _verticalMaxNum;
        _view_rect.position = camera.transform.position;

        // Screen pixels per world unit; for example, 1080 / 11 ≈ 98.2.
        _pixel2WolrdUnit = UnityEngine.Screen.width / _view_rect.width;
    }

    public override void DoDestroy()
    {
        base.DoDestroy();
    }
}
