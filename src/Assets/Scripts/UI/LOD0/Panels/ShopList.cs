/*
 * Fills a scrollable grid with one cell per in-app product, sorted by Identifier. Cells in IAPList
 * are reused by index, and new ones are created under the grid only when the list is too short.
 * Unload destroys every grid child and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ShopList : MonoBehaviour 
{	
	public List<GameObject> IAPList = new List<GameObject>();
	public GameObject IAPContainerPrefab;
	public UIGrid Grid;
	
	public void LoadIAP(List<IAPItem> products)
	{
		if(products != null)
		{
			products = products.OrderBy(p=>p.Identifier).ToList();
			
			for (int i = 0; i < products.Count; i++)
	        {
	            GameObject cell = IAPList.ElementAtOrDefault(i) ?? GenerateCell();
	            // Names are zero-padded to three digits, e.g. the tenth cell becomes "010".
	            cell.name = (i + 1).ToString("000");
	            cell.GetComponent<IAPContainer>().SetProduct(products[i], i);
	        }

			Grid.Reposition();
			Grid.repositionNow = true;
			GetComponent<UIScrollView>().ResetPosition();
		}
	}
	
	public GameObject GenerateCell()
	{
		GameObject cell = Instantiate(IAPContainerPrefab) as GameObject;
        cell.transform.parent = Grid.transform;
        cell.transform.localPosition = Vector3.zero;
        cell.transform.localScale = Vector3.one;
		IAPList.Add(cell);
		return cell;
	}
	
	public void Unload()
	{
		while(Grid.transform.childCount > 0)
		{
			NGUITools.Destroy(Grid.transform.GetChild(0).gameObject);
		}
		IAPList.Clear();
	}
}
