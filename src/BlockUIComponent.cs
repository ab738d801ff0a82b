/*
 * Number label attached to a block's transform; it shows the block's number at creation, in dark
 * gray, just in front of the block.
 */
using UnityEngine;
using XFramework;
using UnityEngine.UI;

public class BlockUIComponent : WPoolUIComponent
{
    private Text _num_text;

    public Text num_text
    {
        get
        {
            return _num_text;
        }
    }


    public BlockUIComponent(BaseBlock block) : base("block_info_component", block.transform)
    {
        _num_text = GetComponentInNode<Text>("Text_num");
        _num_text.text = block.number.ToString();
        _num_text.color = new Color(38 / 255f, 38 / 255f, 44 / 255f);
        _num_text.fontSize = 40;
        _num_text.transform.localScale = Vector3.one * 0.009024139f;
        // A local z of -0.5 places the text in front of the block.
        _num_text.transform.localPosition = new Vector3(0,0,-0.5f);
    }

}
