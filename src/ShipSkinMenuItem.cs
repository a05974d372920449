using UnityEngine;
using UnityEngine.UI;

public class ShipSkinMenuItem : ShopMenuItem
{

    /// <summary>
    /// Full-scale values for the three stat sliders; each stat is divided by its maximum, so a
    /// speed of 80 shows as 0.5.
    /// </summary>
    const float MAX_SPEED = 160.0f;

    const float MAX_TILT = 20.0f;

    const float MAX_SIZE = 0.7f;

    public Slider speedSlider;
    public Slider tiltSlider;
    public Slider sizeSlider;

    private ShipSkin skin;

    protected override void Awake()
    {
        base.Awake();
        // `as` gives null for items that are not ship skins, and UpdateStatus then leaves the
        // sliders alone.
        skin = this.item as ShipSkin;
    }

    public override void UpdateStatus()
    {
        base.UpdateStatus();
        if (skin)
        {
            speedSlider.value = skin.speed / MAX_SPEED;
            tiltSlider.value = skin.steerSpeed / MAX_TILT;
            sizeSlider.value = skin.collisionRadius / MAX_SIZE;

            if (skin.IsActiveSkin())
            {
                // Set after base.UpdateStatus so it replaces the status text the base class wrote.
                statusText.text = "ACTIVE";
            }
        }

    }
}
