using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The character selector: snaps the gallery to the item at index and, after the player scrolls, to
/// the nearest item, and passes the item it settles on to InterfaceController.SelectCharacter.
/// </summary>
public class UIScrollRectSnap : MonoBehaviour
{
    public GridLayoutGroup gridLayoutGroup;
    public int index;
    public float snapSpeed = 10f;

    private ScrollRect scrollRect;

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    public void Initialize()
    {
        scrollRect.horizontalNormalizedPosition = PositionOf(index);
        Select();
    }

    void Update()
    {
        int count = gridLayoutGroup.transform.childCount;
        if (count == 0)
            return;

        int nearest = Mathf.Clamp(Mathf.RoundToInt(scrollRect.horizontalNormalizedPosition * (count - 1)), 0, count - 1);
        scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, PositionOf(nearest), snapSpeed * Time.deltaTime);
        if (nearest != index)
        {
            index = nearest;
            Select();
        }
    }

    private float PositionOf(int i)
    {
        int count = gridLayoutGroup.transform.childCount;
        return count > 1 ? (float)i / (count - 1) : 0f;
    }

    private void Select()
    {
        InterfaceController.instance.SelectCharacter(gridLayoutGroup.transform.GetChild(index).GetComponent<Character>());
    }
}
