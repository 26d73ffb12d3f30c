using UnityEngine;

/// <summary>
/// Side quest of keeping a VIP alive: each hit takes one of its _itemCount lives and the last one
/// raises the finished event, which the manager treats as failure.
/// </summary>
public class ProtectSideQuest : SideQuest
{
    private SpriterAnimatedSprite _vip;
    private CharacterHealthBar _healthBar;

    /// <summary>
    /// The VIP stands at the data's "x","y" screen point with its health bar just above it.
    /// </summary>
    public override void Prepare()
    {
        base.Prepare();
        _vip = new SpriterAnimatedSprite(_data.GetData("animatedsprite"));
        _vip._gameObject.transform.parent = _gameObject.transform;
        Vector3 pos = ScreenUtils.ScreenToWorld(_data.GetDataInt("x"), _data.GetDataInt("y"));
        _vip._gameObject.transform.position = pos;
        ScreenUtils.AdjustLayering(_vip._gameObject);
        _vip.ForcePlay("idle", true);

        _healthBar = new CharacterHealthBar(_itemCount);
        _healthBar.GetGameObject().transform.parent = _gameObject.transform;
        _healthBar.GetGameObject().transform.position = new Vector3(pos.x, pos.y + 0.4f, -GlobalVariables.BUBBLE_LAYER);
        _healthBar.ResetHealth();
    }

    public override void Update()
    {
        _vip.Update();
        _healthBar.Update(Time.deltaTime);
    }

    public GameObject GetVIPObject()
    {
        return _vip._gameObject;
    }

    public bool IsAlive()
    {
        return _doneCount < _itemCount;
    }

    public void HitVip()
    {
        if (!IsAlive())
        {
            return;
        }
        _healthBar.DecrementHealth();
        _vip.ForcePlay("hit", false);
        AddProgress();
    }

    public void HideHealthBar()
    {
        _healthBar.SetVisible(false);
    }

    public void PlayThankfulAnimation()
    {
        _vip.ForcePlay("thankful", false);
    }
}
