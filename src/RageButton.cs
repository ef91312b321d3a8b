/*
 * Sprite button with a counter label that can be clicked only when it is both enabled and
 * available to the current player. Refresh recomputes this after each change. It shows the waiter
 * overlay when the button is enabled but unavailable, and highlights the frame only when the
 * button is clickable and selected. Show and Hide change only the main opacity.
 */
using UnityEngine;

public class RageButton : PPSpriteButton
{
    public PPOpacityController mainOpacityController;

    public TextMesh counterText;

    public PPOpacityController waiter;

    public AnimationBase generateRageAnimation;

    public PPSprite frame;

    public int value
    {
        get
        {
            return _value;
        }
        set
        {
            if (_value == value)
            {
                return;
            }
            _value = value;
            // The label is rewritten only when the value actually changes.
            counterText.text = value.ToString();
        }
    }

    public void Show()
    {
        mainOpacityController.opacity = 1f;
    }

    public void Hide()
    {
        mainOpacityController.opacity = 0f;
    }

    public void Disable()
    {
        _enabled = false;
        Refresh();
    }

    public void Enable()
    {
        _enabled = true;
        Refresh();
    }

    public void Select()
    {
        if (_selected)
        {
            return;
        }
        _selected = true;
        Refresh();
    }

    public void Unselect()
    {
        if (!_selected)
        {
            return;
        }
        _selected = false;
        Refresh();
    }

    public virtual void UpdatePlayer(BattlePlayer player)
    {
        _available = player.isSpecialButtonAvailable;
        Refresh();
    }

    protected virtual void Refresh()
    {
        IsEnabled = _enabled && _available;
        waiter.opacity = _enabled && !_available ? 1f : 0f;
        if (frame)
        {
            frame.Play(IsEnabled && _selected ? "frame_big_choose" : "frame_big");
        }
    }

    /// <summary>
    /// This version offers no help entry and returns null for all three outputs.
    /// </summary>
    public virtual void GetHelp(out string prefix, out PPSpriteBundle bundle, out string sprite)
    {
        prefix = null;
        bundle = null;
        sprite = null;
    }

    int _value;

    bool _selected;

    protected bool _enabled = true;

    protected bool _available = true;
}
