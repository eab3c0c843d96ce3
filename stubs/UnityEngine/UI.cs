// A plain stand-in for the Unity engine's UI: texts and images only keep what they would show.
namespace UnityEngine.UI {
	public class Graphic : Component {
		public float alpha = 1f;

		public void CrossFadeAlpha (float alpha, float duration, bool ignoreTimeScale) {
			this.alpha = alpha;
		}
	}

	public class Text : Graphic {
		public string text = "";
	}

	public class RawImage : Graphic {
	}
}
