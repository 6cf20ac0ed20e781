// Stand-in for Unity's plain assets (UnityEngine.Sprite, UnityEngine.TextAsset), made by the host with
// public constructors in place of imported files.
namespace UnityEngine
{
	public class Sprite : Object
	{
		public Sprite(string name)
		{
			this.name = name;
		}
	}

	public class TextAsset : Object
	{
		public TextAsset(string text)
		{
			this.text = text;
		}

		public string text { get; private set; }
	}
}
