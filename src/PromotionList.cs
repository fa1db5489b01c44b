using UnityEngine;

/// <summary>
/// The cross-promotion entries and the panel that lists them.
/// </summary>
public class PromotionList : MonoBehaviour
{
	public PromotionData[] m_data;
	public Transform m_panel;

	public static PromotionList Instance
	{
		get { return DGSingleton<PromotionList>.Instance; }
	}
}
