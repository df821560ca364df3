public partial class TUUIMiningProbesCooldown
{
    /// <summary>
    /// Polls the probe count every frame. A positive count shows the numeric label with that
    /// number, while zero or less hides it and shows the infinite label instead.
    /// </summary>
    private void Update()
    {
        int probesLeft;
        IGameUI.GetProbeState(out probesLeft);

        if (probesLeft > 0)
        {
            this.iconCountInfiniteLabelComponent.enabled = false;
            this.iconCountLabelComponent.enabled = true;

            this.iconCountLabelComponent.text = probesLeft.ToString();
        }
        else
        {
            this.iconCountInfiniteLabelComponent.enabled = true;
            this.iconCountLabelComponent.enabled = false;
        }

        // While the spawner is not creating, the fill is empty and the key and icon take their
        // active colours. While it is creating, the fill is full and everything takes the inactive
        // colour. A tween starts only when none is running, so a fade in progress finishes before
        // the opposite one plays.
        if (!this.spawnerComponent.GetCreating())
        {
            this.fillSpriteComponent.fillAmount = 0f;
            this.keyBGSpriteComponent.color = this.activeColor;
            this.iconSpriteComponent.color = this.iconActiveColor;
            this.iconCountInfiniteLabelComponent.color = this.iconActiveColor;

            if (!this.fillSpriteTween.enabled)
            {
                this.fillSpriteTween.Play(false);
            }
        }
        else
        {
            this.fillSpriteComponent.fillAmount = 1f;
            this.keyBGSpriteComponent.color = this.inactiveColor;
            this.iconSpriteComponent.color = this.inactiveColor;
            this.iconCountInfiniteLabelComponent.color = this.inactiveColor;

            if (!this.fillSpriteTween.enabled)
            {
                this.fillSpriteTween.Play(true);
            }
        }
    }
}
