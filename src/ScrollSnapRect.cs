using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paged scroll view: its content's children are the pages, and a page is shown by moving the
/// content so that page sits at the view's origin.
/// </summary>
public class ScrollSnapRect : MonoBehaviour
{
    [Tooltip("The scrolled container; each child is one page.")]
    public Transform content;
    public int _currentPage;
    List<Vector3> _pagePositions = new List<Vector3>();

    public void init()
    {
        _pagePositions.Clear();
        for (int i = 0; i < content.childCount; i++)
            _pagePositions.Add(-content.GetChild(i).localPosition);
    }

    public void SetPage(int page)
    {
        page = Mathf.Clamp(page, 0, _pagePositions.Count - 1);
        content.localPosition = _pagePositions[page];
        _currentPage = page;
    }

    public void NextScreen()
    {
        SetPage(_currentPage + 1);
    }

    public void PreviousScreen()
    {
        SetPage(_currentPage - 1);
    }
}
