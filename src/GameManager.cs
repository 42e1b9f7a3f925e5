/*
 * Tracks which phase the crate game is in by listening to ObjectRaycaster's crate events, and
 * passes those events and the two button clicks on through its own static delegates. Awake
 * subscribes to the raycaster and OnDestroy unsubscribes, so an instance is wired for exactly as
 * long as it exists. A crate that starts moving sets MovingBasket, one prepared for filling sets
 * FillingBasket, and one back on the shelf sets WaitingForBasket.
 */
using UnityEngine;

public enum GameState
{
    WaitingForBasket,
    MovingBasket,
    FillingBasket
}

/// <summary>
/// Keeps the game state from the crate's moves and relays the validate and remove buttons.
/// </summary>
public class GameManager : MonoBehaviour
{
    public delegate void OnValidateBasketButtonClicked();
    public delegate void OnRemovePlaceableObjectButtonClicked();
    public delegate void OnBasketStartedMoving();
    public delegate void OnBasketFillingStateSet();

    public static GameManager instance;

    public static OnValidateBasketButtonClicked onValidateBasketButtonClicked;
    public static OnRemovePlaceableObjectButtonClicked onRemovePlaceableObjectButtonClicked;
    public static OnBasketStartedMoving onBasketStartedMoving;
    public static OnBasketFillingStateSet onBasketFillingStateSet;

    /// <summary>
    /// Starts as WaitingForBasket, the enum's first value, until the first crate event.
    /// </summary>
    private GameState gameState;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // This duplicate still subscribes below before it is destroyed, and its OnDestroy
            // removes those handlers again.
            Destroy(gameObject);
        }

        ObjectRaycaster.onBasketStartedMoving += BasketStartedMovingCallback;
        ObjectRaycaster.onBasketPreparedForFilling += BasketPreparedForFillingCallback;
        ObjectRaycaster.onBasketBackOnShelf += BasketBackOnShelfCallback;
    }

    private void OnDestroy()
    {
        ObjectRaycaster.onBasketStartedMoving -= BasketStartedMovingCallback;
        ObjectRaycaster.onBasketPreparedForFilling -= BasketPreparedForFillingCallback;
        ObjectRaycaster.onBasketBackOnShelf -= BasketBackOnShelfCallback;
    }

    public GameState GetGameState()
    {
        return gameState;
    }

    public void ValidateBasketButtonCallback()
    {
        // With no subscribers the click does nothing.
        onValidateBasketButtonClicked?.Invoke();
    }

    public void RemovePlaceableObjectButtonCallback()
    {
        onRemovePlaceableObjectButtonClicked?.Invoke();
    }

    private void BasketStartedMovingCallback()
    {
        gameState = GameState.MovingBasket;
        onBasketStartedMoving?.Invoke();
    }

    private void BasketPreparedForFillingCallback()
    {
        gameState = GameState.FillingBasket;
        onBasketFillingStateSet?.Invoke();
    }

    private void BasketBackOnShelfCallback()
    {
        // Unlike the other two changes, returning to the shelf is not broadcast.
        gameState = GameState.WaitingForBasket;
    }
}
