/*
 * Adds a "world-retina" platform tag when the screen is taller than 800 pixels. CountPlatformTags
 * adds one for the same condition, so the count matches what FillPlatformTags appends.
 */
using System.Collections.Generic;
using PPTech;
using UnityEngine;

namespace Braveland
{
	public class GraphicsConfiguration : PPGraphicsConfiguration
	{
		public bool isWorldRetina
		{
			get { return Screen.height > 800; }
		}

		public override int CountPlatformTags()
		{
			return base.CountPlatformTags() + (isWorldRetina ? 1 : 0);
		}

		public override void FillPlatformTags(List<string> tags)
		{
			base.FillPlatformTags(tags);

			if (isWorldRetina)
			{
				tags.Add("world-retina");
			}
		}
	}
}
