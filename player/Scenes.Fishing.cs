// The scene's fishing parts that the Fishing object does not hold: the broken-rod panel over the lead cat,
// the crying cat's shining eyes, the ends of the fishing bar and its shoal target.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static void FishingParts()
		{
			// FishLimitCatUI: its countdown under the time bar, its price on the shells button
			FishLimitCatUI limit = New<FishLimitCatUI>("FishLimitCatUI");
			limit.timeBar = New<Transform>("timeBar", limit.transform).gameObject;
			limit.timeLeft = New<Text>("timeLeft", limit.timeBar.transform);
			limit.hardButton = New<Transform>("hardButton", limit.transform).gameObject;
			limit.hardCoinCost = New<Text>("hardCoinCost", limit.hardButton.transform);
			Fill(limit);

			// a shine (sprite) holding its highlight (sprite), as CryAnimExpression reads them
			GameObject shine = Engine.NewPrefab("ShineEyes");
			New<SpriteRenderer>("Highlight", New<SpriteRenderer>("Shine", shine.transform).transform);
			Object.FindObjectOfType<CatExpressionsCentral>().shineEyes = shine;

			// the ends of the fishing bar, in the world: the float runs between them
			UIController ui = Object.FindObjectOfType<UIController>();
			ui.shoalLimitLeft.position = new Vector3(-2.5f, 0, 0);
			ui.shoalLimitRight.position = new Vector3(2.5f, 0, 0);
			// a shoal's target has three rings, one colour each of the four a shoal type has in shoalColors
			ui.marker_shoal_p2.components = ui.marker_shoal_p2.components.Take(3).ToArray();
		}
	}
}
