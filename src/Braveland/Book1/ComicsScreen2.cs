/*
 * Plays the closing comic over the theme music. It shows a dialogue of four lines between the
 * characters on the first frame, then one line in the larger chat prototype on the second. After
 * that it flags the main menu's book ad to show and loads the main menu.
 */
using System.Collections;
using UnityEngine;

namespace Braveland.Book1
{
    public class ComicsScreen2 : ComicsScreen
    {
        public ChatBase bigChatPrototype;

        public PPTextureBundle frame1;

        public PPTextureBundle frame2;

        IEnumerator Start()
        {
            var loader = Loader.FinishLoading();
            GlobalSingleton<PPSoundManager>.current.PlayMusic(Braveland.GameData.ProductsManager.CurrentProduct.MusicTheme, true);

            // The first frame is shown before the loader hides, so the scene is never seen blank.
            yield return SwitchFrame(this.frame1);
            yield return loader.Hide();

            var chat = OpenChat();
            yield return chat.SpeakRight("face_guardian_snow", PPTech.Localization.GetMessage("Comics.End.1"), 0);
            yield return chat.SpeakRight("face_guardian_snow", PPTech.Localization.GetMessage("Comics.End.2"), 0);
            yield return chat.SpeakLeft("face_hero_knight", PPTech.Localization.GetMessage("Comics.End.3"), 0);
            yield return chat.SpeakLeft("face_footman", PPTech.Localization.GetMessage("Comics.End.4"), 0);
            yield return chat.Close();

            yield return SwitchFrame(this.frame2);

            chat = OpenChat(this.bigChatPrototype);
            yield return chat.SpeakEmpty(PPTech.Localization.GetMessage("Comics.End.5"), 0);
            yield return chat.Close();

            // Set before the main menu loads so that the flag is already set when the new scene
            // reads it.
            MainMenuBookAd.show = true;
            Loader.LoadLevel("mainmenu");
        }
    }
}
