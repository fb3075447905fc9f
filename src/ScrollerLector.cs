using UnityEngine;

// One recycled page view of a Pager: it shows page `index` through its PageFiller.
// ID is its child index under the pager's container; next/previus are its neighbours in the ring.
public class ScrollerLector : MonoBehaviour
{
	public int ID;
	public int index;
	public ScrollerLector nextLector;
	public ScrollerLector previusLector;
	public PageFiller pageFiller;

	public void UpdateContent()
	{
		pageFiller.UpdatePage();
	}
}
