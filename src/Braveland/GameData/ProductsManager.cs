/*
 * Describes each book of the game with its resource paths, music, achievement names and a callback
 * that maps those names to Play Games ids, and it tracks which book is current. The current id
 * indexes Products. Scene names that start with a book-specific prefix are rewritten to a per-book
 * name before loading. Switching from one set book to another reloads the save.
 */
using System;
using UnityEngine;
using GooglePlayGames;

namespace Braveland.GameData
{

    [System.Serializable]
    public sealed class ProductInfo
    {
        public int Id;
        public string Path;
        public string MusicMenu;
        public string MusicTheme;
        public string LoaderPath;
        public string MainLoaderPath;
        public string CreditsPath;
        public string[] AvailableAchievements;
        [System.NonSerialized]
        public System.Action<PlayGamesPlatform> MapSocialIds;
        public string GameCompletedPrefsKey;
    }

    public static class ProductsManager
    {
        public const int Book1 = 0;
        public const int Book2 = 1;
        public const int Book3 = 2;

        /// <summary>
        /// Null until first assigned; the getter then falls back to ResolveCurrentProduct without
        /// storing the result.
        /// </summary>
        private static int? currentProduct;

        /// <summary>
        /// Indexed by the Book constants, so entry order must match them.
        /// </summary>
        private static readonly ProductInfo[] Products = new ProductInfo[]
        {
            new ProductInfo
            {
                Path = "Book 1/",
                MusicMenu = "Music/Title",
                MusicTheme = "Music/Theme",
                LoaderPath = "Book 1/Prefabs/Loader",
                MainLoaderPath = "Book 1/Prefabs/LoaderMain",
                CreditsPath = "Book 1/Prefabs/CreditsPopup",
                GameCompletedPrefsKey = "HasCompletedGame",
                AvailableAchievements = new [] {
"first_follower",
"social",
"flawless",
"fromm_dead",
"arakin_dead",
"sigurd_dead",
"champion",
"legend",
"chest",
"chest_3",
"equipped_1",
"equipped_2",
"equipped_3",
"skill_1",
"skill_2",
"skill_3",
"speed",
"fire_arrow",
"defense",
"inspiration",
"fire_rain",
				},
				MapSocialIds = platform =>
{
    platform.AddIdMapping("first_follower", "ACHIEVEMENT_ID_FIRST_FOLLOWER");
    platform.AddIdMapping("social", "ACHIEVEMENT_ID_SOCIAL");
    platform.AddIdMapping("flawless", "ACHIEVEMENT_ID_FLAWLESS");
    platform.AddIdMapping("fromm_dead", "ACHIEVEMENT_ID_FROMM_DEAD");
    platform.AddIdMapping("arakin_dead", "ACHIEVEMENT_ID_ARAKIN_DEAD");
    platform.AddIdMapping("sigurd_dead", "ACHIEVEMENT_ID_SIGURD_DEAD");
    platform.AddIdMapping("champion", "ACHIEVEMENT_ID_CHAMPION");
    platform.AddIdMapping("legend", "ACHIEVEMENT_ID_LEGEND");
    platform.AddIdMapping("chest", "ACHIEVEMENT_ID_CHEST");
    platform.AddIdMapping("chest_3", "ACHIEVEMENT_ID_CHEST_3");
    platform.AddIdMapping("equipped_1", "ACHIEVEMENT_ID_EQUIPPED_1");
    platform.AddIdMapping("equipped_2", "ACHIEVEMENT_ID_EQUIPPED_2");
    platform.AddIdMapping("equipped_3", "ACHIEVEMENT_ID_EQUIPPED_3");
    platform.AddIdMapping("skill_1", "ACHIEVEMENT_ID_SKILL_1");
    platform.AddIdMapping("skill_2", "ACHIEVEMENT_ID_SKILL_2");
    platform.AddIdMapping("skill_3", "ACHIEVEMENT_ID_SKILL_3");
    platform.AddIdMapping("speed", "ACHIEVEMENT_ID_SPEED");
    platform.AddIdMapping("fire_arrow", "ACHIEVEMENT_ID_FIRE_ARROW");
    platform.AddIdMapping("defense", "ACHIEVEMENT_ID_DEFENSE");
    platform.AddIdMapping("inspiration", "ACHIEVEMENT_ID_INSPIRATION");
    platform.AddIdMapping("fire_rain", "ACHIEVEMENT_ID_FIRE_RAIN");
    platform.AddIdMapping("arena", "ACHIEVEMENT_ID_ARENA");
}
            },
            new ProductInfo
            {
            },
            new ProductInfo
            {
            },
        };

        /// <summary>
        /// Prefixes of scenes that exist once per book.
        /// </summary>
        private static readonly string[] SeparateScenes = new [] {
            "mission",
            "worldmap",
            "mainmenu",
            "comics",
        };

        public static int CurrentProductId
        {
            get { return currentProduct ?? ResolveCurrentProduct(); }
            set
            {
                // Reloads only when an already-set value changes to a different one; the first
                // assignment never triggers a reload.
                bool changeSave = currentProduct.HasValue && (currentProduct.Value != value);
                currentProduct = value;
                if (changeSave)
                    Save.Reload();
            }
        }
        public static ProductInfo CurrentProduct { get { return Products[CurrentProductId]; } }

        public static void LoadLevel(string name)
        {
            Application.LoadLevel(ResolveSceneName(name));
        }

        private static string ResolveSceneName(string name)
        {
            foreach (var sep in SeparateScenes)
                if (name.StartsWith(sep))
                    return "b" + (CurrentProductId + 1) + "_" + name;
            return name;
        }

        /// <summary>
        /// Same rewrite for editor use, where the caller passes the book number as text, for
        /// example "1", instead of relying on the current product.
        /// </summary>
        public static string ResolveSceneNameEditor(string name, string bookId)
        {
            foreach (var sep in SeparateScenes)
                if (name.StartsWith(sep))
                    return "b" + bookId + "_" + name;
            return name;

        }

        private static int ResolveCurrentProduct()
        {
            return ProductsManager.Book1;
        }

        public static void Initialize()
        {
            // Does nothing once a product has been chosen, so it neither overrides that choice nor
            // triggers a save reload.
            if (currentProduct != null)
                return;
            CurrentProductId = ProductsManager.Book1;
        }
    }
}
