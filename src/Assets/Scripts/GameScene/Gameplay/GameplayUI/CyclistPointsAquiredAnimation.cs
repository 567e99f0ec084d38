/*
 * Shows a floating "+N PTS" label, its shadow and a jersey icon when a cyclist scores at a gate.
 * Show sets the text and sprite, restarts MoveAnimation and starts a 1.9 second timer; Update then
 * derives a shared alpha from that timer to fade everything in and out, and hides all three
 * objects when it runs out.
 */
using UnityEngine;

public class CyclistPointsAquiredAnimation : MonoBehaviour 
{
	public TextMesh PointsLabel;
	public TextMesh PointsLabelShadow;
	public tk2dSprite JerseySprite;
	
	private float animationTimer = 0.0f;
	
	public Animation MoveAnimation;
	
	void Start () 
	{
		PointsLabel.gameObject.SetActive(false);
		PointsLabelShadow.gameObject.SetActive(false);
		JerseySprite.gameObject.SetActive(false);
	}
	
	void Update () 
	{
		if (animationTimer > 0)
		{
			animationTimer -= Time.deltaTime;
			// Fades in over the first 0.9 seconds and out over the last second; for example, 1.5
			// seconds left gives 0.4 × 2.5 = 1.0, and 0.2 left gives 0.6.
			float alpha = (animationTimer > 1.0f) ? ((1.9f - animationTimer)*2.5f) : (animationTimer*3.0f);
			PointsLabel.color = new Color(PointsLabel.color.r,PointsLabel.color.g,PointsLabel.color.b,alpha);
			PointsLabelShadow.color = new Color(PointsLabelShadow.color.r,PointsLabelShadow.color.g,PointsLabelShadow.color.b,alpha);
			
			JerseySprite.color = new Color(JerseySprite.color.r,JerseySprite.color.g,JerseySprite.color.b,alpha);
			
			if (animationTimer <= 0.0f)
			{
				PointsLabel.gameObject.SetActive(false);
				PointsLabelShadow.gameObject.SetActive(false);
				JerseySprite.gameObject.SetActive(false);
			}
		}
	}
	
	public void Show(EtapeGateType gateType, int pointsAquired)
	{
		// Zero or negative points show nothing.
		if (pointsAquired > 0)
		{
			PointsLabel.gameObject.SetActive(true);
			PointsLabelShadow.gameObject.SetActive(true);
			JerseySprite.gameObject.SetActive(true);
			
			// Gate types not listed keep whatever jersey sprite was set before.
			switch (gateType)
			{
				case EtapeGateType.GATE_TYPE_INTERMEDIATE_SPRINT:
				case EtapeGateType.GATE_TYPE_FINISH_LINE: 
				{
						JerseySprite.SetSprite("jersey_green");
					break;
				}
				case EtapeGateType.GATE_TYPE_POLKA_4:
				case EtapeGateType.GATE_TYPE_POLKA_3:
				case EtapeGateType.GATE_TYPE_POLKA_2:
				case EtapeGateType.GATE_TYPE_POLKA_1:
				case EtapeGateType.GATE_TYPE_POLKA_HC: 
				{ 
						JerseySprite.SetSprite("jersey_polka");
					break;
				}
			}
			
			
			PointsLabel.text = 
			PointsLabelShadow.text = "+" + pointsAquired.ToString() +" PTS";
			
			MoveAnimation.Rewind();
			MoveAnimation.Play();
			
			// Starting at alpha 0 lets Update's fade-in begin from invisible.
			PointsLabel.color = new Color(PointsLabel.color.r,PointsLabel.color.g,PointsLabel.color.b,0.0f);
			PointsLabelShadow.color = new Color(PointsLabelShadow.color.r,PointsLabelShadow.color.g,PointsLabelShadow.color.b,0.0f);
			JerseySprite.color = new Color(JerseySprite.color.r,JerseySprite.color.g,JerseySprite.color.b,0.0f);
			
			animationTimer = 1.9f;
			
			
		}
	}
}
