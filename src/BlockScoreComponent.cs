/*
 * A "+score" label placed just in front of a destroyed block that drifts one unit upward and
 * destroys itself when it arrives.
 */
using UnityEngine;
using XFramework;
using DG.Tweening;
using UnityEngine.UI;

public class BlockScoreComponent : WPoolUIComponent
{
    private Text _num_text;

    private Vector3 _aimPos;

    public BlockScoreComponent(Transform parent, Vector3 position,int score) : base("score_component", parent)
    {
        _num_text = GetComponentInNode<Text>("Text_score");
        _num_text.text = "+" +score;
        _num_text.fontSize = 40;
        _num_text.color = Color.yellow;
        _num_text.transform.localScale = Vector3.one * 0.009024139f;
        _num_text.transform.position = position + new Vector3(0,0,-0.5f);
        _aimPos = _num_text.transform.position + new Vector3(0,1,0);
    }

    public override void DoUpdate()
    {
        base.DoUpdate();
        if(_num_text.transform != null)
        {
            // Each update covers 10% of the remaining distance, so from 1 unit away it takes 29
            // updates to get within 0.05.
            _num_text.transform.position = Vector3.Lerp(_num_text.transform.position, _aimPos, 0.1f);
        }
        if(Vector3.Distance(_num_text.transform.position,_aimPos) < 0.05f)
        {
            DoDestroy();
        }
    }

    public override void DoDestroy()
    {
        // Alpha is set back to 1 before the base destroy runs.
        Color color = _num_text.color;
        color.a = 1;
        _num_text.color = color;
        base.DoDestroy();
    }

}
