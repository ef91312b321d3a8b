/*
 * Plays the opening comic: three picture frames, each followed by one narrated line. The theme
 * music changes to battle music before the second frame. When the comic ends, the music stops and
 * the world map loads.
 */
using System.Collections;
using UnityEngine;

namespace Braveland.Book1
{
    public class ComicsScreen1 : ComicsScreen
    {
        public PPTextureBundle frame1;

        public PPTextureBundle frame2;

        public PPTextureBundle frame3;

        IEnumerator Start ()
        {
            var loader = Loader.FinishLoading();
            GlobalSingleton<PPSoundManager>.current.PlayMusic(Braveland.GameData.ProductsManager.CurrentProduct.MusicTheme, true);

            // The first frame is shown before the loading screen is hidden, so the player does not
            // see an empty scene.
            yield return SwitchFrame(this.frame1);
            yield return loader.Hide();

            var chat = OpenChat();
            // Each chat is opened, shows its line and is closed before the next frame is switched
            // in.
            yield return chat.SpeakEmpty(PPTech.Localization.GetMessage("Comics.Start.1"), 0);
            yield return chat.Close();

            GlobalSingleton<PPSoundManager>.current.PlayMusic("Music/Battle", true);

            yield return SwitchFrame(this.frame2);

            chat = OpenChat();
            yield return chat.SpeakEmpty(PPTech.Localization.GetMessage("Comics.Start.2"), 0);
            yield return chat.Close();

            yield return SwitchFrame(this.frame3);

            chat = OpenChat();
            yield return chat.SpeakEmpty(PPTech.Localization.GetMessage("Comics.Start.3"), 0);
            yield return chat.Close();

            GlobalSingleton<PPSoundManager>.current.StopMusic();
            Loader.LoadLevel("worldmap");
        }
    }
}
