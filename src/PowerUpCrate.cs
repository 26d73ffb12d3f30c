using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Crate that pops up where a zombie or another source drops it; clicking it opens it and fires one
/// of the level's available power-ups at random.
/// </summary>
public class PowerUpCrate : MonoBehaviour
{
    private GMSprite _crate;

    void Awake()
    {
        _crate = transform.FindChild("crate").gameObject.GetComponent<GMSprite>();
        _crate.SetHitBox();
        _crate.SetVisible(false);
    }

    public void ShowPowerUp(GameObject source)
    {
        Vector3 pos = source.transform.position;
        _crate.SetVisible(true);
        _crate.SetPosition(ScreenUtils.WorldToScreenX(pos.x), ScreenUtils.WorldToScreenY(pos.y), GlobalVariables.BUBBLE_LAYER);
    }

    /// <summary>
    /// The crate a zombie brings opens the mystery-crate tutorial while that one is pending.
    /// </summary>
    public void ShowZombieMysteryCrate(Zombie z)
    {
        ShowPowerUp(z._gameObject);
        if (ZombieManager.GetInstance()._hasMysteryCrateTutorial)
        {
            TutorialManager.GetInstance().TriggerTutorial(TutorialTriggerDisplay.LEVEL_START_MYSTERYCRATE, -1);
            TutorialManager.GetInstance().SetTarget(_crate.gameObject);
        }
    }

    public bool MouseDown(float x, float y)
    {
        if (!_crate.IsVisible() || !_crate.HitTest(x, y))
        {
            return false;
        }
        _crate.SetVisible(false);
        TutorialManager.GetInstance().HideArrowWithTarget(_crate.gameObject);

        // Only the funeral home has power-ups; elsewhere the crate only opens.
        if (LevelManager.GetInstance()._levelData._interior && PowerUpManager.GetInstance().HasPowerUps())
        {
            List<int> available = PowerUpManager.GetInstance().GetAvailablePowerups();
            FunerariaPowerUpType type = (FunerariaPowerUpType)available[Random.Range(0, available.Count)];
            if (type == FunerariaPowerUpType.CHAMOMILE)
            {
                PowerUpManager.GetInstance().ApplyChamomileEffect();
            }
            else if (type == FunerariaPowerUpType.GRAMOPHONE)
            {
                PowerUpManager.GetInstance().ApplyPillEffect();
            }
            else
            {
                PowerUpManager.GetInstance().ApplyWeightEffect();
            }
        }
        AppManager.GetInstance().PlaySFX("item_use", false);
        return true;
    }
}
