/*
 * Shows or hides one how-to-play page and sets its navigation buttons from its position.
 */
using UnityEngine;

public class HowToPlayPage : MonoBehaviour
{
    public void PageActivated(int pageCount)
    {
        gameObject.SetActive(true);

        this.numPages = pageCount;

        nextButton.gameObject.SetActive(true);
        previousButton.gameObject.SetActive(true);

        // Example with 3 pages: page 0 hides previous, page 2 hides next, and page 1 shows both; a
        // single page hides both.
        if (pageNumber <= 0)
        {
            previousButton.gameObject.SetActive(false);
        }
        if (pageNumber + 1 >= numPages)
        {
            nextButton.gameObject.SetActive(false);
        }
    }

    public void PageDeactivated()
    {
        gameObject.SetActive(false);
    }

    public void OnDrag(Vector2 delta) 
    {
    }

    #region Inspector Variables
    public int pageNumber;
    public UIButton nextButton;
    public UIButton previousButton;
    public PausePopup pauseWindow;
    #endregion

    #region Private Variables
    int numPages = 0;
    #endregion
}
