/*
 * Gives Target a random offset within RandomRadius, a random rotation and a random uniform scale
 * at start.
 */
using UnityEngine;

public class RandomizeJournalInk : MonoBehaviour
{
	public RectTransform Target;
	public float RandomRadius;

	public float MinScale;
	public float MaxScale;

	void Start()
	{
		Target.anchoredPosition = Random.insideUnitCircle * RandomRadius;
		Target.localEulerAngles = new Vector3(0, 0, Random.Range(0f, 360f));
		Target.localScale = Vector3.one * Random.Range(MinScale, MaxScale);
	}
}
