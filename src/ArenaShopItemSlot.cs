/*
 * Shows one shop item in a slot: its icon, hint, comment, amount, price and buy button. Refresh
 * derives each widget's visibility and the buy button's state from the item and the player's gold.
 * Taps on the buy or hint button run the item's own coroutine while the shared shop lock is held.
 * Afterwards the whole shop is refreshed, so every slot re-checks its price against the new gold
 * total. AppearCoroutine plays the reveal that the shop requests through Show.
 */
using System.Collections;
using UnityEngine;
using Braveland.GameData;

public class ArenaShopItemSlot : MonoBehaviour {

    public PPSprite cover;

    [PPSpriteProperty("@cover")]
    public string coverSprite;

    public PPOpacityController opacityController;

    public PPSprite image;

    public PPSprite doneSprite;

    public TextMesh priceText;

    public PPButtonBase buyButton;

    public TextMesh amountText;

    public PPOpacityController amountLabels;

    public PPOpacityController unitLabels;

    public TextMesh unitText;

    public PPSprite hintSprite;

    public PPSpriteButton hintButton;

    public PPSprite coinSprite;

    [System.NonSerialized]
    public ArenaShop shop;

    [System.NonSerialized]
    public ShopItem item;

    /// <summary>
    /// The cost cached by Refresh. OnBuyTap charges this amount, so the charge matches the price
    /// shown on screen.
    /// </summary>
    int _cost;

    public void Refresh()
    {
        if (this.item == null)
        {
            return;
        }


        if (this.item.HasHint())
        {
            this.hintSprite.opacity = 1;
            this.hintButton.IsEnabled = true;
            this.hintButton.Tap = OnHintTap;
        }
        else
        {
            this.hintSprite.opacity = 0;
            this.hintButton.IsEnabled = false;
            this.hintButton.Tap = null;
        }
        
        string comment = this.item.GetComment();
        if (string.IsNullOrEmpty(comment))
        {
            this.unitLabels.opacity = 0;
        }
        else
        {
            this.unitLabels.opacity = 1;
            this.unitText.text = comment;
        }

        int amount = this.item.amount;
        // A negative amount hides the amount label. Amounts of zero or more show it, if the item
        // wants one.
        if (this.item.hasAmountLabel && amount >= 0)
        {
            this.amountText.text = amount.ToString();
            this.amountLabels.opacity = 1;
        }
        else
        {
            this.amountLabels.opacity = 0;
        }

        // The done marker is visible whenever the amount is zero or less.
        this.doneSprite.opacity = amount > 0 ? 0 : 1;

        _cost = this.item.GetCost();
        if (_cost > 0)
        {
            this.priceText.text = _cost.ToString();
            this.coinSprite.opacity = 1;
        }
        else
        {
            // For free items the price text is centred at x = 0 and replaced by a localized word,
            // and the coin icon is hidden.
            this.priceText.anchor = TextAnchor.MiddleCenter;
            var t = this.priceText.transform;
            var p = t.localPosition;
            p.x = 0;
            t.localPosition = p;
            this.priceText.text = PPTech.Localization.GetMessage("Shop.FreeSmall");
            this.coinSprite.opacity = 0;
        }

        // Buying is allowed only when the amount is not zero, the item allows it, and the player
        // has at least the cost in gold.
        if (amount == 0 || !this.item.CanBeBought())
        {
            this.buyButton.IsEnabled = false;
            this.buyButton.Tap = null;
        }
        else if (Save.Current.Player.Gold >= this._cost)
        {
            this.buyButton.IsEnabled = true;
            this.buyButton.Tap = OnBuyTap;
        }
        else
        {
            this.buyButton.IsEnabled = false;
            this.buyButton.Tap = null;
        }
    }

    public YieldInstruction Show()
    {
        return base.StartCoroutine(AppearCoroutine());
    }

    /// <summary>
    /// Scales the cover on x only. The easing argument runs from 1 down to 0 over 0.25 s, then the
    /// slot becomes opaque and the cover restarts its start sprite. The argument then runs from 0
    /// back up to 1. The scale is set to exactly 1 at the end so that a skipped final frame leaves
    /// no leftover scale.
    /// </summary>
    IEnumerator AppearCoroutine()
    {
        var t = this.cover.transform;
        var scale = Vector3.one;
        var animTime = 0.25f;
        float time = animTime;

        while (time > 0)
        {
            scale.x = Easings.easeOutCirc(0, 1, time / animTime);
            t.localScale = scale;
            yield return null;
            time -= Time.deltaTime;
        }

        this.opacityController.opacity = 1;
        this.cover.Play(this.cover.startSprite);

        time = 0;

        while (time < animTime)
        {
            scale.x = Easings.easeOutCirc(0, 1, time / animTime);
            t.localScale = scale;
            yield return null;
            time += Time.deltaTime;
        }

        t.localScale = Vector3.one;
    }

    IEnumerator PuffCoroutine()
    {
        yield break;
    }

    void Start ()
    {
        // The buy button stays disabled until Refresh decides its state from the item and the
        // player's gold.
        this.buyButton.IsEnabled = false;
        this.cover.Play(this.coverSprite);

        if (this.item == null)
        {
            Debug.LogError("No shop item");
            return;
        }

        if (this.item != null)
        {
            ShopItemIconInfo icon = this.item.GetIcon();
            if (icon.bundle != null && !string.IsNullOrEmpty(icon.sprite))
            {
                this.image.ChangeBundle(icon.bundle);
                this.image.Play(icon.sprite);

                // A top-left icon gets a fixed vertical offset. Any scale other than 1 is applied
                // evenly to both axes.
                if (icon.position == ShopItemIconInfo.IconPosition.TopLeft)
                {
                    this.image.offset = new Vector2(0, 57f);
                }

                if (icon.scale != 1)
                {
                    this.image.scale = new Vector2(icon.scale, icon.scale);
                }
            }
        }

        this.Refresh();
    }

    void OnBuyTap(PPButtonBase button)
    {
        // Taps are ignored while another slot holds the shop lock.
        if (this.item == null || this.shop.locked)
        {
            return;
        }

        var player = Save.Current.Player;
        // If the gold cannot be spent, nothing is bought and the whole shop is refreshed to update
        // the buttons.
        if (!player.SpendGold(this._cost))
        {
            this.shop.Refresh();
            return;
        }

        int amount = this.item.amount;
        // Only positive amounts are decreased. The amount is reduced before the item's Buy
        // coroutine runs.
        if (amount > 0)
        {
            this.item.DecreaseAmount(1);
        }

        base.StartCoroutine(Buy());
    }

    void OnHintTap(PPButtonBase button)
    {
        if (this.item == null || this.shop.locked)
        {
            return;
        }

        base.StartCoroutine(Hint());
    }

    IEnumerator Buy()
    {
        // StartCoroutine runs the coroutine up to its first yield right away, so the lock is
        // already set when OnBuyTap returns. The lock is released only after the item's coroutine
        // has finished and the shop has been refreshed.
        this.shop.locked = true;
        var enumerator = this.item.Buy();
        if (enumerator != null)
        {
            // Steps through the item's enumerator by hand and passes each yielded value on, so
            // Unity waits on them as if they were nested.
            while(enumerator.MoveNext())
            {
                yield return enumerator.Current;
            }
        }
        this.shop.Refresh();
        this.shop.locked = false;
    }

    IEnumerator Hint()
    {
        this.shop.locked = true;
        var enumerator = this.item.ShowHint();
        if (enumerator != null)
        {
            while (enumerator.MoveNext())
            {
                yield return enumerator.Current;
            }
        }
        this.shop.Refresh();
        this.shop.locked = false;
    }
}
