// Stand-in for NGUI 3 (Tasharen Entertainment): UIAtlas and UISpriteData; no art here, so an atlas lists no sprite.
using System.Collections.Generic;
using UnityEngine;

public partial class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement;
	public List<UISpriteData> spriteList = new List<UISpriteData>();
}

public partial class UISpriteData
{
	public string name;
}
