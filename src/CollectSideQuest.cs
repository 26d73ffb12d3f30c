using System.Collections.Generic;

/// <summary>
/// Side quest won by clicking the items laid about the level; each click takes one away.
/// </summary>
public class CollectSideQuest : SideQuest
{
    private List<GMSprite> _items;

    public override void Prepare()
    {
        base.Prepare();
        _items = CreateItems();
    }

    public override bool MouseDown(float x, float y)
    {
        for (int i = 0; i < _items.Count; i++)
        {
            if (_items[i].HitTest(x, y))
            {
                _items[i].DestroySprite();
                _items.RemoveAt(i);
                AppManager.GetInstance().PlaySFX("collectcash", false);
                AddProgress();
                return true;
            }
        }
        return false;
    }
}
