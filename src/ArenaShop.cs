/*
 * Runs an arena shop that lays out one slot per shop item in a centred row, refreshes the slots
 * together, and plays an entrance animation. The items list is filled by other code before
 * Configure builds the slots. Show fades the shop in and then reveals the slots one at a time. The
 * locked flag is shared state that the slots set while a purchase or hint is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArenaShop : MonoBehaviour
{
    public ArenaShopItemSlot slotPrototype;

    public float slotsSpacing;

    public Transform slotsContainer;

    public PPOpacityController opacityController;

    public ArenaShopItemSlot[] slots { get; private set; }

    public List<ShopItem> items { get; private set; }

    public bool locked { get; set; }

    /// <summary>
    /// The list starts with room for three items. It is still empty until callers add to it.
    /// </summary>
    public ArenaShop()
    {
        this.items = new List<ShopItem>(3);
    }

    /// <summary>
    /// Call this only after Configure has created the slots array.
    /// </summary>
    public void Refresh()
    {
        foreach (var slot in this.slots)
        {
            slot.Refresh();
        }
    }

    public void Configure()
    {
        var container = this.slotsContainer;
        var parent = container.transform;
        var position = container.position;
        // Shifts the first slot left by half the row's width so the row is centred on the
        // container. For example, 3 items with spacing 2 start at x−2, then x, then x+2.
        position.x -= (this.items.Count - 1) * 0.5f * this.slotsSpacing;
        this.slots = new ArenaShopItemSlot[this.items.Count];
        for (int i = 0; i < items.Count; i++)
        {
            var slot = Object.Instantiate(this.slotPrototype, position, Quaternion.identity);
            slot.transform.parent = parent;
            // Both the slot and its cover are linked to the shop's opacity controller, so fading
            // the shop fades them too.
            slot.opacityController.opacityController = this.opacityController;
            slot.cover.opacityController = this.opacityController;
            position.x += this.slotsSpacing;
            slot.shop = this;
            slot.item = this.items[i];
            this.slots[i] = slot;
            // The slot is activated only after its item and shop are set, because its Start method
            // reads them.
            slot.gameObject.SetActive(true);
        }
    }

    public YieldInstruction Show()
    {
        return base.StartCoroutine(this.ShowCoroutine());
    }

    IEnumerator ShowCoroutine()
    {
        // Waits one frame so that slots configured this frame can run Start before the loading
        // check.
        yield return null;

        while(GlobalSingleton<PPTextureManager>.current.isLoading || GlobalSingleton<PPSoundManager>.current.isLoading)
        {
            yield return null;
        }

        const float appearTime = 0.5f;
        float timer = 0;
        while(timer < appearTime)
        {
            this.opacityController.opacity = timer / appearTime;
            yield return null;
            timer += Time.deltaTime;
        }

        this.opacityController.opacity = 1;


        // Slots appear one after another. Each waits for the previous reveal, with a 0.2 s gap
        // between them.
        for (int i = 0; i < this.slots.Length; ++i)
        {
            if (i > 0)
            {
                yield return new WaitForSeconds(0.2f);
            }

            yield return this.slots[i].Show();
        }
    }
}
