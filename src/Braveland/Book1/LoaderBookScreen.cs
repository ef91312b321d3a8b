/*
 * Before running the base Awake, it marks Book1 as the current product and subscribes a
 * LoadLanguages handler that drops every locale not listed in allowedLanguages.
 */
using PPTech;
using System;
using Braveland.GameData;
using UnityEngine;

namespace Braveland.Book1 {
	public class LoaderBookScreen : global::LoaderBookScreen {
		public SystemLanguage[] allowedLanguages;

		protected override void Awake() {
			ProductsManager.CurrentProductId = ProductsManager.Book1;

			Localization.LoadLanguages += delegate(object sender, LoadLocalesEventArgs e) {
				// The keys are copied to a list first, because removing entries from a dictionary
				// while enumerating it would break the enumeration.
				var keys = new System.Collections.Generic.List<SystemLanguage>(e.locales.Keys);

				for (int j = 0; j < keys.Count; j++) {
					if (Array.IndexOf(allowedLanguages, keys[j]) < 0) {
						e.locales.Remove(keys[j]);
					}
				}
			};

			base.Awake();
		}
	}
}
