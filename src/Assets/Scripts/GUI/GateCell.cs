/*
 * Holds the labels and category sprite for one gate row.
 */
using UnityEngine;

public class GateCell : MonoBehaviour {
	public UILabel Name;
	public UILabel Distance;
	public UILabel Length;
	public UILabel Percent;
	public UISprite Category;
}
