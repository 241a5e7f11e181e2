/// <summary>
/// Contract for objects that respond to interaction and to being hovered over, plus the kinds of
/// item interaction.
/// </summary>
public interface IInteractable
{
    public void OnInteract();

    public void IsBeingHighlighted(bool hoveredOver);
}

public enum ItemInteractionType
{
    PICKUP,
    OPEN,
    AESTHETIC
}
