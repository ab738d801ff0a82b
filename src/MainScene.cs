/*
 * Scene that, once base Enter succeeds, plays the music id taken from its scene row data.
 */
using GameConfig;
public class MainScene : GameScene
{

    public override bool Enter(WSceneLoader loader)
    {
        if (base.Enter(loader))
        {
            WEntry.instance.GetManager<WAudioManager>().Play(sceneLoader.sceneRowData.music);
            return true;
        }
        return false;
    }
}
