/*
 * Pages the Grid's children in groups of nine by toggling their active state, showing page 0 at
 * start. NextPage and PerviosPage move one page and stop at the ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class ShopListManager : MonoBehaviour
{

    public GridLayoutGroup Grid;

    private const int _minPage = 0;
    private const int MaxItemsOnePage = 9;
    private List<List<Transform>> Items;
    private int _pageIndex;
    private int _maxPage;

    void Start ()
    {
        // Only children present when Start runs are paged.
        List<Transform> Listitems = new List<Transform> ();
        foreach (Transform child in Grid.transform) {
            Listitems.Add (child);
        }

        Items = new List<List<Transform>> ();
        // Child i goes to page i / 9. For example, 20 children give pages of 9, 9 and 2 items.
        for (int i = 0; i < Listitems.Count; i++) {
            if (i % MaxItemsOnePage == 0) {
                Items.Add (new List<Transform> ());
            }
            Items [i / MaxItemsOnePage].Add (Listitems [i]);
        }
        int count = Listitems.Count - 1;
        // With 20 children, count is 19 and _maxPage is 2. With none, -1 / 9 truncates to 0, and
        // the Items.Count check below skips the only show call.
        _maxPage = count / MaxItemsOnePage;
        _pageIndex = 0;
        for (int page = 1; page <= _maxPage; page++) {
            SetShowStatusByPageIndex (page, false);
        }
        if (Items.Count > 0) {
            SetShowStatusByPageIndex (_pageIndex, true);
        }
    }

    public void NextPage ()
    {
        int nextPageIndex = _pageIndex + 1;
        if (nextPageIndex > _maxPage) {
            return;
        }
        // The current page is hidden before the next is shown, so exactly one page stays active.
        SetShowStatusByPageIndex (_pageIndex, false);
        SetShowStatusByPageIndex (nextPageIndex, true);
        _pageIndex = nextPageIndex;
    }
    public void PerviosPage ()
    {
        int nextPageIndex = _pageIndex - 1;
        if (nextPageIndex < 0) {
            return;
        }
        SetShowStatusByPageIndex (_pageIndex, false);
        SetShowStatusByPageIndex (nextPageIndex, true);
        _pageIndex = nextPageIndex;
    }

    private void SetShowStatusByPageIndex (int index, bool show)
    {
        List<Transform> itemsList = Items [index];
        for (int i = 0; i < itemsList.Count; i++) {
            itemsList [i].gameObject.SetActive (show);
        }
    }
}
