// Stand-in for Unity's UI graphics (UnityEngine.UI.Graphic, Image, RawImage, Text).
// Nothing is drawn: they keep the colour, sprite, text and fade target the game sets.
namespace UnityEngine.UI
{
	public class Graphic : MonoBehaviour
	{
		public Color color { get; set; } = Color.white;

		// Not Unity: the alpha the last CrossFadeAlpha fades towards, for a run to read back.
		public float CrossFadeTarget { get; private set; } = 1f;

		// A UI graphic always sits on a RectTransform: one takes the plain Transform's place if a builder left it.
		public RectTransform rectTransform
		{
			get { return transform as RectTransform ?? gameObject.AddComponent<RectTransform>(); }
		}

		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
		{
			CrossFadeTarget = alpha;
		}
	}

	public class Image : Graphic
	{
		public Sprite sprite { get; set; }
	}

	public class RawImage : Graphic
	{
	}

	public class Text : Graphic
	{
		public string text { get; set; } = "";
	}
}
