/// <summary>
/// Contract for objects whose health changes by an amount, which counts as damage unless isDamage
/// is false, and which have a death hook.
/// </summary>
public interface IHasHealth
{
    public void ChangeHealth(float amount, bool isDamage = true);
    public void IsDead();
}
