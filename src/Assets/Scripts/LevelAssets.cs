using UnityEngine;

[System.Serializable]
public class LevelAssets {
	public string PlayerName;
	public Texture LevelTexture;
	public Sprite Sky1,Sky2;
	public Sprite[] BgTextures;
	public Texture Edge;
	public Sprite Base;
}
