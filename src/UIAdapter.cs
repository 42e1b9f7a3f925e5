/*
 * Shows and hides the gameplay buttons from GameManager events: the validate and remove buttons
 * appear when a basket enters the filling state, validate hides once clicked, and remove hides
 * when a basket starts moving. During play, the next-level button is checked each frame against
 * the progress bar.
 */
using UnityEngine;
using ElvoDex;

public class UIAdapter : MonoBehaviour
{
    [Header(" Elements ")]
    [SerializeField] private GameObject validateBasketButton;
    [SerializeField] private GameObject removePlaceableObjectButton;
    [SerializeField] private GameObject nextLevelButton;

    private void Start()
    {
        // Subscribed in Start, so events raised before this object's Start are missed.
        GameManager.onValidateBasketButtonClicked += HideValidateBasketButton;
        GameManager.onBasketFillingStateSet += ShowValidateBasketButton;
        GameManager.onBasketStartedMoving += HideRemovePlaceableObjectButton;
        
        GameManager.onBasketFillingStateSet += ShowRemovePlaceableObjectButton;
    }

    private void OnDestroy()
    {
        GameManager.onBasketFillingStateSet -= ShowValidateBasketButton;
        GameManager.onValidateBasketButtonClicked -= HideValidateBasketButton;
        GameManager.onBasketFillingStateSet -= ShowRemovePlaceableObjectButton;
        GameManager.onBasketStartedMoving -= HideRemovePlaceableObjectButton;
    }

    private void Update()
    {
        if (UIManager.IsGame())
            ManageNextLevelButtonVisibility();
    }

    private void ShowValidateBasketButton()
    {
        validateBasketButton.SetActive(true);
    }

    private void HideValidateBasketButton()
    {
        validateBasketButton.SetActive(false);
    }

    private void ShowRemovePlaceableObjectButton()
    {
        removePlaceableObjectButton.SetActive(true);
    }

    private void HideRemovePlaceableObjectButton()
    {
        removePlaceableObjectButton.SetActive(false);
    }

    private void ManageNextLevelButtonVisibility()
    {
        // Visible only above 0.8, so a bar value of exactly 0.8 keeps it hidden.
        nextLevelButton.SetActive(UIManager.instance.GetProgressBarValue() > 0.8f);
    }

}
