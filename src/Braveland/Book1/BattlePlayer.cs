/*
 * Adds a rage resource and a once-per-turn spell to a battle player. Rage grows by one each time
 * damage is taken from an action that does not belong to this player, up to maxRage. Spells spend
 * rage when consumed. The spell-cast flag blocks further casts until StartNewTurn clears it. The
 * special button opens a rage popup whose select and close callbacks hand control back to the
 * waiting battle state.
 */
using System.Collections;
using UnityEngine;

namespace Braveland.Book1
{
    
    public class BattlePlayer : global::BattlePlayer
    {
        public int maxRage;

        public int rage;

        public Spell[] availableSpells;

        bool _hasSpells;

        RageButton _specialButton;

        bool _spellCasted;

        public override bool hasSpecialButton
        {
            get { return _hasSpells; }
        }

        public override bool isSpecialButtonAvailable
        {
            get { return !_spellCasted; }
        }

        public RagePopup currentRagePopup { get; private set; }

        public override void Initialize(RageButton specialButton)
        {
            _specialButton = specialButton;
            _hasSpells = false;

            // The special button is offered only if at least one entry in availableSpells is set.
            // Each set spell is bound to this player and initialized.
            if (this.availableSpells != null)
            {
                for (int i = 0; i < this.availableSpells.Length; i++)
                {
                    if (this.availableSpells[i])
                    {
                        _hasSpells = true;
                        this.availableSpells[i].SetPlayer(this);
                        this.availableSpells[i].Initialize();
                    }
                }
            }
        }

        public override void RefreshSpecialButton()
        {
            _specialButton.value = this.rage;
        }

        public override IEnumerator ProcessSpecialButton(WaitingForPlayerActionState state)
        {
            var scene = state.scene;
            // The popup receives the full spells array, the rage cap and the current rage. It
            // reports the player's choice through the two callbacks below.
            RagePopup popup = ((GameObject)Object.Instantiate(Resources.Load("Book 1/Prefabs/RagePopup"), new Vector3(0, 0, 20), Quaternion.identity)).GetComponent<RagePopup>();

            popup.spells = this.availableSpells;
            popup.maxRage = this.maxRage;
            popup.currentRage = rage;
            popup.select = (p) =>
            {
                state.OnPlayerSpellSelect(p.selectedSpell);
            };

            popup.close = (p) =>
            {
                state.OnPlayerSpecialClose();
            };

            this.currentRagePopup = popup;
            state.Wait();
            scene.skipPhase = false;
            // The battle tutorial may hold this phase for several frames. If it sets skipPhase,
            // the popup is destroyed again and the state is left waiting.
            if (scene.tutorial != null)
            {
                while (scene.tutorial.ProcessPhase(scene, BattleTutorialPhase.SpecialPopupStart))
                {
                    yield return null;
                }
            }
            if (scene.skipPhase)
            {
                Object.Destroy(popup.gameObject);
                this.currentRagePopup = null;
                state.Wait();
            }
        }

        public override void OnCreatureDamageTaken(
            CreatureStack target, 
            ActionBase action,
            CreatureStack attacker,
            bool critical, 
            AnimationSequence animationSequence)
        {
            // Damage from this player's own actions gives no rage.
            if (action && action.player == this)
            {
                return;
            }

            if (this.rage >= this.maxRage)
            {
                return;
            }

            ++this.rage;

            // Only the left-side player with spells gets the rage gain animation. It shows a +1 on
            // the damaged target's tile.
            if (this.side == BattlePlayerSide.Left && this.hasSpecialButton)
            {
                var animation = AnimationBase.GetAnimation(this._specialButton.generateRageAnimation);
                var counter = animation.GetComponent<RageCounterAnimation>();
                if (counter)
                {
                    counter.delta = 1;
                }
                animationSequence.Play(animation, target, target.tile);
            }
        }

        public override bool CheckSpellAvailable(Spell spell)
        {
            // Both checks must pass: no spell cast yet this turn, and rage at least the spell's
            // cost. For example, rage 3 with cost 4 is unavailable.
            return !_spellCasted && this.rage >= spell.rageCost;
        }

        public override void ConsumeSpell(Spell spell)
        {
            this.rage -= spell.rageCost;
            _spellCasted = true;
        }

        public override IEnumerator StartNewTurn()
        {
            _spellCasted = false;
            // Returns null instead of a coroutine because resetting the flag needs no frames.
            return null;
        }
    }
}
